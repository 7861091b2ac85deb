/*
 * Tests RallerelInterface against the web commerce service, started in-process on
 * TestSystem.ServicePort. The tests cover fetching customer and catalogue files into the data
 * folder with backups, reading accounts, addresses and distributors from user.xml, and posting
 * orders, which the service writes under baskets or logs in its own data folder. ServiceFixture
 * starts the service once for the class, while the constructor gives each test a fresh system and
 * an empty data folder. The tests therefore share only the service's stored orders, each of which
 * sits under its own new order Guid.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using InterfaceLogic;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the stand-in web commerce service on a copy of its data, for the tests that call it.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        /// <summary>
        /// A new temporary folder, so the baskets and logs the service writes never touch the data
        /// directory in the test output.
        /// </summary>
        public readonly string DataFolder = TestSystem.NewFolder();
        private readonly HttpListener service;

        public ServiceFixture()
        {
            // Every file of the output folder's data directory is copied before Start, so the
            // service finds its accounts and catalogue on its first request.
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data")))
                File.Copy(file, Path.Combine(DataFolder, Path.GetFileName(file)));
            service = DSDWebCommerceService.Program.Start(TestSystem.ServicePort, DataFolder);
        }

        public void Dispose()
        {
            // Closing the HttpListener stops the service and frees its port after the last test of
            // the class.
            service.Close();
        }
    }

    public class WebServiceTests : IClassFixture<ServiceFixture>
    {
        /// <summary>
        /// These are address GUIDs held for account 10001 in the copied data: the invoice address
        /// and one delivery address.
        /// </summary>
        private const string MainLab = "0b8e7d6c-5a4f-4e3d-8c2b-1a0f9e8d7c22";
        private const string Warehouse = "9a8b7c6d-1e2f-4a3b-8c4d-5e6f7a8b9c33";
        private readonly ServiceFixture service;
        private readonly string folder;

        /// <summary>
        /// Each test starts from a fresh system with an empty data folder, the folder the front end passes.
        /// </summary>
        public WebServiceTests(ServiceFixture service)
        {
            this.service = service;
            // Deleting the whole data folder first removes any user.xml, cat.xml and backups left
            // by an earlier test.
            if (Directory.Exists(TestSystem.DataFolder)) Directory.Delete(TestSystem.DataFolder, true);
            folder = TestSystem.Fresh().FileStorePath;
        }

        // XDocument.Load takes a path as a URL, so the data folder's file is handed over as text.
        private XElement Root(string file)
        {
            return XDocument.Parse(File.ReadAllText(Path.Combine(folder, file))).Root;
        }

        private RallerelInterface Customer(string account)
        {
            RallerelInterface rallerel = new RallerelInterface();
            // The fetch writes user.xml into the folder and the read parses it, so the two calls
            // must come in this order and both must succeed.
            Assert.True(rallerel.btnFetchCustomerData(account, folder));
            Assert.True(rallerel.ReadCustomerData(folder));
            return rallerel;
        }

        [Fact]
        public void FetchCustomerData_WritesUserXmlAndKeepsThePreviousOne()
        {
            RallerelInterface rallerel = new RallerelInterface();
            Assert.True(rallerel.btnFetchCustomerData("10002", folder));
            // The second fetch moves the first account's user.xml to userBak.xml before writing
            // its own.
            Assert.True(rallerel.btnFetchCustomerData("10001", folder));

            Assert.Equal("10001", Root("user.xml").Attribute("CustAccount").Value);
            Assert.Equal("10002", Root("userBak.xml").Attribute("CustAccount").Value);
            // An unknown account returns false and leaves the current user.xml in place.
            Assert.False(rallerel.btnFetchCustomerData("99999", folder));
            Assert.Equal("10001", Root("user.xml").Attribute("CustAccount").Value);
        }

        [Fact]
        public void ReadCustomerData_GivesTheAccountAndItsAddresses()
        {
            RallerelInterface rallerel = Customer("10001");

            Assert.Equal("Harbour Dental Laboratory", rallerel.tbCustomerName);
            // The address lines are joined with CRLF; the CSV forms quote each field and separate
            // the fields with commas.
            Assert.Equal("12 Harbour Road\r\nBristol\r\nAvon\r\nBS1 5TT\r\nUnited Kingdom", rallerel.tbCustomerAddress);
            Assert.Equal(MainLab, rallerel.CustomerInvoiceGuid);
            Assert.Equal("\"Harbour Dental Laboratory\",\"12 Harbour Road\",\"Bristol\",\"Avon\",\"BS1 5TT\",\"United Kingdom\"", rallerel.GetCustomerAddressCSV);
            Assert.Equal("\"Harbour Dental Laboratory\",\"Warehouse\",\"Unit 7, Dock Lane\",\"Avonmouth\",\"Avon\",\"BS11 9FG\",\"United Kingdom\"", rallerel.GetDeliveryAddressCSV(Warehouse));
            // An unknown address GUID returns this text rather than throwing.
            Assert.Equal("Primary Address Not Found", rallerel.GetDeliveryAddressCSV("no-such-guid"));
            Assert.Equal(3, rallerel.CustomerAddressCount);
            // The fetch is called twice to check that a second call replaces the list rather than
            // adding to it: the three addresses stay three entries, in the asserted order.
            rallerel.fetchCustomerAddressLocations();
            rallerel.fetchCustomerAddressLocations();
            Assert.Equal(new[] { "Branch Lab, BS1 4DJ", "Main Lab, BS1 5TT", "Warehouse, BS11 9FG" }, rallerel.dataSource.Select(a => a.DisplayName));
            Assert.Equal(Warehouse, rallerel.dataSource[2].Guid);
            Assert.False(rallerel.IsDistribution);
            Assert.Equal("", rallerel.DistributorID);
            Assert.Equal("http://updates.company.example/barcode-ordering", rallerel.UpdateUrl);
            Assert.Equal("3.2.1", rallerel.LatestVersion);
            Assert.Equal("CAT2026", rallerel.tbCatalogueNumber);
            Assert.Equal("2026-11-02", rallerel.tbCatalogueVersion);
        }

        [Fact]
        public void ReadCustomerData_BlockedAccountShowsAccountBlocked()
        {
            // For a blocked account, the name shown is replaced by this text.
            Assert.Equal("Account Blocked", Customer("10002").tbCustomerName);
        }

        [Fact]
        public void ReadCustomerData_GivesTheDistributor()
        {
            RallerelInterface rallerel = Customer("10003");

            Assert.True(rallerel.IsDistribution);
            Assert.Equal("D0042", rallerel.DistributorID);
            Assert.Equal("Northern Dental Supplies", rallerel.DistributorName);
            Assert.Equal("orders@northern-dental.example", rallerel.DistributorEmail);
            Assert.Equal("0161 496 0000", rallerel.DistributorPhone);
        }

        [Fact]
        public void ReadCustomerData_IsFalseWithoutUserXml()
        {
            Assert.False(new RallerelInterface().ReadCustomerData(folder));
        }

        [Fact]
        public void FetchCatalogue_WritesCatXmlAndKeepsThePreviousOne()
        {
            RallerelInterface rallerel = new RallerelInterface();
            // An earlier cat.xml with a known ID, so the test can check that the fetch moves it to
            // catBak.xml.
            File.WriteAllText(Path.Combine(folder, "cat.xml"), "<Catalogue CatalogueID=\"OLD\" />");

            Assert.True(rallerel.btnFetchCatalogue("CAT2026", folder));

            XElement catalogue = Root("cat.xml");
            Assert.Equal("CAT2026", catalogue.Attribute("CatalogueID").Value);
            Assert.Equal(4, catalogue.Elements("Product").Count());
            Assert.Equal("OLD", Root("catBak.xml").Attribute("CatalogueID").Value);
            // cat.xml alone isn't enough: CatalogueDataPresent turns true after ToothSku.xml is
            // added to the folder.
            Assert.False(rallerel.CatalogueDataPresent(folder));
            File.WriteAllText(Path.Combine(folder, "ToothSku.xml"), "<ToothSku />");
            Assert.True(rallerel.CatalogueDataPresent(folder));
        }

        [Fact]
        public void CreateAndPostOrder_StoresTheBasket()
        {
            RallerelInterface rallerel = new RallerelInterface();
            Guid order = Guid.NewGuid();

            // The address GUIDs are passed in braces, and the stored basket holds them without
            // braces, as the asserts below show.
            string outcome = rallerel.CreateAndPostOrder(order, TestSystem.Order(), "10001", "PO-77", "{" + MainLab + "}", "{" + Warehouse + "}", false);

            Assert.StartsWith("Order Placed - ", outcome);
            Assert.True(rallerel.WebServiceResult);
            Assert.True(rallerel.IsOkToStore);
            // The service stores each basket as baskets/<order Guid>.xml. The order reference sits
            // on the root, and the root holds a single basket element whose items carry ItemCode
            // as ItemID and Quantity as QTY.
            XElement stored = XDocument.Load(Path.Combine(service.DataFolder, "baskets", order + ".xml")).Root;
            Assert.Equal("PO-77", stored.Attribute("OrderReference").Value);
            XElement basket = stored.Elements().Single();
            Assert.Equal("10001", basket.Attribute("CustomerAccount").Value);
            Assert.Equal(MainLab, basket.Attribute("InvoiceAddressGUID").Value);
            Assert.Equal(Warehouse, basket.Attribute("DeliveryAddressGUID").Value);
            Assert.Equal(new[] { "T-1001:4", "N-5001:1" }, basket.Elements().Select(i => i.Attribute("ItemID").Value + ":" + i.Attribute("QTY").Value));
        }

        [Fact]
        public void CreateAndPostOrder_AsLogStoresTheLogAndIsNotOkToStore()
        {
            RallerelInterface rallerel = new RallerelInterface();
            Guid order = Guid.NewGuid();

            // With the last argument true, the order is written to logs instead of baskets, and
            // IsOkToStore is false even though the call succeeds.
            Assert.StartsWith("Order Placed - ", rallerel.CreateAndPostOrder(order, TestSystem.Order(), "10001", "PO-78", MainLab, MainLab, true));

            Assert.True(rallerel.WebServiceResult);
            Assert.False(rallerel.IsOkToStore);
            Assert.True(File.Exists(Path.Combine(service.DataFolder, "logs", order + ".xml")));
            Assert.False(File.Exists(Path.Combine(service.DataFolder, "baskets", order + ".xml")));
        }

        [Fact]
        public void CreateAndPostOrder_UnknownAccountFails()
        {
            RallerelInterface rallerel = new RallerelInterface();
            Guid order = Guid.NewGuid();
            // A successful order first sets WebServiceResult to true, so the later assert shows
            // that the failing call resets it.
            rallerel.CreateAndPostOrder(Guid.NewGuid(), TestSystem.Order(), "10001", "PO-79", MainLab, MainLab, false);

            Assert.StartsWith("Exception Thrown when creating order.", rallerel.CreateAndPostOrder(order, TestSystem.Order(), "99999", "PO-79", MainLab, MainLab, false));

            Assert.False(rallerel.WebServiceResult);
            Assert.False(File.Exists(Path.Combine(service.DataFolder, "baskets", order + ".xml")));
        }
    }
}
