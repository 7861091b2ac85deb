/*
 * Tests RallerelInterface's barcode-reader calls through text files: writing COMN.txt gives a
 * scanner on port N holding those lines, and a port with no file counts as having no scanner. Port
 * 9 is the port left without a file. xUnit builds a new instance for each test, so the constructor
 * clears it before every test.
 */
using System;
using System.IO;
using InterfaceLogic;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The stand-in scanner on port N is COMN.txt in the working directory, one barcode a line.
    /// </summary>
    public class BarcodeReaderTests
    {
        /// <summary>
        /// The exact text ReadBarcodes gives when the port has no scanner.
        /// </summary>
        private const string NoScanner = "Error From Barcode Reader - Check Port Settings";

        public BarcodeReaderTests()
        {
            File.Delete("COM9.txt");
        }

        [Fact]
        public void ReadBarcodes_GivesOneLinePerStoredBarcode()
        {
            File.WriteAllLines("COM3.txt", new[] { "5012345678900", "T-1001", "5098765432109" });

            string barcodes = new RallerelInterface().ReadBarcodes(3).ToString();

            // Three stored barcodes split into four parts with the last one empty, because each
            // barcode line ends in a newline.
            Assert.Equal(new[] { "5012345678900", "T-1001", "5098765432109", "" }, barcodes.Split('\n'));
        }

        [Fact]
        public void ReadBarcodes_PortWithoutScannerGivesTheErrorLine()
        {
            // With no scanner, the result is only the error line with its newline, and no
            // barcodes.
            Assert.Equal(NoScanner + Environment.NewLine, new RallerelInterface().ReadBarcodes(9).ToString());
        }

        [Fact]
        public void ClearReader_EmptiesTheScanner_AndIsFalseWithoutOne()
        {
            RallerelInterface rallerel = new RallerelInterface();
            File.WriteAllLines("COM4.txt", new[] { "T-1001" });

            // Clearing empties the port's file, so a later read gives an empty string, not an
            // error line.
            Assert.True(rallerel.ClearReader(4));
            Assert.Equal("", rallerel.ReadBarcodes(4).ToString());
            Assert.False(rallerel.ClearReader(9));
        }

        [Fact]
        public void ClearReader_TakesThePortAsText()
        {
            RallerelInterface rallerel = new RallerelInterface();
            File.WriteAllLines("COM5.txt", new[] { "T-1001", "T-1002" });

            // The string overload gives the same results as the int one for the same port.
            Assert.True(rallerel.ClearReader("5"));
            Assert.Equal("", rallerel.ReadBarcodes(5).ToString());
            Assert.False(rallerel.ClearReader("9"));
        }

        [Fact]
        public void LocateReader_SavesPortZeroWhenNoComPortAnswers()
        {
            RallerelInterface rallerel = TestSystem.Fresh();

            rallerel.LocateReader();

            Assert.True(rallerel.IsNewReaderPort);
            // The port is read from a restarted instance, which checks that the zero was saved and
            // not only held in memory.
            RallerelInterface restarted = TestSystem.Restarted();
            Assert.Equal("0", restarted.BarcodeReaderPort);
        }
    }
}
