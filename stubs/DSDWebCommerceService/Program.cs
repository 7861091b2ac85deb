// Stand-in for the web commerce SOAP service (DSDWebCommerceService), which can't be had here.
// It serves SOAP 1.1 over HTTP on 127.0.0.1 and does the four operations that WebServices calls
// from the files in its data folder: customers.xml and catalogues.xml are read on each call, baskets
// are stored in baskets\ and sales logs in logs\, each under its OrderGUID. Anything it can't
// answer comes back as a SOAP fault.
// Start: mono DSDWebCommerceService.exe [port, default 8085] [data folder, default data beside it]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace DSDWebCommerceService
{
    public static class Program
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Service = "http://www.company.example/";

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? Convert.ToInt32(args[0]) : 8085;
            string dataFolder = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            Start(port, dataFolder);
            Console.WriteLine("DSDWebCommerceService stand-in on http://127.0.0.1:{0}/, data in {1}. Ctrl+C stops it.", port, dataFolder);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts listening and answers each request in turn on a background thread.
        /// </summary>
        public static HttpListener Start(int port, string dataFolder)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Thread worker = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try { Answer(listener.GetContext(), dataFolder); }
                    catch (HttpListenerException) { }
                    catch (ObjectDisposedException) { }
                    catch (IOException) { }
                }
            });
            worker.IsBackground = true;
            worker.Start();
            return listener;
        }

        private static void Answer(HttpListenerContext context, string dataFolder)
        {
            XElement reply;
            try
            {
                XElement call = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
                reply = new XElement(Service + (call.Name.LocalName + "Response"), Perform(call, dataFolder));
                context.Response.StatusCode = 200;
            }
            catch (Exception ex)
            {
                reply = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", ex.Message));
                context.Response.StatusCode = 500;
            }
            XElement envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", reply));
            byte[] body = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Does one operation and gives the content of its response element.
        /// </summary>
        private static object Perform(XElement call, string dataFolder)
        {
            string operation = call.Name.LocalName;
            switch (operation)
            {
                case "GetRetailCustomerDetails":
                    return new XElement(Service + "GetRetailCustomerDetailsResult", Customer((string)Argument(call, "request").Attribute("CustAccount"), dataFolder));
                case "GetRetailCatalogue":
                    string catalogueId = (string)Argument(call, "request").Attribute("CatalogueID");
                    XElement catalogue = XDocument.Load(Path.Combine(dataFolder, "catalogues.xml")).Root.Elements("Catalogue")
                        .FirstOrDefault(c => (string)c.Attribute("CatalogueID") == catalogueId);
                    if (catalogue == null) throw new InvalidOperationException("Unknown catalogue " + catalogueId);
                    return new XElement(Service + "GetRetailCatalogueResult", catalogue);
                case "CreateSalesBasket":
                    XElement basket = Argument(call, "basket");
                    Customer((string)basket.Attribute("CustomerAccount"), dataFolder);
                    Store(dataFolder, "baskets", new XElement("Order", new XAttribute("OrderReference", (string)call.Element(Service + "orderReference") ?? ""), basket));
                    return null;
                case "CreateExportSalesLog":
                    Store(dataFolder, "logs", Argument(call, "log"));
                    return new XElement(Service + "CreateExportSalesLogResult", true);
                default:
                    throw new NotSupportedException("The stand-in does not serve " + operation);
            }
        }

        private static XElement Argument(XElement call, string name)
        {
            return call.Element(Service + name).Elements().First();
        }

        /// <summary>
        /// The Customer element whose CustAccount is the one asked for, without a namespace.
        /// </summary>
        private static XElement Customer(string account, string dataFolder)
        {
            XElement customer = XDocument.Load(Path.Combine(dataFolder, "customers.xml")).Root.Elements("Customer")
                .FirstOrDefault(c => (string)c.Attribute("CustAccount") == account);
            if (customer == null) throw new InvalidOperationException("Unknown customer account " + account);
            return customer;
        }

        private static void Store(string dataFolder, string folder, XElement document)
        {
            XElement order = document.DescendantsAndSelf().First(e => e.Attribute("OrderGUID") != null);
            Directory.CreateDirectory(Path.Combine(dataFolder, folder));
            document.Save(Path.Combine(dataFolder, folder, (string)order.Attribute("OrderGUID") + ".xml"));
        }
    }
}
