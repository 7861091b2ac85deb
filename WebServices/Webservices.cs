/*
 * Builds purchase orders from a DataTable and delivers them in one of two ways. The first writes
 * them as a CSV file that is emailed over SMTP or saved as an .eml and opened. The second sends
 * them as an XML sales basket to the SOAP commerce service. It also downloads catalogue and
 * customer XML to disk, rotating the previous download to a backup name, and parses the customer
 * file into the CustomerList held in addressInformation. The CSV methods write one fixed file that
 * the mail methods then attach, so each sender must release that attachment before the next order
 * can rewrite the file. Instance fields keep the outcome of the last call (webServiceResult,
 * emailResult, isOkToStore), and callers read them through properties after each call. Two
 * extension classes convert between XmlNode and XElement for the service calls and save a
 * MailMessage under a chosen file name.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Net;
using System.Net.Mail;
using WebServices.DSDWebCommerceService;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Text;
namespace WebServices
{
    /// <summary>
    /// One instance carries state between calls: the outcome flags of the last send or post, and
    /// the customer data last parsed by ReadCustomerDetails.
    /// </summary>
    public class Webservices
    {
        /// <summary>
        /// Starts as an empty CustomerList. ReadCustomerDetails clears its CustomerDataList and
        /// refills this object, so a list swapped in through the setter is the one that gets
        /// filled.
        /// </summary>
        CustomerList addressInformation = new CustomerList();

        // The outcome flags of the last call, read through the properties below.
        private bool webServiceResult;
        /// <summary>
        /// Set only by EmailOrder and CreateAndEmailOrder, from the value emailOrder returns.
        /// </summary>
        private bool emailResult;
        /// <summary>
        /// Set true after a completed SMTP send or a non-log basket post, and set false on send
        /// failures, timeouts and the CSV methods' exception paths. Callers can also write it
        /// through IsOkToStore.
        /// </summary>
        private bool isOkToStore;
        public bool WebServiceResult
        {
            get { return webServiceResult; }
        }

        public bool EmailResult 
        {
            get { return emailResult; }
        }

        //**************************************************************************
        // EmailOrder - emails the raised order to an address.
        //**************************************************************************
        public void EmailOrder(string emailAddress, string emailCcAddress, string emailSubjectLine, string emailBodyText, bool useSsl, int emailPort)
        {
            // Attaches whatever the fixed PurchaseOrder.csv holds at this moment; it does not
            // rebuild the file, so it resends the CSV of the last order written.
            emailResult = emailOrder(emailAddress, emailCcAddress, emailSubjectLine, emailBodyText, @"C:\Users\Public\Documents\Rallerel\Data\PurchaseOrder.csv", useSsl, emailPort);
        }

        public CustomerList AddressInformation
        {
            get { return addressInformation; }
            // Replaces the whole object. Later reads by ReadCustomerDetails fill the replacement,
            // not the earlier list.
            set
            {
                addressInformation = value;
            }
        }

        //**************************************************************************
        // extant version createAndEmailOrder - doesnt ask for
        // a cc email address
        //**************************************************************************
        public string CreateAndEmailOrderOld(DataTable orderDt, string customerAccountNumber, string orderReference,
             string invoiceAddress, string deliveryAddress, string emailAddress, string emailSubjectLine, string emailBodyText, bool useSsl, int emailPort)
        {
            // Builds the CSV in memory: header lines, the two addresses, a column header, then one
            // line per row from columns 0, 1 and 2. The result goes to SendEmail, which saves and
            // opens an .eml file rather than sending it over SMTP.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("\"Automatically Generated Order from the Rallerel Barcode Ordering System.\"");
            sb.AppendLine("\"Order Reference: \",\"" + orderReference + "\"");
            sb.AppendLine("\"Invoice To:\"");
            // The address text is appended as given, unquoted, so any commas in it split it across
            // CSV fields.
            sb.AppendLine(invoiceAddress);
            sb.AppendLine("");
            sb.AppendLine("\"Deliver To:\"");
            sb.AppendLine(deliveryAddress);
            sb.AppendLine("");
            sb.AppendLine("\"Product Code \",\"Description\",\"Quantity\"");
            sb.AppendLine("");
            string outcome;
            try
            {
                // An empty table still produces a file with the header lines only.
                foreach (DataRow dr in orderDt.Rows)
                {
                    // Only the description is quote-escaped, by doubling embedded quotes: a
                    // description 12" pipe is written as "12"" pipe". Codes and quantities are
                    // wrapped as they are.
                    sb.AppendLine("\"" + dr[0].ToString() + "\",\"" + dr[1].ToString().Replace("\"", "\"\"") + "\",\"" + dr[2].ToString() + "\"");
                }
                // The file is written and attached under the same name, PurchaseOrder.csv, and
                // each order overwrites it.
                File.WriteAllText("C:\\Users\\Public\\Documents\\Rallerel\\Data\\PurchaseOrder.csv", sb.ToString());
                // Only a TimeoutException is handled here. Any other failure in SendEmail falls
                // through to the outer catch, which turns it into the exception outcome.
                try
                {
                    // Set before the call because SendEmail never touches the flag. If SendEmail
                    // throws, the catch blocks reset it to false.
                    isOkToStore = true;
                    SendEmail(emailAddress, emailSubjectLine, emailBodyText, "C:\\Users\\Public\\Documents\\Rallerel\\Data\\PurchaseOrder.csv");
                    outcome = "Order Placed - ";
                }
                catch (TimeoutException e)
                {
                    Trace.WriteLine("Order placement error - timeout creating and emailing the order." + e.ToString());
                    isOkToStore = false;
                    outcome = "Timeout Error creating and emailing the order.";
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception caught creating and emailing the order.\r\n" + ex.ToString());
                isOkToStore = false;
                outcome = "Exception Thrown when creating and emailing the order..\r\n" + ex.ToString();
            }
            // The success text is "Order Placed - " with nothing after the dash. The failure texts
            // include the exception details.
            return outcome;
        }
        
        //**************************************************************************
        // CreateAndEmailOrder - writes the order to CSV and emails it with a cc
        //**************************************************************************
        public string CreateAndEmailOrder(DataTable orderDt, string customerAccountNumber, string orderReference,
    string invoiceAddress, string deliveryAddress, string emailAddress, string emailCcAddress, string emailSubjectLine, string emailBodyText, bool useSsl, int emailPort)
        {
            // Same CSV layout as CreateAndEmailOrderOld, but the file is sent over SMTP by
            // emailOrder, with an optional cc and the given port and SSL setting.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("\"Automatically Generated Order from the Rallerel Barcode Ordering System.\"");
            sb.AppendLine("\"Order Reference: \",\"" + orderReference + "\"");
            sb.AppendLine("\"Invoice To:\"");
            sb.AppendLine(invoiceAddress);
            sb.AppendLine("");
            sb.AppendLine("\"Deliver To:\"");
            sb.AppendLine(deliveryAddress);
            sb.AppendLine("");
            sb.AppendLine("\"Product Code \",\"Description\",\"Quantity\"");
            sb.AppendLine("");
            string outcome;
            try
            {
                foreach (DataRow dr in orderDt.Rows)
                {
                    sb.AppendLine("\"" + dr[0].ToString() + "\",\"" + dr[1].ToString().Replace("\"", "\"\"") + "\",\"" + dr[2].ToString() + "\"");
                }
                // Overwrites the one shared file. This throws if an earlier MailMessage still
                // holds it open, which is why emailOrder disposes its attachments.
                File.WriteAllText("C:\\Users\\Public\\Documents\\Rallerel\\Data\\PurchaseOrder.csv", sb.ToString());
                try
                {
                    // emailOrder catches its own send failures and returns false, so "Order Placed
                    // - " is returned even when no mail left. Callers must check EmailResult or
                    // IsOkToStore to know it was sent.
                    emailResult = emailOrder(emailAddress, emailCcAddress, emailSubjectLine, emailBodyText, @"C:\Users\Public\Documents\Rallerel\Data\PurchaseOrder.csv", useSsl, emailPort);
                    outcome = "Order Placed - ";
                }
                catch (TimeoutException e)
                {
                    Trace.WriteLine("Order placement error - timeout creating and emailing the order." + e.ToString());
                    isOkToStore = false;
                    outcome = "Timeout Error creating and emailing the order.";
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception caught creating and emailing the order.\r\n" + ex.ToString());
                isOkToStore = false;
                outcome = "Exception Thrown when creating and emailing the order..\r\n" + ex.ToString();
            }
            return outcome;
        }

        //**********************************************************************************
        // emailOrderOld - older email sender with fixed addresses
        //**********************************************************************************
        private bool emailOrderOld(string emailAddress, string ccEmailAddress, string emailSubjectLine, string emailBodyText, string attachmentFilename, bool useSsl, int emailPort)
        {
            // Sends through a fixed SMTP host with fixed sender credentials. The recipient
            // argument is overwritten with a fixed mailbox before use.
            bool returnResult = false;
            emailAddress = "orders@recipient.example";
            const string EMAIL_FROMADDRESS = "sender@mailhost.example";
            const string EMAIL_PASSWORD = "<SMTP_PASSWORD>";
            SmtpClient smtp = new SmtpClient(@"smtp.office365.com"); //Create New Instance of SMTP Client with Outgoing server Address
            MailMessage message = new MailMessage(); //New instance of Mail Message Class
            message.From = new MailAddress(EMAIL_FROMADDRESS);
            // The cc is added unchecked: a null or empty cc throws here, before the try, so the
            // exception reaches the caller.
            message.CC.Add(ccEmailAddress);
            message.To.Add(emailAddress);
            message.Subject = emailSubjectLine;
            message.Body = emailBodyText;
            message.Attachments.Add(new Attachment(attachmentFilename));

            //if client chooses to use SSL
            smtp.EnableSsl = useSsl;
            smtp.Port = emailPort;
            NetworkCredential cred = new NetworkCredential(EMAIL_FROMADDRESS, EMAIL_PASSWORD);
            //Turn off all other network credentials
            smtp.UseDefaultCredentials = false;
            smtp.DeliveryMethod = SmtpDeliveryMethod.Network; // specifying SMTP as the delivery formu

            smtp.Credentials = cred;
            // Only SmtpException is caught and returns false. Other exceptions from Send
            // propagate.
            try
            {
                smtp.Send(message);
                isOkToStore = true;
                returnResult = true;
            }
            catch (SmtpException)
            {
                isOkToStore = false;
            }
            return returnResult;
        }
        /// <summary>
        /// Returns true only when Send completes. Every exception from Send is caught and yields
        /// false, with isOkToStore kept in step with the result.
        /// </summary>
        private bool emailOrder(string emailAddress, string ccEmailAddress, string emailSubjectLine, string emailBodyText, 
            string attachmentFilename, bool useSsl, int emailPort)
        {
            bool returnResult = false;
            MailMessage message = new MailMessage(); //New instance of Mail Message Class
            // A null, empty or malformed To address throws before the try, so it reaches the
            // caller. In CreateAndEmailOrder that becomes the exception outcome string.
            message.To.Add(emailAddress);

              // The cc is skipped when it is null, empty or still that exact placeholder text. The
              // single & evaluates all three comparisons, which is harmless for string equality.
              if(ccEmailAddress != "Enter c.c. Email" & ccEmailAddress != null & ccEmailAddress != String.Empty)
                message.CC.Add(ccEmailAddress);

            message.From = new MailAddress("postbox@company.example", "Rallerel Limited");
            message.Subject = emailSubjectLine;
            message.Body = emailBodyText;
            message.Attachments.Add(new Attachment(attachmentFilename));
            
            // The body is sent as HTML, so plain-text line breaks in emailBodyText are not shown
            // as breaks by mail readers.
            message.IsBodyHtml = true;

            // Host, port, credentials and SSL are all set in code below rather than taken from
            // configuration.
            SmtpClient smtpClient = new SmtpClient();

            smtpClient.UseDefaultCredentials = false;
            smtpClient.Credentials = new NetworkCredential("postbox@company.example", "<SMTP_PASSWORD>");
            smtpClient.Port = emailPort;
            smtpClient.Host = "postbox.company.example";
            smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
            smtpClient.EnableSsl = useSsl;
            try
            {
                smtpClient.Send(message);
                isOkToStore = true;
                returnResult = true;
            }
            catch (Exception)
            {
                isOkToStore = false;
            }
            // Closing the attachment lets the next order write the CSV again. Mono's
            // MailMessage.Dispose leaves attachments open, so they are disposed first.
            message.Attachments.Dispose();
            message.Dispose();
            smtpClient.Dispose();
            return returnResult;
        }

        /// <summary>
        /// Turns the order rows into a SalesBasket XML element and posts it to the commerce service
        /// with CreateSalesBasket. When isLog is true it goes to CreateExportSalesLog instead. On
        /// success it returns "Order Placed - " followed by timings.
        /// </summary>
        public string createAndPostOrder(Guid pWebOrderGUID, DataTable orderDt, string customerAccountNumber, string orderReference, string invoiceAddress, string deliveryAddress, bool isLog)
        {
            // Reset first, so a call that throws never leaves the previous call's success showing.
            webServiceResult = false;
            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                const String tns = "DSDSalesOrderJournal";
                // Braces are stripped so the address GUID strings match the unbraced form
                // Convert.ToString gives pWebOrderGUID. For example, "{AB12-...}" becomes
                // "AB12-...".
                invoiceAddress = invoiceAddress.Replace("{", "");
                invoiceAddress = invoiceAddress.Replace("}", "");
                deliveryAddress = deliveryAddress.Replace("{", "");
                deliveryAddress = deliveryAddress.Replace("}", "");
                XmlDocument doc = new XmlDocument();
                XmlNode node =
                doc.CreateNode(XmlNodeType.Element, "SalesBasket", tns);
                XmlAttribute attribute;
                attribute = doc.CreateAttribute("CustomerAccount");
                attribute.Value = customerAccountNumber;
                node.Attributes.Append(attribute);

                attribute = doc.CreateAttribute("OrderGUID");
                attribute.Value = Convert.ToString(pWebOrderGUID);
                node.Attributes.Append(attribute);

                attribute = doc.CreateAttribute("DeliveryAddressGUID");
                attribute.Value = deliveryAddress;
                node.Attributes.Append(attribute);

                attribute = doc.CreateAttribute("InvoiceAddressGUID");
                attribute.Value = invoiceAddress;
                node.Attributes.Append(attribute);
                doc.AppendChild(node);

                XmlNode subNode = null;
                // Each row becomes an Item with ItemID from column 0 and QTY from column 2; the
                // description in column 1 is not sent. A fresh LineGUID is made per line, so
                // posting the same table twice gives different line ids. Colour and size are sent
                // as empty strings.
                foreach (DataRow dr in orderDt.Rows)
                {
                    subNode = doc.CreateNode(XmlNodeType.Element,
                    "Item", tns);
                    // Item is an element, so we create it
                    attribute = doc.CreateAttribute("ItemID");
                    attribute.Value = dr[0].ToString();
                    subNode.Attributes.Append(attribute);

                    attribute = doc.CreateAttribute("QTY");
                    attribute.Value = dr[2].ToString();
                    subNode.Attributes.Append(attribute);

                    attribute = doc.CreateAttribute("LineGUID");
                    attribute.Value = Convert.ToString(Guid.NewGuid());
                    subNode.Attributes.Append(attribute);

                    attribute = doc.CreateAttribute("InventColourID");
                    attribute.Value = "";
                    subNode.Attributes.Append(attribute);

                    attribute = doc.CreateAttribute("InventSizeID");
                    attribute.Value = "";
                    subNode.Attributes.Append(attribute);

                    node.AppendChild(subNode);
                }
                XmlElement xmlOrderNode = doc.DocumentElement;
                var client = new DSDWebCommerceServiceSoapClient();
                // The service client takes XElement, so the DOM built above is converted through
                // the extension method below.
                var logResult = xmlOrderNode.GetXElement();
                // The first timing covers only building the XML.
                sw.Stop();

                #region dsdwscalls
                // output collects the build time, then the elapsed call time twice (before and
                // after Stop), each followed by " : ". For example: "0.012 : 1.53 : 1.53 : ".
                string output = sw.Elapsed.TotalSeconds.ToString();
                sw.Reset();
                sw.Start();
                try
                {
                    if (isLog)
                    {
                        // On the log path the service's own boolean becomes the result. On the
                        // basket path, success means only that the call returned without throwing.
                        webServiceResult = client.CreateExportSalesLog("user1", logResult);
                    }
                    else
                    {
                        client.CreateSalesBasket("user1", orderReference, logResult);            
                        webServiceResult = true;
                    }
                    output = output + " : " + sw.Elapsed.TotalSeconds.ToString();
                    sw.Stop();
                    output = output + " : " + sw.Elapsed.TotalSeconds.ToString() + " : ";
                    // isOkToStore ends true only after a basket post; after a log post it is false
                    // even when the call succeeded.
                    isOkToStore = !isLog;
                    // Returned on the log path even when CreateExportSalesLog answers false. That
                    // answer is visible only through WebServiceResult.
                    return "Order Placed - " + output;
                }
                catch (TimeoutException e)
                {
                    // Only timeouts are handled here. Other service exceptions pass through the
                    // finally block to the outer catch.
                    Trace.WriteLine("Order placement error - timeout with Web Services " + e.ToString());
                    isOkToStore = false;
                    return "Timeout Error connecting to Web Services";
                }
                finally
                {
                    // The client is closed after each call. A faulted one can only be aborted.
                    if (client.State == System.ServiceModel.CommunicationState.Faulted) client.Abort(); else client.Close();
                }
                #endregion
            }
            catch (Exception e)
            {
                // This path leaves isOkToStore as the previous call set it.
                Trace.WriteLine("Exception caught in basket creation\r\n" + e.ToString());
                return "Exception Thrown when creating order.\r\n" + e.ToString();
            }
        }
        // returns a boolean for success instead of a string
        #region catalogue
        public bool FetchProductCatalogue(string catalogueNumber, string path)
        {
            // Requests the catalogue by CatalogueID and stores the reply as cat.xml under path,
            // keeping the previous copy as catBak.xml. Returns true once the file is written.
            const String tns = "DSDRetailData";
            XmlElement xmlRequestNode;
            XmlDocument doc = new XmlDocument();
            XmlNode node = doc.CreateNode(XmlNodeType.Element, "Catalogue", tns);
            XmlAttribute attribute = doc.CreateAttribute("CatalogueID");
            attribute.Value = catalogueNumber;
            node.Attributes.Append(attribute);
            doc.AppendChild(node);
            xmlRequestNode = doc.DocumentElement;
            var client = new DSDWebCommerceServiceSoapClient();
            var requestResult = xmlRequestNode.GetXElement();
            try
            {
                // The rotation happens only after a reply arrives, so a failed call leaves both
                // existing files untouched.
                XElement response = client.GetRetailCatalogue("user1", requestResult);

                // Order matters: the old backup is deleted first so the Move cannot collide with
                // it; the current file then becomes the backup; then a new file is written.
                if (File.Exists(Path.Combine(path, "catBak.xml")))
                    File.Delete(Path.Combine(path, "catBak.xml"));
                if (File.Exists(Path.Combine(path, "cat.xml")))
                    File.Move(Path.Combine(path, "cat.xml"), Path.Combine(path, "catBak.xml"));

                // Opened in append mode, but cat.xml was just moved away, so the writer always
                // starts a new file holding one line of XML.
                using (StreamWriter sw = new StreamWriter(Path.Combine(path, "cat.xml"), true))
                {
                    sw.WriteLine(response.GetXmlNode().OuterXml);
                }
                return true;

            }
            catch (TimeoutException e)
            {
                // Only timeouts are turned into false. Any other exception reaches the caller
                // after the client is closed.
                Trace.WriteLine("Catalogue Details Fetch failed with a timeout error " + e.ToString());
                return false;
            }
            finally
            {
                // The client is closed after each call. A faulted one can only be aborted.
                if (client.State == System.ServiceModel.CommunicationState.Faulted) client.Abort(); else client.Close();
            }
            
        }

        #endregion
        #region customerdetails
        /// <summary>
        /// Same request, rotate and write pattern as FetchProductCatalogue, using user.xml and
        /// userBak.xml. Here every exception is caught and turned into false.
        /// </summary>
        public bool FetchCustomerDetails(string customerNumber, string path)
        {
            const String tns = "DSDRetailData";
            XmlElement xmlRequestNode;
            XmlDocument doc = new XmlDocument();
            XmlNode node = doc.CreateNode(XmlNodeType.Element, "Customer", tns);

            XmlAttribute attribute = doc.CreateAttribute("CustAccount");
            attribute.Value = customerNumber;
            node.Attributes.Append(attribute);
            attribute = doc.CreateAttribute("IncludeAddressData");
            // "1" is the value sent. ReadCustomerDetails later requires an AddressTable child
            // under Customer in the stored reply.
            attribute.Value = "1";
            node.Attributes.Append(attribute);
            doc.AppendChild(node);
            xmlRequestNode = doc.DocumentElement;
            var client = new DSDWebCommerceServiceSoapClient();
            var requestResult = xmlRequestNode.GetXElement();
            try
            {
                XElement response = client.GetRetailCustomerDetails("user1", requestResult);
                if (File.Exists(Path.Combine(path, "userBak.xml")))
                    File.Delete(Path.Combine(path, "userBak.xml"));
                if (File.Exists(Path.Combine(path, "user.xml")))
                    File.Move(Path.Combine(path, "user.xml"), Path.Combine(path, "userBak.xml"));

                using (StreamWriter sw = new StreamWriter(Path.Combine(path, "user.xml"), true))
                {
                    sw.WriteLine(response.GetXmlNode().OuterXml);
                }
                return true;
            }
            catch (TimeoutException e)
            {
                Trace.WriteLine("Customer Details Fetch failed with a timeout error " + e.ToString());
                return false;
            }
            catch (EntryPointNotFoundException e)
            {
                Trace.WriteLine("Customer Details Fetch failed with a entrypoint not found error " + e.ToString());
                return false;
            }
            catch (Exception e)
            {
                Trace.WriteLine("Customer Details Fetch failed with an error " + e.ToString());
                return false;
            }
            finally
            {
                // The client is closed after each call. A faulted one can only be aborted.
                if (client.State == System.ServiceModel.CommunicationState.Faulted) client.Abort(); else client.Close();
            }
        }

        public void ReadProductCatalogue(string catalogueID)
        {
        }
#endregion
        #region addressinfo
        // reads the last downloaded customer data
        public bool ReadCustomerDetails(string path)
        {
            // The list is cleared before any check, so when the method returns false the list is
            // empty. The scalar fields, however, keep earlier values.
            addressInformation.CustomerDataList.Clear();
            try
            {
                if (File.Exists(Path.Combine(path, "user.xml")))
                {
                    XmlDocument doc = new XmlDocument();
                    // Handed over as a stream: given a path, XmlDocument takes it as a URL and turns
                    // backslashes in folder names into separators. Closed at once, since the next
                    // fetch moves user.xml aside.
                    using (Stream stream = File.OpenRead(Path.Combine(path, "user.xml")))
                        doc.Load(stream);
                    // The absolute path "/Customer" matches only a root element named Customer
                    // with no namespace, so at most one node is processed. If nothing matches, the
                    // method returns true with an empty list.
                    XmlNodeList customerNodeList = doc.SelectNodes("/Customer");
                    addressInformation.Count = 0;
                    foreach (XmlNode customerNode in customerNodeList)
                    {
                        // GetNamedItem returns null for a missing attribute, so any of these six
                        // missing throws when .Value is read. The outer catch then returns false,
                        // with the fields assigned so far already changed.
                        addressInformation.AccountNumber = customerNode.Attributes.GetNamedItem("CustAccount").Value;
                        addressInformation.AccountName = customerNode.Attributes.GetNamedItem("Name").Value;
                        // True only for "yes" in any letter case; any other value counts as not
                        // blocked.
                        addressInformation.Blocked = customerNode.Attributes.GetNamedItem("Blocked").Value.ToUpper() == "YES";
                        addressInformation.CatalogueID = customerNode.Attributes.GetNamedItem("CatalogueID").Value;
                        addressInformation.CatalogueDate = customerNode.Attributes.GetNamedItem("CatalogueLastUpdate").Value;
                        addressInformation.Error = customerNode.Attributes.GetNamedItem("Error").Value;
                        // Distributor and version attributes are optional. If any of the six is
                        // missing, the catch sets IsDistribution false. Fields assigned before the
                        // missing one take their new values, and later ones keep the values from
                        // the previous read.
                        try
                        {
                            // we set it to "" to catch exception thrown where the attribute doesnt exist...
                            addressInformation.DistributorID = "";
                            addressInformation.DistributorID = customerNode.Attributes.GetNamedItem("Distributor").Value;
                            // IsDistribution ends true only when Distributor is non-empty and the
                            // five attributes after it are all present.
                            if (addressInformation.DistributorID == "")
                            {
                                addressInformation.IsDistribution = false;
                            }
                            else
                            {
                                addressInformation.IsDistribution = true;
                            }
                            addressInformation.DistributorName = customerNode.Attributes.GetNamedItem("DistributorName").Value;
                            addressInformation.DistributorEmail = customerNode.Attributes.GetNamedItem("DistributorEmail").Value;
                            addressInformation.DistributorPhone = customerNode.Attributes.GetNamedItem("DistributorPhone").Value;
                            addressInformation.UpdateUrl = customerNode.Attributes.GetNamedItem("VersionUpdateLink").Value;
                            addressInformation.LatestVersion = customerNode.Attributes.GetNamedItem("VersionUpdateNumber").Value;
                        }
                        catch
                        {
                            addressInformation.IsDistribution = false;
                        }
                        // AddressTable is required: if it is absent, addressTableNode is null, the
                        // next line throws, and the method returns false.
                        XmlNode addressTableNode = customerNode.SelectSingleNode("AddressTable");
                        XmlNodeList addressNodeList = addressTableNode.SelectNodes("Address");
                        foreach (XmlNode addressNode in addressNodeList)
                        {
                            // Count is reset to 0 above and rises once per Address, so after a
                            // successful read it equals the number of entries added to
                            // CustomerDataList.
                            addressInformation.Count += 1;
                            CustomerData customerData = new CustomerData();
                            customerData.Guid = addressNode.Attributes.GetNamedItem("GUID").Value;
                            // Primary and Dgn follow the same case-insensitive "yes" rule as
                            // Blocked.
                            customerData.Primary = addressNode.Attributes.GetNamedItem("Primary").Value.ToUpper() == "YES";
                            customerData.Dgn = addressNode.Attributes.GetNamedItem("DGN").Value.ToUpper() == "YES";
                            customerData.AddressName = addressNode.Attributes.GetNamedItem("AddressName").Value;
                            customerData.Street = addressNode.Attributes.GetNamedItem("Street").Value;
                            customerData.City = addressNode.Attributes.GetNamedItem("City").Value;
                            customerData.Postcode = addressNode.Attributes.GetNamedItem("Postcode").Value;
                            customerData.County = addressNode.Attributes.GetNamedItem("County").Value;
                            customerData.Country = addressNode.Attributes.GetNamedItem("Country").Value;

                            addressInformation.CustomerDataList.Add(customerData);
                        }
                    }
                    return true;
                }
                else
                    return false;

            }
            catch
            {
                return false;
            }

        }

        public string ReadCustomerAccountName()
        {
            // Returns whatever ReadCustomerDetails last assigned, including a value set just
            // before a later read failed.
            return addressInformation.AccountName;
        }
        #endregion
        #region Validation
        public bool IsOkToStore
        {
            get { return isOkToStore; }
            // Writable so callers can set or reset the flag between orders.
            set { isOkToStore = value; }
        }
        #endregion

        /// <summary>
        /// Builds a message whose sender is the first argument and whose body is wrapped in a red
        /// 12pt HTML span, then saves it as mymessage.eml next to the attachment. It returns true
        /// whenever nothing throws.
        /// </summary>
        public bool SendEmail(string mailService, string mailSubject, string mailBody, string attachmentFullFilename)
        {
            MailMessage message = new MailMessage();
            // Set a sender address
            message.From = new MailAddress(mailService);

            
            // Set the message subject
            message.Subject = mailSubject;
            message.IsBodyHtml = true;

            // Add HTML content in the body
            // Mail clients without support for HTML format can’t open this letter
            message.Body = "<span style='font-size: 12pt; color: red;'>" + mailBody + "</span>";

            Attachment attachObj = new Attachment(attachmentFullFilename);
            message.Attachments.Add(attachObj);

            // A fixed name in the attachment's folder, so each call replaces the previous .eml.
            string destinationFileName = Path.Combine(Path.GetDirectoryName(attachmentFullFilename), "mymessage.eml");
            
            message.Save(destinationFileName);
            // The attachment is closed before the launch, which may throw, so the CSV can be
            // written again.
            message.Attachments.Dispose();
            message.Dispose();

            // Starting a file path hands it to the operating system's handler for .eml files.
            Process.Start(destinationFileName);
            return true;
        }
    }


   
    // conversion between XElement and XmlNode
    public static class XmlConversionExtensions
    {
        /// <summary>
        /// Writes the node through an XDocument writer and returns the root. Called on
        /// DocumentElement, this yields a standalone copy of the element tree.
        /// </summary>
        public static XElement GetXElement(this XmlNode node)
        {
            XDocument xDoc = new XDocument();
            using (XmlWriter xmlWriter = xDoc.CreateWriter())
                node.WriteTo(xmlWriter);
            return xDoc.Root;
        }
        /// <summary>
        /// Loads the element into a new XmlDocument and returns the document itself, not its root
        /// element. OuterXml of that document is therefore the element's full XML text, which is
        /// what the fetch methods write to disk.
        /// </summary>
        public static XmlNode GetXmlNode(this XElement element)
        {
            using (XmlReader xmlReader = element.CreateReader())
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(xmlReader);
                return xdoc;
            }
        }
    }

// saves an outbound email to an .eml file for offline storage.
    public static class MailUtility
    {
        /// <summary>
        /// Extension used as message.Save(path). It delivers the message to a new temporary pickup
        /// folder, then moves the single file produced there to FileName.
        /// </summary>
        public static void Save( this MailMessage Message, string FileName)
        {
            // SmtpClient writes the message as an .eml file of its own naming into a pickup
            // folder; that file is then moved to FileName, replacing any earlier one.
            string pickupFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(pickupFolder);
            SmtpClient client = new SmtpClient();
            client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
            client.PickupDirectoryLocation = pickupFolder;
            client.Send(Message);
            // Clears any earlier file first because File.Move will not overwrite. File.Delete does
            // not throw when the file is absent.
            File.Delete(FileName);
            File.Move(Directory.GetFiles(pickupFolder)[0], FileName);
            // The folder is empty after the move, so the non-recursive Delete succeeds.
            Directory.Delete(pickupFolder);
        }
   }
}
