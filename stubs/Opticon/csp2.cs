// Stand-in for the scanner maker's csp2 wrapper (namespace Opticon), which no registry serves and
// which drives a serial barcode scanner. It holds only the members that BarcodeReader calls.
// The scanner on port N is the text file COMN.txt in the working directory, one barcode a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Opticon
{
    public static class csp2
    {
        public struct BarCodeDataPacket
        {
            public string strBarData;
            public DateTime dtTimestamp;
            public string strId;
        }

        private static int openPort = -1;
        private static List<string> packets = new List<string>();

        private static string PortFile(int port)
        {
            return "COM" + port + ".txt";
        }

        public static int SetDebugMode(int mode)
        {
            return 0;
        }

        public static int GetDllVersion(StringBuilder version, int maxLength)
        {
            version.Append("csp2 stand-in 1.0");
            return 0;
        }

        public static int Init(int port)
        {
            openPort = File.Exists(PortFile(port)) ? port : -1;
            return openPort < 0 ? -1 : 0;
        }

        public static int GetDeviceId(out string deviceId)
        {
            deviceId = openPort < 0 ? "0000000000000000" : openPort.ToString().PadLeft(16, '0');
            return openPort < 0 ? -1 : 0;
        }

        public static int ReadData()
        {
            if (openPort < 0) return -1;
            packets = new List<string>(File.ReadAllLines(PortFile(openPort)));
            packets.RemoveAll(line => line.Trim() == "");
            return packets.Count;
        }

        public static int GetPacket(out BarCodeDataPacket packet, int index)
        {
            packet = new BarCodeDataPacket();
            if (index < 0 || index >= packets.Count) return -1;
            packet.strBarData = packets[index];
            packet.dtTimestamp = File.GetLastWriteTime(PortFile(openPort));
            packet.strId = openPort.ToString();
            return 0;
        }

        public static int ClearData()
        {
            if (openPort < 0) return -1;
            File.WriteAllText(PortFile(openPort), "");
            packets.Clear();
            return 0;
        }

        public static int SetTime(DateTime time)
        {
            return openPort < 0 ? -1 : 0;
        }
    }
}
