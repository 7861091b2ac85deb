/*
 * Drives a barcode reader through the Opticon csp2 library, with results and failures written to
 * Trace. LocateReader probes serial ports by calling initReader and then setReaderTime on each
 * candidate, and it reports the first port where setting the time succeeds. After that,
 * ClearReader and getBarcodesFromReader call csp2 without a port number. Each method turns csp2
 * return codes and caught exceptions into a bool, a port string or message text rather than
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Diagnostics;
using Opticon;

namespace BarcodeReader
{
    public class BarcodeReader
    {
        //===============================================================================
        public bool ClearReader(int port)
        {
            try
            {
                System.Diagnostics.Trace.WriteLine("Read Barcode Data from Reader - IsPresent");
                int returnCode = Opticon.csp2.ClearData();
                if (returnCode < 0)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine("ClearReader on port " + port.ToString() + " Failed");
                return false;
            }

        }
        //===============================================================================
        private bool setReaderTime(int port)
        {
            try
            {
                System.Diagnostics.Trace.WriteLine("Read Barcode Data from Reader - IsPresent");
                int returnCode = Opticon.csp2.SetTime(System.DateTime.Now);
                if (returnCode < 0)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine("setReaderTime on port " + port.ToString() + " Failed");
                return false;
            }
        }

        //===============================================================================
        public bool initReader(int port)
        {
            Trace.WriteLine("Barcode Reader DLL Initialisation.");
            // Debug mode must return exactly 0, while later calls treat only negative codes as
            // failure.
            int returnCode = Opticon.csp2.SetDebugMode(0);   // Set to '1', to enable debug mode
            if (returnCode != 0)
            {
                Trace.WriteLine("Initialisation of Barcode Reader Failed.");
                return false;
            }
            String devID;
            StringBuilder ver = new StringBuilder(256);
            returnCode = Opticon.csp2.GetDllVersion(ver, 100);
            if (returnCode < 0)
            {
                Trace.WriteLine(String.Format("Get DLL Version Number for Barcode Reader Failed. {0} ", returnCode));
                return false;
            }
            Trace.WriteLine(String.Format("Barcode DLL Version = {0}", ver));
            try
            {
                // Init is wrapped because a bad or busy port can throw, and that is reported as
                // false rather than propagated.
                returnCode = Opticon.csp2.Init(port);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Barcode Reader Port Error" + ex.Message);
                return false;
            }
            if (returnCode != 0)
            {
                Trace.WriteLine(String.Format("Barcode Reader Initialisation Failed {0} ", returnCode));
                return false;
            }
            returnCode = Opticon.csp2.GetDeviceId(out devID);
            // A matching device ID is only traced; the method still returns true.
            if (devID == "0000000000000000")
            {
                Trace.WriteLine("Barcode Reader Initialisation Failed at getDeviceID");
            }
            return true;
        }
        //===============================================================================
        public string LocateReader()
        {
            List<string> comlist = new List<string>();
            // The list is walked from the last entry back, so with COM1 and COM3 present, port 3
            // is tried first and "3" is returned if its clock can be set.
            foreach (String s in SerialPort.GetPortNames())
            {
                comlist.Add(s);
            }

            int k;
            int candidate;
            if (comlist.Count > 0)
            {
                for (k = comlist.Count - 1; k >= 0; k--)
                {
                    if (comlist[k].Contains("COM"))
                    {
                        // Only names containing "COM" are tried; if what remains after removing
                        // "COM" is not a number, Convert.ToInt32 throws out of this method.
                        candidate = Convert.ToInt32(comlist[k].Replace("COM", ""));
                        // The result of initReader is ignored; setReaderTime alone decides whether
                        // the port is accepted.
                        initReader(candidate);
                        if (this.setReaderTime(candidate))
                        {
                            return candidate.ToString();
                        }
                    }
                }
            }
            // "0" means no port accepted a time setting, including when no serial ports exist.
            return "0";
        }
        //===============================================================================
        public StringBuilder getBarcodesFromReader()
        {
            int returnCode;
            String strMsg;
            StringBuilder outBarcodesFile = new StringBuilder(2000);
            Trace.WriteLine("Read Barcode Data from Reader");
            // ReadData returns the number of stored barcodes, or a negative code on failure, in
            // which case the caller gets a failure message in place of data.
            returnCode = Opticon.csp2.ReadData();
            if (returnCode < 0)
            {
                Trace.WriteLine(" Barcode Reader ReadData() Failed.");
                outBarcodesFile.AppendLine("Barcode Reader Failed.\r\nCheck Port Settings and Connections.");
            }
            else
            {
                Int32 iItemCount = returnCode;
                strMsg = String.Format("Number of barcodes stored in reader = {0}", iItemCount);
                Trace.WriteLine(strMsg);
                // Get barcode data packet by packet.
                for (int i = 0; i < iItemCount; ++i)
                {
                    Opticon.csp2.BarCodeDataPacket OutPacket;
                    // Packets are indexed from 0, so a count of 3 fetches packets 0 to 2, traced
                    // as items 1 to 3; each bar data string becomes one line of the result.
                    returnCode = Opticon.csp2.GetPacket(out OutPacket, i);
                    outBarcodesFile.AppendLine(OutPacket.strBarData);
                    Trace.WriteLine(String.Format("{0}, {1}, {2}, {3}", i + 1, OutPacket.strBarData, OutPacket.dtTimestamp, OutPacket.strId));
                }
                Trace.WriteLine(outBarcodesFile);
            }
            return outBarcodesFile;
        }
        //===============================================================================
    }
}
