/*
 * Tests the licence handling of RallerelInterface: the eight-digit licence key taken from the
 * values in machine.xml, a licence code and its customer number surviving a restart, and refusal
 * of codes that don't fit this machine. Code builds well-formed codes, so that in each case only
 * the part under test is wrong.
 */
using System;
using System.IO;
using System.Linq;
using InterfaceLogic;
using Xunit;

namespace Tests
{
    public class LicenceTests
    {
        /// <summary>
        /// This is machine.xml in the test output folder; the key test edits it and writes the
        /// original back in finally, so later tests see it unchanged.
        /// </summary>
        private static readonly string Machine = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "machine.xml");

        /// <summary>
        /// A code of the licence's form: two checksum characters around the 32-character part and
        /// the customer number. The checksum is the last two digits of the sum of the character codes.
        /// </summary>
        private static string Code(string hash, string customerNumber)
        {
            // For 32 'a' characters and "654321" the sum is 32 × 97 + 309 = 3413, so the code is
            // "1", the 38 characters, then "3": 40 characters in all. PadLeft keeps two digits
            // when the sum is below 10.
            string sum = (hash + customerNumber).Sum(c => (int)c).ToString().PadLeft(2, '0');
            return sum.Substring(sum.Length - 2, 1) + hash + customerNumber + sum.Substring(sum.Length - 1);
        }

        [Fact]
        public void LicenseKey_IsEightDigitsFromTheDiskSerialAndProcessor()
        {
            string key = new RallerelInterface().lblLicenseKey;
            string original = File.ReadAllText(Machine);
            try
            {
                Assert.Matches("^[0-9]{8}$", key);
                Assert.Equal(key, new RallerelInterface().lblLicenseKey);
                // Each edit starts from the original text, so only one value differs from it at a
                // time, and each change on its own must alter the key.
                File.WriteAllText(Machine, original.Replace("WD-WCC4E7PLX2R1", "WD-WCC4E7PLX2R2"));
                Assert.NotEqual(key, new RallerelInterface().lblLicenseKey);
                File.WriteAllText(Machine, original.Replace("BFEBFBFF000906EA", "BFEBFBFF000906EB"));
                Assert.NotEqual(key, new RallerelInterface().lblLicenseKey);
            }
            finally
            {
                File.WriteAllText(Machine, original);
            }
        }

        [Fact]
        public void LicenseCode_StoresTheCodeAndItsCustomerNumber()
        {
            RallerelInterface rallerel = TestSystem.Fresh();
            string code = Code(new string('a', 32), "654321");

            rallerel.tbLicenseCode = code;

            RallerelInterface restarted = TestSystem.Restarted();
            Assert.Equal(code, restarted.tbLicenseCode);
            Assert.Equal("654321", restarted.CustomerNumber);
        }

        [Fact]
        public void LicenseCode_OfThirtyThreeCharactersThrowsAndStoresNothing()
        {
            RallerelInterface rallerel = TestSystem.Fresh();

            Assert.Throws<ArgumentOutOfRangeException>(() => rallerel.tbLicenseCode = new string('a', 33));

            RallerelInterface restarted = TestSystem.Restarted();
            // A rejected code leaves the settings as Fresh made them: no code and customer number
            // 12345.
            Assert.Equal("", restarted.tbLicenseCode);
            Assert.Equal("12345", restarted.CustomerNumber);
        }

        [Fact]
        public void CheckLicense_RefusesCodesNotMadeForThisMachine()
        {
            RallerelInterface rallerel = TestSystem.Fresh();
            string otherMachine = Code("0123456789abcdef0123456789abcdef", "654321");
            // Index 39 is the last checksum character of the 40-character code; it is flipped
            // between 0 and 1, so it can never stay the same.
            string wrongChecksum = otherMachine.Substring(0, 39) + (otherMachine[39] == '0' ? "1" : "0");

            foreach (string code in new[] { otherMachine, wrongChecksum, otherMachine.Substring(0, 34) })
            {
                rallerel.tbLicenseCode = code;
                Assert.False(rallerel.CheckLicense);
            }
        }
    }
}
