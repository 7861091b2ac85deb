/*
 * Tests the settings file, the locale menu files, order-file parsing and the result file, each
 * through RallerelInterface on folders that TestSystem prepares. Settings tests write through the
 * properties and then read them back from a restarted instance, so each setter must save at once.
 * Reads that could loop forever on odd XML run in Task.Run with a ten-second Wait, so a hang fails
 * the test instead of blocking the run.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using InterfaceLogic;
using Xunit;

namespace Tests
{
    public class DataModelTests
    {
        [Fact]
        public void SetUpFreshSystem_CreatesTheFoldersAndDefaultSettings()
        {
            // The data folder is removed first, so its creation by setUpFreshSystem is actually
            // observed.
            if (Directory.Exists(TestSystem.DataFolder)) Directory.Delete(TestSystem.DataFolder, true);

            RallerelInterface rallerel = TestSystem.Fresh();

            Assert.True(Directory.Exists(TestSystem.AppFolder));
            Assert.True(Directory.Exists(TestSystem.DataFolder));
            // These are the defaults of a fresh system. Changing any default in RallerelInterface
            // breaks these checks, and FileStorePath here is the test's data folder.
            Assert.Equal("", rallerel.tbLicenseCode);
            Assert.Equal(TestSystem.DataFolder, rallerel.FileStorePath);
            Assert.Equal("3", rallerel.BarcodeReaderPort);
            Assert.Equal("12345", rallerel.CustomerNumber);
            Assert.Equal(0, rallerel.GridIndex);
            Assert.Equal(0, rallerel.ButtonFlag);
            Assert.Equal("EN", rallerel.comboBoxLocale);
            Assert.Equal("Enter c.c. Email", rallerel.CcEmailAddress);
            Assert.Equal("Enter Subject", rallerel.EmailSubjectLine);
            Assert.True(rallerel.IsFileListenerEnabled);
            Assert.Equal(25, rallerel.EmailPortNumber);
            Assert.False(rallerel.UseSsl);
            Assert.False(rallerel.UseOpticonReader);
        }

        [Fact]
        public void SetUpFreshSystem_KeepsExistingSettings()
        {
            RallerelInterface rallerel = TestSystem.Fresh();
            rallerel.CustomerNumber = "777";

            // A second setup on a system that already has settings must keep the saved customer
            // number, not rewrite the defaults.
            rallerel.setUpFreshSystem();

            Assert.Equal("777", TestSystem.Restarted().CustomerNumber);
        }

        [Fact]
        public void Settings_AreWrittenAndReadBack()
        {
            RallerelInterface rallerel = TestSystem.Fresh();

            // Nothing is saved explicitly after these assignments, so each setter must write the
            // settings file itself for the restarted instance to see them.
            rallerel.FileStorePath = "/srv/orders";
            rallerel.BarcodeReaderPort = "6";
            rallerel.CustomerNumber = "10001";
            rallerel.CcEmailAddress = "lab@harbour.example";
            rallerel.EmailSubjectLine = "Harbour order";
            rallerel.comboBoxLocale = "FR";
            rallerel.GridIndex = 2;
            rallerel.ButtonFlag = 1;
            rallerel.UseOpticonReader = true;
            rallerel.IsFileListenerEnabled = false;

            RallerelInterface restarted = TestSystem.Restarted();
            Assert.Equal("/srv/orders", restarted.FileStorePath);
            Assert.Equal("6", restarted.BarcodeReaderPort);
            Assert.Equal("10001", restarted.CustomerNumber);
            Assert.Equal("lab@harbour.example", restarted.CcEmailAddress);
            Assert.Equal("Harbour order", restarted.EmailSubjectLine);
            Assert.Equal("FR", restarted.comboBoxLocale);
            Assert.Equal(2, restarted.GridIndex);
            Assert.Equal(1, restarted.ButtonFlag);
            Assert.True(restarted.UseOpticonReader);
            Assert.False(restarted.IsFileListenerEnabled);
        }

        [Fact]
        public void Settings_WithLfLineEndingsGiveLicenseOnly()
        {
            TestSystem.Fresh();
            // The settings file is written with LF-only line endings.
            File.WriteAllText(Path.Combine(TestSystem.AppFolder, "settings.txt"), "LICENCE\n/srv/orders\n7\n999");

            RallerelInterface restarted = TestSystem.Restarted();

            // With no CRLF line breaks, the whole file is read as the licence line with its
            // newlines dropped, so "LICENCE\n/srv/orders\n7\n999" becomes
            // "LICENCE/srv/orders7999".
            Assert.Equal("LICENCE/srv/orders7999", restarted.tbLicenseCode);
            // Every other setting falls back to its built-in default. For the data path, that
            // default is the Windows public documents path, not the test folder.
            Assert.Equal("C:\\Users\\Public\\Documents\\Rallerel\\Data", restarted.FileStorePath);
            Assert.Equal("3", restarted.BarcodeReaderPort);
            Assert.Equal("12345", restarted.CustomerNumber);
            Assert.Equal("EN", restarted.comboBoxLocale);
        }

        [Fact]
        public void Locales_GiveTheMenuTextOfEachCountry()
        {
            RallerelInterface rallerel = TestSystem.Fresh();
            // Locale files from setup are removed, so only the two written here can be found.
            foreach (string file in Directory.GetFiles(TestSystem.AppFolder, "Locale*.xml")) File.Delete(file);
            File.WriteAllText(Path.Combine(TestSystem.AppFolder, "LocaleEN.xml"),
                "<RALLEREL_MENU_FILE><MainScreenTable /><MyAccountTable><TEXT001>Account</TEXT001></MyAccountTable></RALLEREL_MENU_FILE>");
            // orders.xml does not match Locale*.xml, so it must not show up as a locale.
            File.WriteAllText(Path.Combine(TestSystem.AppFolder, "orders.xml"), "<orders />");
            File.WriteAllText(Path.Combine(TestSystem.AppFolder, "LocaleFR.xml"),
                "<RALLEREL_MENU_FILE>\n" +
                "  <MainScreenTable>\n    <TEXT001> Lire le scanner </TEXT001>\n    <TEXT020>Quitter</TEXT020>\n  </MainScreenTable>\n" +
                "  <ManualToothEntryTable><TEXT002>Dent</TEXT002></ManualToothEntryTable>\n" +
                "  <NonToothEntryTable><TEXT003>Article</TEXT003></NonToothEntryTable>\n" +
                "  <OrderHistoryTable><TEXT004>Historique</TEXT004></OrderHistoryTable>\n" +
                "  <MyAccountTable><TEXT050>Mon compte</TEXT050></MyAccountTable>\n" +
                "</RALLEREL_MENU_FILE>");

            // Each code is the file name between "Locale" and ".xml". The list is sorted because
            // file order isn't guaranteed.
            Assert.Equal(new[] { "EN", "FR" }, rallerel.GetLocales().OrderBy(code => code));
            DataSet menu = rallerel.GetMenuText("FR");

            // Each table has a fixed size whatever tags are present: four regions with 20 rows and
            // MyAccountTable with 50. TEXTnnn fills row nnn-1, so TEXT050 lands in row 49.
            Assert.Equal(new[] { 20, 20, 20, 20, 50 }, menu.Tables.Cast<DataTable>().Select(table => table.Rows.Count));
            // Whitespace around the element text is trimmed.
            Assert.Equal("Lire le scanner", menu.Tables["MainScreenTable"].Rows[0]["Text"]);
            // A row with no matching TEXT tag holds DBNull, not an empty string.
            Assert.Equal(DBNull.Value, menu.Tables["MainScreenTable"].Rows[1]["Text"]);
            Assert.Equal("Quitter", menu.Tables["MainScreenTable"].Rows[19]["Text"]);
            Assert.Equal("Dent", menu.Tables["ManualToothEntryTable"].Rows[1]["Text"]);
            Assert.Equal("Article", menu.Tables["NonToothEntryTable"].Rows[2]["Text"]);
            Assert.Equal("Historique", menu.Tables["OrderHistoryTable"].Rows[3]["Text"]);
            Assert.Equal("Mon compte", menu.Tables["MyAccountTable"].Rows[49]["Text"]);
            // With no file for the locale, all five tables are still returned, each with no rows.
            Assert.Equal(new[] { 0, 0, 0, 0, 0 }, rallerel.GetMenuText("DE").Tables.Cast<DataTable>().Select(table => table.Rows.Count));
            // A self-closing region gives no rows, and the regions after it are still read.
            Task<DataSet> english = Task.Run(() => rallerel.GetMenuText("EN"));
            Assert.True(english.Wait(10000));
            // LocaleEN.xml has no tooth, non-tooth or history regions, so those tables are empty,
            // while MyAccountTable still has its 50 rows.
            Assert.Equal(new[] { 0, 0, 0, 0, 50 }, english.Result.Tables.Cast<DataTable>().Select(table => table.Rows.Count));
            Assert.Equal("Account", english.Result.Tables["MyAccountTable"].Rows[0]["Text"]);
        }

        [Fact]
        public void ReadOrderFile_GivesTheDetailsAndOneRowPerItem()
        {
            TestSystem.Fresh();
            string file = Path.Combine(TestSystem.DataFolder, "order.xml");
            File.WriteAllText(file,
                "<RALLEREL_ORDER_FILE>\n" +
                "  <ORDERDETAILS>\n    <ORDERREFERENCE>PO-100</ORDERREFERENCE>\n    <INVOICEADDRESS>Main Lab</INVOICEADDRESS>\n" +
                "    <DELIVERYADDRESS>Warehouse</DELIVERYADDRESS>\n    <NOTES>Urgent</NOTES>\n  </ORDERDETAILS>\n" +
                "  <ORDERCONTENT>\n    <ITEMCODE>T-1001</ITEMCODE>\n    <QUANTITY>4</QUANTITY>\n  </ORDERCONTENT>\n" +
                "  <ORDERCONTENT><ITEMCODE>N-5001</ITEMCODE><QUANTITY>1</QUANTITY></ORDERCONTENT>\n" +
                "</RALLEREL_ORDER_FILE>");
            RallerelInterface rallerel = new RallerelInterface();

            DataSet order = rallerel.ReadOrderFile(file);

            // The details row holds the reference, invoice address, delivery address and notes, in
            // that order.
            Assert.Equal(new object[] { "PO-100", "Main Lab", "Warehouse", "Urgent" }, order.Tables["OrderDetails"].Rows.Cast<DataRow>().Single().ItemArray);
            // Each ORDERCONTENT element becomes one row of item code and quantity.
            Assert.Equal(new[] { "T-1001:4", "N-5001:1" }, order.Tables["OrderContent"].Rows.Cast<DataRow>().Select(row => row["ItemCode"] + ":" + row["Quantity"]));
            rallerel.DeleteOrderFile(file);
            Assert.False(File.Exists(file));

            // An empty ORDERDETAILS and an empty ORDERCONTENT are both self-closing here, and only
            // the filled item may yield a row.
            File.WriteAllText(file, "<RALLEREL_ORDER_FILE><ORDERDETAILS /><ORDERCONTENT /><ORDERCONTENT><ITEMCODE>T-1001</ITEMCODE><QUANTITY>4</QUANTITY></ORDERCONTENT></RALLEREL_ORDER_FILE>");
            Task<DataSet> read = Task.Run(() => rallerel.ReadOrderFile(file));
            Assert.True(read.Wait(10000));
            Assert.Equal(new[] { "T-1001:4" }, read.Result.Tables["OrderContent"].Rows.Cast<DataRow>().Select(row => row["ItemCode"] + ":" + row["Quantity"]));
            // A file cut off after its first item is an error, not a one-item order.
            File.WriteAllText(file, "<RALLEREL_ORDER_FILE><ORDERCONTENT><ITEMCODE>T-1001</ITEMCODE><QUANTITY>4</QUANTITY></ORDERCONTENT><ORDERCONTENT><ITEMCODE>N-5001");
            Assert.Throws<XmlException>(() => rallerel.ReadOrderFile(file));
        }

        [Fact]
        public void ReadOrderFile_MissingFileGivesOneEmptyDetailsRow()
        {
            // NewFolder gives an empty folder, so the order file is missing.
            DataSet order = new RallerelInterface().ReadOrderFile(Path.Combine(TestSystem.NewFolder(), "order.xml"));

            // A missing file gives one details row with every field DBNull, and no item rows.
            Assert.True(order.Tables["OrderDetails"].Rows.Cast<DataRow>().Single().ItemArray.All(field => field == DBNull.Value));
            Assert.Empty(order.Tables["OrderContent"].Rows);
        }

        [Fact]
        public void WriteCommandResponseFile_WritesResultXml()
        {
            string folder = Path.Combine(TestSystem.NewFolder(), "Results");
            RallerelInterface rallerel = new RallerelInterface();

            // Both calls write Result.XML in a folder that does not exist yet, and the second call
            // replaces the first.
            rallerel.WriteCommandResponseFile(folder, "EMAIL", "PO-100", "OK", "OK", "Order Placed - ");
            XElement emailed = XDocument.Load(Path.Combine(folder, "Result.XML")).Root;
            rallerel.WriteCommandResponseFile(folder, "POST", "PO-101", "N/A", "FAILED", "Exception Thrown");
            XElement posted = XDocument.Load(Path.Combine(folder, "Result.XML")).Root;

            // An EMAIL result carries an Email element, while a POST result has none, even though
            // "N/A" was passed. The email result is compared after trimming, so its trailing space
            // is not checked.
            Assert.Equal(new[] { "Command:EMAIL", "OrderNumber:PO-100", "Email:OK", "Result:OK", "Information:Order Placed -" },
                emailed.Elements().Select(e => e.Name + ":" + e.Value.Trim()));
            Assert.Equal(new[] { "Command:POST", "OrderNumber:PO-101", "Result:FAILED", "Information:Exception Thrown" },
                posted.Elements().Select(e => e.Name + ":" + e.Value));
        }
    }
}
