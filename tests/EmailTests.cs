/*
 * Tests sending orders by mail. An SmtpSink on a free local port receives each message, and
 * MimeKit parses what it captured. CreateAndEmailOrder writes the order CSV and mails it, and then
 * reports through its returned text and the EmailResult and IsOkToStore flags. SendEmail saves the
 * message as an .eml file instead of sending it. EmailBodyText is a stored setting read back by a
 * fresh instance.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using InterfaceLogic;
using MimeKit;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The mail host postbox.company.example is this machine (the hosts line); the SMTP server runs
    /// in the test on a free port. The order CSV is written to its fixed path, here a file of that
    /// name in the working directory.
    /// </summary>
    public class EmailTests
    {
        /// <summary>
        /// EmailOrder attaches whatever file is at this path, so the test writes it first.
        /// </summary>
        private const string OrderCsv = @"C:\Users\Public\Documents\Rallerel\Data\PurchaseOrder.csv";

        private static string Text(MimePart part)
        {
            // MimeKit's Content.Open gives the decoded content, so the text is compared as it was
            // written, not in its transfer encoding.
            using (StreamReader reader = new StreamReader(part.Content.Open()))
                return reader.ReadToEnd();
        }

        [Fact]
        public void CreateAndEmailOrder_MailsTheOrderCsv()
        {
            RallerelInterface rallerel = new RallerelInterface();
            using (SmtpSink server = new SmtpSink())
            {
                // The invoice and delivery arguments are already CSV lines, and they must appear
                // in the file unchanged.
                string outcome = rallerel.CreateAndEmailOrder(TestSystem.Order(), "10001", "PO-90", "\"Harbour\",\"12 Harbour Road\"", "\"Harbour\",\"Dock Lane\"",
                    "orders@supplier.example", "lab@harbour.example", "Order PO-90", "Please supply", false, server.Port);

                Assert.Equal("Order Placed - ", outcome);
                Assert.True(rallerel.EmailResult);
                // A successful send sets both flags.
                Assert.True(rallerel.IsOkToStore);
                MimeMessage mail = server.Received.Single();
                Assert.Equal("orders@supplier.example", mail.To.Mailboxes.Single().Address);
                Assert.Equal("lab@harbour.example", mail.Cc.Mailboxes.Single().Address);
                Assert.Equal("Order PO-90", mail.Subject);
                Assert.Equal("Please supply", mail.HtmlBody.TrimEnd());
                MimePart csv = mail.Attachments.OfType<MimePart>().Single();
                Assert.EndsWith("PurchaseOrder.csv", csv.FileName);
                // The CSV is split on Environment.NewLine, so its lines must end with the
                // platform's line break.
                string[] lines = Text(csv).Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                Assert.Contains("\"Order Reference: \",\"PO-90\"", lines);
                Assert.Contains("\"Harbour\",\"12 Harbour Road\"", lines);
                Assert.Contains("\"Harbour\",\"Dock Lane\"", lines);
                // Item lines are quoted as code, description and quantity, taken from
                // TestSystem.Order.
                Assert.Contains("\"T-1001\",\"Acrylic tooth\",\"4\"", lines);
                Assert.Contains("\"N-5001\",\"Resin\",\"1\"", lines);
            }
        }

        /// <summary>
        /// "Enter c.c. Email" is the default prompt text for the cc setting, so it must be treated
        /// like an empty address.
        /// </summary>
        [Theory]
        [InlineData("Enter c.c. Email")]
        [InlineData("")]
        public void CreateAndEmailOrder_LeavesOutThePromptOrEmptyCc(string cc)
        {
            using (SmtpSink server = new SmtpSink())
            {
                new RallerelInterface().CreateAndEmailOrder(TestSystem.Order(), "10001", "PO-91", "", "", "orders@supplier.example", cc, "Order", "Body", false, server.Port);

                Assert.Empty(server.Received.Single().Cc);
            }
        }

        [Fact]
        public void CreateAndEmailOrder_WithNoServerIsPlacedButNotMailed()
        {
            // A listener on port 0 is given a free port and then closed, so connecting to that
            // port is refused.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int closedPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            RallerelInterface rallerel = new RallerelInterface();
            // Both flags start true, so the test sees the failed send clear them.
            rallerel.IsOkToStore = true;

            string outcome = rallerel.CreateAndEmailOrder(TestSystem.Order(), "10001", "PO-92", "", "", "orders@supplier.example", "", "Order", "Body", false, closedPort);

            // The order is still reported as placed when the mail cannot be sent. Only EmailResult
            // and IsOkToStore show the failure.
            Assert.Equal("Order Placed - ", outcome);
            Assert.False(rallerel.EmailResult);
            Assert.False(rallerel.IsOkToStore);
        }

        [Fact]
        public void EmailOrder_MailsTheCsvAlreadyWritten()
        {
            // The attachment must keep exactly this content, which shows EmailOrder mails the
            // existing file without rewriting it.
            File.WriteAllText(OrderCsv, "\"Order Reference: \",\"PO-93\"");
            RallerelInterface rallerel = new RallerelInterface();
            using (SmtpSink server = new SmtpSink())
            {
                rallerel.EmailOrder("orders@supplier.example", "", "Order PO-93", "Body", false, server.Port);

                Assert.True(rallerel.EmailResult);
                Assert.Equal("\"Order Reference: \",\"PO-93\"", Text(server.Received.Single().Attachments.OfType<MimePart>().Single()));
            }
        }

        [Fact]
        public void SendEmail_SavesTheMessageBesideTheAttachment()
        {
            string folder = TestSystem.NewFolder();
            string attachment = Path.Combine(folder, "order.csv");
            File.WriteAllText(attachment, "\"T-1001\",\"4\"");
            try
            {
                new RallerelInterface().SendEmail("lab@harbour.example", "Saved order", "Keep this", attachment);
            }
            catch (Win32Exception)
            {
                // Opening the saved message with the program registered for .eml files is the host's part.
            }

            // mymessage.eml is saved in the attachment's folder.
            MimeMessage saved = MimeMessage.Load(Path.Combine(folder, "mymessage.eml"));
            Assert.Equal("lab@harbour.example", saved.From.Mailboxes.Single().Address);
            Assert.Equal("Saved order", saved.Subject);
            // The body text is wrapped in a red 12pt span.
            Assert.Equal("<span style='font-size: 12pt; color: red;'>Keep this</span>", saved.HtmlBody.TrimEnd());
            MimePart part = saved.Attachments.OfType<MimePart>().Single();
            Assert.Equal("order.csv", part.FileName);
            Assert.Equal("\"T-1001\",\"4\"", Text(part));
            // The attachment has been closed, so the order file can be written again.
            File.WriteAllText(attachment, "\"N-5001\",\"1\"");
        }

        [Fact]
        public void EmailBodyText_IsStoredAndReadBack()
        {
            RallerelInterface rallerel = TestSystem.Fresh();
            // Without emailbodytext.txt, the property gives the setup prompt text.
            File.Delete(Path.Combine(TestSystem.AppFolder, "emailbodytext.txt"));
            Assert.Equal("Please set up the body text for outgoing emails", rallerel.EmailBodyText);

            rallerel.EmailBodyText = "Dear supplier, please find our order attached.";

            // A new instance reads the stored text, which shows the setter saves it to the file.
            Assert.Equal("Dear supplier, please find our order attached.", new RallerelInterface().EmailBodyText);
        }
    }
}
