/*
 * Connects a user interface to three back-end objects: DataModel for stored settings and order
 * files, Webservices for customer data, order submission and email, and BarcodeReader for a
 * scanner on a numbered port. Each settings setter writes into dm.ApplicationSettings and then
 * calls FlushSettings, so every change is saved as soon as it is made. The customer, address and
 * distributor members read ws.AddressInformation at the time of the call, so they show whatever
 * that object holds then. The barcode methods create a new BarcodeReader on each call and keep no
 * reader open between calls. setUpFreshSystem creates the application folders and a default
 * settings file when they are missing.
 */
using System;
using System.Collections.Generic;

using System.Text;
using System.Data;
using System.IO;

using Drarator.Security;
using WebServices;
using DataModel;
using BarcodeReader;

namespace InterfaceLogic
{
    public class RallerelInterface
    {
        /// <summary>
        /// Created once per instance and used only to produce the license key text and to check the
        /// stored license code.
        /// </summary>
        private Security license = new Security();
        /// <summary>
        /// Shared by every order, email, customer-data and address member, so state such as
        /// EmailResult or IsOkToStore refers to the most recent operation on this one object.
        /// </summary>
        private WebServices.Webservices ws = new WebServices.Webservices();
        /// <summary>
        /// Holds the in-memory settings behind every settings property. Each setter below saves
        /// them straight away through FlushSettings.
        /// </summary>
        private DataModel.DataModel dm = new DataModel.DataModel();

        /// <summary>
        /// Bound list of delivery choices. It is cleared and rebuilt only by
        /// fetchCustomerAddressLocations, so it goes stale until that method runs again.
        /// </summary>
        public List<Addresses> dataSource = new List<Addresses>();

        public DataSet GetMenuText(string countryId)
        {
            return dm.ReadMenuText(countryId);
        }

        public List<string> GetLocales()
        {
            return dm.GetAvailableLocales();
        }

        public string tbLicenseCode
        {
            get { return  dm.ApplicationSettings.License; }
            // The customer number is cut out of the code rather than stored on its own. It starts
            // at index 33 and drops the final character, so a 40-character code gives characters
            // 33 to 38, six characters. A value shorter than 34 characters makes Substring throw
            // before anything is saved.
            set
            {
                // set the license code
                string customerNumber = value.Substring(33, value.Length - 34);
                dm.ApplicationSettings.License = value;
                dm.ApplicationSettings.CustomerNumber = customerNumber;
                dm.FlushSettings();
            }
        }

        public string comboBoxLocale
        {
            get { return  dm.ApplicationSettings.Locale; }
            set
            {
                dm.ApplicationSettings.Locale = value;
                dm.FlushSettings();
            }
        }

        public string lblLicenseKey
        {
            get { return license.LicenseValue(); }
        }

        public bool CheckLicense
        {
            // The code is re-checked against the stored license each time the property is read. No
            // result is cached.
            get { return license.CheckLicense(dm.ApplicationSettings.License); }
        }

        public bool EmailResult
        {
            get { return ws.EmailResult; }
        }

        public bool WebServiceResult
        {
            get { return ws.WebServiceResult; }
        }

        public void EmailOrder(string emailAddress, string emailCcAddress, string emailSubjectLine, string emailBodyText, bool useSsl, int emailPort)
        {
            ws.EmailOrder(emailAddress, emailCcAddress, emailSubjectLine, emailBodyText, useSsl, emailPort);
        }

        public bool IsDistribution
        {
            get { return ws.AddressInformation.IsDistribution; }
            set { ws.AddressInformation.IsDistribution = value; }
        }
        public bool UseSsl
        {
            get { return dm.ApplicationSettings.useSsl; }
        }
        
        public bool UseOpticonReader 
        {
            get { return dm.ApplicationSettings.useOpticonReader; }
            set 
            {
                dm.ApplicationSettings.useOpticonReader = value;
                dm.FlushSettings(); 
            }
        }


