using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Management;

namespace Drarator.Security
{
    /// <summary>
    /// Security class allows you to check if a license is valid on a particular computer.
    /// </summary>
    public class Security
    {
        #region MD5

        /// <summary> 
        /// Hashes info using the MD5 Alg.. 
        /// </summary> 
        /// <param name="ToHash"></param>        
        /// <returns></returns>
        private string Hash(string ToHash)
        {
            // The ASCII encoder writes one byte per char, so the buffer length equals the string
            // length; any char outside ASCII is encoded as '?'.
            System.Text.Encoder enc = System.Text.Encoding.ASCII.GetEncoder();

            byte[] to_encode_in = new byte[ToHash.Length];

            enc.GetBytes(ToHash.ToCharArray(), 0, ToHash.Length, to_encode_in, 0, true);

            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] encodedBytes = md5.ComputeHash(to_encode_in);

            string ret = BitConverter.ToString(encodedBytes).Replace("-", "").ToLower();

            string retx = "";

            // Swap the two hex digits of each byte, e.g. "a1" becomes "1a".
            for (int i = 0; i < ret.Length; i = i + 2)
            {
                retx = retx + ret[i + 1].ToString();
                retx = retx + ret[i].ToString();
            }

            // Rotate the 32-char string: chars 15..30 come first, then chars 0..15. Char 15
            // appears twice and char 31 is dropped, still giving 32 chars.
            retx = retx.Substring(15, 16) + retx.Substring(0, 16);

            return retx;
        }

        #endregion

        #region CheckSum functiosn

        /// <summary>
        /// Takes a string and hashes is using a simple algorythm.
        /// </summary>
        /// <param name="ToHash"></param>
        /// <returns></returns>
        private string hash(string ToHash)
        {
            int h = 37;
            h = 29 * h + ToHash.GetHashCode();

            return h.ToString();
        }
        
        /// <summary>
        /// Given a string will return a Checksum consisting of
        /// two character (number) string containg the value of the
        /// data passed in.
        /// </summary>
        /// <param name="m_data"></param>
        /// <returns></returns>
        private string checkSum(string m_data)
        {
            string ret="";
            int chk=0;
            for (int i = 0; i < m_data.Length; i++)
            {
                // Sums the char codes, e.g. "AB" = 65 + 66 = 131, which keeps "31" below.
                chk += Convert.ToInt32(m_data[i]);                
            }
            ret = chk.ToString();

            // Always two digits: a sum of 5 becomes "05", and an empty string gives "00".
            if (ret.Length < 2)
            {
                ret = ret.PadLeft(2, '0');
            }
            else if (ret.Length>2)
            {
                ret = ret.Substring(ret.Length-2, 2);
            }

            return ret;
        }

        /// <summary>
        /// If the length of the data passed in is 34 characters, and
        /// the last two characters are the same as the checksum calced from
        /// the other 32 characters, then this returns TRUE. False otherwise.
        /// </summary>
        /// <param name="inData"></param>
        /// <returns></returns>
        private bool checkCheckSumOld(string inData)
        {
            bool good = false;
            // check the length
            if (inData.Length == 34)
            {
                string SecondPart = inData.Substring(1, 32);
                string checkwith = inData.Substring(0, 1) + inData.Substring(33, 1);
                
                if (checkSum(SecondPart) == checkwith)
                {
                    good = true;
                }
            }
            return good;
        }

        /// <summary>
        /// Checksums the above
        /// </summary>
        /// <param name="inData"></param>
        /// <returns></returns>
        private bool checkCheckSum(string inData)
        {
            bool good = false;
            // check the length
            if (inData.Length > 34)
            {
                // The two checksum digits sit at both ends of the license: the first char and the
                // last char.
                string SecondPart = inData.Substring(1, inData.Length-2);
                string checkwith = inData.Substring(0, 1) + inData.Substring(inData.Length-1, 1);

                if (checkSum(SecondPart) == checkwith)
                {
                    good = true;
                }
            }
            return good;
        }
        #endregion

        #region Uses API

