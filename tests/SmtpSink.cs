/*
 * Runs an SMTP server on a background thread that serves one client at a time and parses each
 * message body with MimeKit into Received, which the tests read after sending. Dispose stops the
 * listener, which makes the blocked accept throw and ends the thread through the catch clauses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MimeKit;

namespace Tests
{
    /// <summary>
    /// A small SMTP server for the tests on a free port of this machine: it accepts each command
    /// and keeps every message it is sent. netDumbster 3.1.1 can't serve here: under Mono it drops
    /// the connection on any message with an attachment, as Mono's Attachment.ContentId is null.
    /// </summary>
    internal sealed class SmtpSink : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose a free loopback port; Port reads it back once Start has
        /// run.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// The server thread adds to this under a lock on the list itself.
        /// </summary>
        public readonly List<MimeMessage> Received = new List<MimeMessage>();

        public SmtpSink()
        {
            listener.Start();
            Thread server = new Thread(Serve);
            // A background thread doesn't keep the test process alive if Dispose is never called.
            server.IsBackground = true;
            server.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                        StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                        writer.WriteLine("220 postbox ready");
                        for (string line = reader.ReadLine(); line != null && !line.StartsWith("QUIT"); line = reader.ReadLine())
                        {
                            // The "250-" line continues the reply and the last line offers AUTH
                            // PLAIN; any AUTH command is then accepted without a check.
                            if (line.StartsWith("EHLO")) writer.WriteLine("250-postbox\r\n250 AUTH PLAIN");
                            else if (line.StartsWith("AUTH")) writer.WriteLine("235 Authenticated");
                            else if (line == "DATA")
                            {
                                writer.WriteLine("354 End with a line holding a dot");
                                StringBuilder data = new StringBuilder();
                                for (line = reader.ReadLine(); line != null && line != "."; line = reader.ReadLine())
                                    data.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
                                lock (Received) Received.Add(MimeMessage.Load(new MemoryStream(Encoding.ASCII.GetBytes(data.ToString()))));
                                writer.WriteLine("250 Queued");
                            }
                            else writer.WriteLine("250 OK");
                        }
                        writer.WriteLine("221 Bye");
                    }
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            catch (IOException) { }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