        public int EmailPortNumber
        {
            get { return dm.ApplicationSettings.portNumber;}
        }
        public bool IsFileListenerEnabled
        {
            get
            {
                // Compares without regard to case, so "true" or "True" read as enabled. Any other
                // text, such as "yes", reads as disabled. A null stored value would throw on
                // ToUpper.
                if (dm.ApplicationSettings.FileListenerEnabled.ToUpper() == "TRUE") return true;
                else return false;
            }
            set
            {
                // Always stores the upper-case form, which the getter reads back.
                if (value== true) dm.ApplicationSettings.FileListenerEnabled = "TRUE";
                else dm.ApplicationSettings.FileListenerEnabled = "FALSE";
                dm.FlushSettings();
            }
        }
         
        public DataSet ReadOrderFile(string filename)
        {
            return dm.readOrderFileXml(filename);
        }

        /// <summary>
        /// Set to true by LocateReader when a port has just been found. Nothing here sets it back
        /// to false, so callers clear it through IsNewReaderPort once they have handled the new
        /// port.
        /// </summary>
        private bool isNewReaderPort = false;
        public bool IsNewReaderPort 
        {
            get { return isNewReaderPort; }
            set { isNewReaderPort = value; }
        }

        public bool ClearReader(string portNumber)
        {
            // The port arrives as text, for example "3" from settings. Non-numeric text throws
            // FormatException.
            int myport = Convert.ToInt32(portNumber);
            BarcodeReader.BarcodeReader myreader = new BarcodeReader.BarcodeReader();
            // A fresh reader is initialised on the port before clearing. The result returned is
            // that of ClearReader alone.
            myreader.initReader(myport);
            return myreader.ClearReader(myport);
        }
        

        /// <summary>
        /// Same steps as the string overload, for callers that already hold the port as a number.
        /// </summary>
        public bool ClearReader(int port)
        {
            BarcodeReader.BarcodeReader myreader = new BarcodeReader.BarcodeReader();
            myreader.initReader(port);
            return myreader.ClearReader(port);
        }

        public void DeleteOrderFile(string filename)
        {
            dm.DeleteOrderFile(filename);
        }

        private string readerPort = "";

        public void LocateReader()
        {
            BarcodeReader.BarcodeReader myreader = new BarcodeReader.BarcodeReader();
            // The located port is saved to settings at once, so the next start-up uses it without
            // searching again.
            readerPort = myreader.LocateReader();
            dm.ApplicationSettings.BarcodeReaderPort = readerPort;
            dm.FlushSettings();
            this.isNewReaderPort = true;
        }

        public StringBuilder ReadBarcodes(int portNumber)
        {
            BarcodeReader.BarcodeReader reader = new BarcodeReader.BarcodeReader();
            StringBuilder barcodes = new StringBuilder(2000);

            // On success the builder is replaced by the one the reader returns, so the 2000
            // capacity only matters for the error path. Callers can tell a failure only by the
            // single error line in the text.
            if (reader.initReader(portNumber)) barcodes = reader.getBarcodesFromReader();
            else barcodes.AppendLine("Error From Barcode Reader - Check Port Settings");
            return barcodes; 
        }
       
        public bool SendEmail(string mailService, string mailSubject, string mailBody, string attachmentFullFilename)
        {
            // Returns true whatever the web service did. The outcome is found through EmailResult.
            ws.SendEmail(mailService, mailSubject, mailBody, attachmentFullFilename);
            return true;
        }
         