        /// <summary>
        /// Needs more than 34 chars with a matching checksum. The 32 chars after the first must
        /// then equal Hash(LicenseValue()) exactly. Hash only emits lowercase hex and the compare
        /// is case-sensitive.
        /// </summary>
        public bool CheckLicense(string licenseNumber)
        {
            // check the checksum 
            if (checkCheckSum(licenseNumber) == true)
            {
                // The checksum is correct strip off the checksum and continue
                licenseNumber = licenseNumber.Substring(1, 32);

                // now check the first part against the second.
                string ret = Hash(LicenseValue());

                // Finally check against the resulting hash...
                if (ret == licenseNumber)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region Hardware IDs

        /// <summary>
        /// used to return each of the four main identifiers used.
        /// </summary>
        /// <param name="wmiClass"></param>
        /// <param name="wmiProperty"></param>
        /// <returns></returns>
        private string identifier(string wmiClass, string wmiProperty)
        {
            string result = "";
            System.Management.ManagementClass mc = new System.Management.ManagementClass(wmiClass);
            System.Management.ManagementObjectCollection moc = mc.GetInstances();
            
            // Takes the first instance whose property is non-null. A null value throws inside the
            // try, and the loop moves on to the next instance. Returns "" if no instance has the
            // property.
            foreach (System.Management.ManagementObject mo in moc)
            {
                if (result == "")
                {
                    try
                    {
                        result = mo[wmiProperty].ToString();
                        break;
                    }
                    catch
                    {
                    }
                }
            }
            return result;
        }

        #region Bios ID
        // Return a hardware identifier
        private string biosId()
        {
            return identifier("Win32_BIOS", "Manufacturer")
            + identifier("Win32_BIOS", "SMBIOSBIOSVersion")
            + identifier("Win32_BIOS", "IdentificationCode")
            + identifier("Win32_BIOS", "SerialNumber")
            + identifier("Win32_BIOS", "ReleaseDate")
            + identifier("Win32_BIOS", "Version");
        }
        #endregion

        #region motherboard id
        private string baseId()
        {
            return identifier("Win32_BaseBoard", "Model")
            + identifier("Win32_BaseBoard", "Manufacturer")
            + identifier("Win32_BaseBoard", "Name")
            + identifier("Win32_BaseBoard", "SerialNumber");
        }
        #endregion

        #region cpu id
        private string cpuId()
        {
            return identifier("Win32_Processor", "ProcessorId").Trim();
        }
        #endregion

        #region disk id
        // Get Serial Key Using WMI
        private string getHardSerial()
        {
            ManagementObjectSearcher oSearcher =
            new ManagementObjectSearcher("Select * from Win32_OperatingSystem");
            string sName = "";
            string strHDSerial = "";
            foreach (ManagementObject oReturn in oSearcher.Get())
            {
                // If several rows come back, the last one's Name is kept.
                sName = oReturn["Name"].ToString();
            }

            // Reads only the one char after "Harddisk", so only disk indexes 0 to 9 parse.
            int iStart = sName.IndexOf("Harddisk") + 8;
            short sHardID = Convert.ToInt16(sName.Substring(iStart, 1));

            oSearcher = new ManagementObjectSearcher(
            "SELECT * FROM Win32_DiskDrive WHERE Index=" + sHardID);

            foreach (ManagementObject oReturn in oSearcher.Get())
            {
                // If several media are related, the last serial wins.
                foreach (ManagementObject oPart in oReturn.GetRelated("Win32_PhysicalMedia"))
                {
                    strHDSerial = oPart["SerialNumber"].ToString();
                }
            }
            return (strHDSerial.Trim());
        }
        #endregion

        #region pack function
        /// <summary>
        /// Simply packs up the data... not very safe, but there it is!
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private string pack(string text)
        {
            string ret;
            int hash = 0;
            int cnt = 0;
            char ch;

            string sText = text;

            for (int i = 0; i < sText.Length; i++)
            {
                ch = sText[i];
                cnt = cnt + 1;
                // Each char code is squared and weighted by its 1-based position, so order
                // matters. For example, "AB" = 65*65*1 + 66*66*2 = 12937. The int arithmetic is
                // unchecked by default, so long input can wrap to a negative value.
                hash = hash + (ch * ch * cnt);
            }

            // Pads on the right then cuts to 8 chars, e.g. 12937 gives "12937000" and empty text
            // gives "00000000".
            ret = hash.ToString() + "00000000";
            return ret.Substring(0, 8);
        }

        /// <summary>
        /// This is the unique identifier.
        /// </summary>
        /// <returns></returns>
        public string LicenseValue()
        {
            // The disk serial comes before the CPU id. Swapping them changes the positional
            // weights in pack and therefore the value.
            return pack(getHardSerial() + cpuId());
        }
        #endregion

        #endregion
    }
}