        public string CreateAndEmailOrder( DataTable orderDt, string customerAccountNumber, string orderReference, string invoiceAddress, string deliveryAddress, string emailAddress, string emailCcAddress, string emailSubjectLine, string emailBodyText, bool useSsl, int emailPort)
        {
            return ws.CreateAndEmailOrder( orderDt,  customerAccountNumber,  orderReference,  invoiceAddress,  deliveryAddress,  emailAddress,  emailCcAddress,  emailSubjectLine, emailBodyText, useSsl, emailPort);
        }
        public string CreateAndPostOrder(Guid orderGuid, DataTable salesOrder, string customerAccountNumber, string orderReference, string invoiceAddressGuid, string deliveryAddressGuid, bool isLog)
        {
            return ws.createAndPostOrder(orderGuid, salesOrder, customerAccountNumber, orderReference, invoiceAddressGuid, deliveryAddressGuid, isLog);
        }

        public void fetchCustomerAddressLocations()
        {
            dataSource.Clear();
            // The loop is bounded by AddressInformation.Count, not by the list's own Count. Each
            // entry becomes a display name like "Depot, 12345" paired with its Guid.
            for (int i = 0; i < ws.AddressInformation.Count; i++)
            {
                this.dataSource.Add(new Addresses
                {
                    DisplayName = ws.AddressInformation.CustomerDataList[i].AddressName + ", " + ws.AddressInformation.CustomerDataList[i].Postcode,
                    Guid = ws.AddressInformation.CustomerDataList[i].Guid
                });
             }
        }
        
        public bool ReadCustomerData(string pathName)
        {
            return ws.ReadCustomerDetails(pathName);
        }
        
        public bool btnFetchCustomerData(string customerNumber, string pathName)
        {

            return  ws.FetchCustomerDetails(customerNumber, pathName);

        }

        public string FetchSettings()
        {
            return dm.ReadSettings();
        }

        public string FileStorePath
        {
            get { return dm.ApplicationSettings.StoragePath; }
            set
            {
                dm.ApplicationSettings.StoragePath = value;
                dm.FlushSettings();
            }
        }

        public string BarcodeReaderPort
        {
            get { return dm.ApplicationSettings.BarcodeReaderPort; }
            set
            {
                dm.ApplicationSettings.BarcodeReaderPort = value;
                dm.FlushSettings();
            }
        }

        public void WriteCommandResponseFile(string path, string commandType, string orderNumber, string emailResult, string webServiceResult, string notes)
        {
            dm.WriteCommandResponseFile(path, commandType, orderNumber, emailResult, webServiceResult, notes);
        }

        public string CcEmailAddress
        {
            get { return dm.ApplicationSettings.CcEmailAddress; }
            set
            {
                dm.ApplicationSettings.CcEmailAddress = value;
                dm.FlushSettings();
            }
        }

        public string DistributorID
        {
            get { return ws.AddressInformation.DistributorID; }
            set { ws.AddressInformation.DistributorID = value; }
        }
        public string DistributorEmail
        {
            get { return ws.AddressInformation.DistributorEmail; }
            set { ws.AddressInformation.DistributorEmail = value; }
        }
        public string DistributorName
        {
            get { return ws.AddressInformation.DistributorName; }
            set { ws.AddressInformation.DistributorName = value; }
        }
        public string DistributorPhone
        {
            get { return ws.AddressInformation.DistributorPhone; }
            set { ws.AddressInformation.DistributorPhone = value; }
        }

        public string EmailSubjectLine
        {
             get { return dm.ApplicationSettings.EmailSubjectLine; }
             set 
             { 
                dm.ApplicationSettings.EmailSubjectLine = value;
                dm.FlushSettings();
             }
        }

        public string UpdateUrl
        {
            get { return ws.AddressInformation.UpdateUrl; }
        }
        public string LatestVersion
        {
            get { return ws.AddressInformation.LatestVersion; }
        }
        
        public string EmailBodyText
        {
            // Both accessors go through the same DataModel method. The getter passes an empty
            // string and returns the result, while the setter passes the new text and discards the
            // result.
            get { return dm.ReadEmailBodyText(""); }
            set { dm.ReadEmailBodyText(value); }
        }
        
        public string CustomerNumber
        {
            get { return dm.ApplicationSettings.CustomerNumber; }
            set
            {
                dm.ApplicationSettings.CustomerNumber = value;
                dm.FlushSettings();
            }
        }

        public int GridIndex 
        {
            // Stored as text. A null setting converts to 0, and non-numeric text throws
            // FormatException.
            get { return Convert.ToInt32( dm.ApplicationSettings.GridPage);}
            set 
            {
                dm.ApplicationSettings.GridPage = value.ToString();
                dm.FlushSettings();
            }
        }

        public int ButtonFlag
        {
            // Same text-to-number storage as GridIndex, with the same conversion rules.
            get { return Convert.ToInt32( dm.ApplicationSettings.ButtonFlag);}
            set 
            {
                dm.ApplicationSettings.ButtonFlag = value.ToString();
                dm.FlushSettings();
            }
        }

        public bool btnFetchCatalogue(string catalogueNumber, string pathName)
        {
            return  ws.FetchProductCatalogue(catalogueNumber, pathName);
        }

        public string tbCustomerName
        {
            get 
            {
                // A blocked account hides the name, and the fixed message is shown in its place.
                if (ws.AddressInformation.Blocked) return "Account Blocked";
                return ws.AddressInformation.AccountName; 
            }
        }
        public string Locale
        {
            get { return ws.AddressInformation.AccountLocale; }
        }

        public string tbCatalogueNumber
        {
            get { return ws.AddressInformation.CatalogueID; }
        }
        public string tbCatalogueVersion
        {
            get { return ws.AddressInformation.CatalogueDate; }
        }
        public string CustomerInvoiceGuid
        {
            get 
            {
                // Only the first entry marked Primary is used. With no such entry the fixed
                // message is returned, which is not a Guid, so callers must check for it.
                for (int i = 0; i < ws.AddressInformation.CustomerDataList.Count; i++)
                {
                    if (ws.AddressInformation.CustomerDataList[i].Primary) return ws.AddressInformation.CustomerDataList[i].Guid;
                }
                return "Invoice Guid Not Found";
            }
        }
        public string tbCustomerAddress
        {
            get
            {
                for (int i = 0; i < ws.AddressInformation.CustomerDataList.Count; i++)
                {
                    // The five address fields of the first Primary entry are joined with CRLF so
                    // they show as separate lines in a multi-line box.
                    if (ws.AddressInformation.CustomerDataList[i].Primary)
                        return ws.AddressInformation.CustomerDataList[i].Street + "\r\n"
                               + ws.AddressInformation.CustomerDataList[i].City + "\r\n"
                               + ws.AddressInformation.CustomerDataList[i].County + "\r\n"
                               + ws.AddressInformation.CustomerDataList[i].Postcode + "\r\n"
                               + ws.AddressInformation.CustomerDataList[i].Country;
                }
                return "Primary Address Not Found";
            }
        }

        public string GetCustomerAddressCSV
        {
            get
            {
                string csv = "";
                for (int i = 0; i < ws.AddressInformation.CustomerDataList.Count; i++)
                {
                    if (ws.AddressInformation.CustomerDataList[i].Primary)
                    {
                        // Each field is wrapped in double quotes and separated by commas. Quote
                        // characters inside a field are not escaped.
                        csv = "\""
                                + ws.AddressInformation.AccountName + "\",\""
                                + ws.AddressInformation.CustomerDataList[i].Street + "\",\""
                                + ws.AddressInformation.CustomerDataList[i].City + "\",\""
                                + ws.AddressInformation.CustomerDataList[i].County + "\",\""
                                + ws.AddressInformation.CustomerDataList[i].Postcode + "\",\""
                                + ws.AddressInformation.CustomerDataList[i].Country + "\"";
                        // Turns any newline inside a field into a field break. For example, a
                        // Street of "1 High St\nUnit 2" becomes "1 High St","Unit 2". A CRLF
                        // leaves the \r at the end of the first part.
                        csv = csv.Replace("\n", "\",\"");
                        return csv;
                    }
                }
                return "Primary Address Not Found";
            }
        }
        
        public string GetDeliveryAddressCSV(string deliveryGuid)
        {
            string csv = "";
            for (int i = 0; i < ws.AddressInformation.CustomerDataList.Count; i++)
            {
                // Matches by substring, not equality, so the first entry whose Guid contains
                // deliveryGuid wins. An empty deliveryGuid matches the first entry in the list.
                if (ws.AddressInformation.CustomerDataList[i].Guid.Contains(deliveryGuid))
                {
                    // Same quoting as GetCustomerAddressCSV, with AddressName added as the second
                    // field.
                    csv = "\""
                            + ws.AddressInformation.AccountName + "\",\""
                            + ws.AddressInformation.CustomerDataList[i].AddressName + "\",\""
                            + ws.AddressInformation.CustomerDataList[i].Street + "\",\""
                            + ws.AddressInformation.CustomerDataList[i].City + "\",\""
                            + ws.AddressInformation.CustomerDataList[i].County + "\",\""
                            + ws.AddressInformation.CustomerDataList[i].Postcode + "\",\""
                            + ws.AddressInformation.CustomerDataList[i].Country + "\"";
                    csv = csv.Replace("\n", "\",\"");
                    return csv;
                }
            }
            // The same message as the primary-address case is returned when no Guid matches.
            return "Primary Address Not Found";
        }
        
        public int CustomerAddressCount
        {
            get { return ws.AddressInformation.Count; }
        }

        public bool CatalogueDataPresent(string path)
        {
            // Catalogue data counts as present when this one file exists in the folder. Its
            // contents are not checked.
            return File.Exists( Path.Combine( path, "ToothSku.xml"));
        }

        public bool IsOkToStore
        {
            get { return ws.IsOkToStore;}
            set { ws.IsOkToStore = value; }
        }

        public string setUpFreshSystem()        
        { 
            string os = "";
            string appPath =""; 
            string defaultStore ="";
            
            // If the PUBLIC variable is not defined, Path.Combine receives null and throws. The
            // catch then builds both paths from ALLUSERSPROFILE instead, and os reports which
            // branch was taken.
            try
            {                   
               os = "OS = Vista, 7, 8 or 10 ";
               defaultStore = Path.Combine( Environment.GetEnvironmentVariable("PUBLIC"), @"Documents\Rallerel\Data");
               appPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\Rallerel\Barcode Ordering";
            }
            catch
            {
               os = "OS = XP";
               defaultStore = Path.Combine( Environment.GetEnvironmentVariable("ALLUSERSPROFILE"), @"Documents\Rallerel\Data");
               appPath = Path.Combine( Environment.GetEnvironmentVariable("ALLUSERSPROFILE"), @"Application Data\Rallerel\Barcode Ordering");
            }
                        
            // Created before the settings file is written, since WriteAllText needs the folder to
            // exist.
            if (!Directory.Exists(appPath))
            {
                Directory.CreateDirectory(appPath);
            }

                        
            // An existing settings file is never overwritten, so this only takes effect on first
            // run or after the file is deleted.
            if (!File.Exists(Path.Combine(appPath, "settings.txt")))
            {
                // Writes four CRLF-separated lines: an empty first line, then the data folder,
                // then two fixed values.
                string settingsText = "\r\n" + defaultStore + "\r\n3\r\n12345";
                File.WriteAllText (Path.Combine(appPath, "settings.txt"), settingsText);
            }
            
            // The data folder is created separately, so a missing folder is restored even when the
            // settings file already exists.
            if (!Directory.Exists(defaultStore))
            {
                Directory.CreateDirectory(defaultStore);
            }
                
            return os;
        }         
    }

    /// <summary>
    /// One entry of dataSource: the visible text plus the Guid that is sent back when this address
    /// is chosen.
    /// </summary>
    public class Addresses
    {
        public string DisplayName { get; set; }
        public string Guid { get; set; }
    }
}
