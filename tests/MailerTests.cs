/*
 * Sends one mail through Mailer.sendMail to an in-process SMTP peer on loopback and checks what
 * reached it: the AUTH LOGIN user, MAIL FROM, three RCPT TO lines, the subject and the Base64
 * attachment. The third recipient must stay out of the message text. The peer runs on a background
 * thread, records each stage in public fields, and sets Done once the DATA block ends. The test
 * waits on Done, then stops the listener and joins the thread in finally. A second test checks
 * that sendMail throws when every recipient is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class MailerTests
    {
        [Fact]
        public void SendMailDeliversTheMessageWithItsAttachmentToTheSmtpServer()
        {
            string folder = Path.Combine(Path.GetTempPath(), "arc-mail-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string report = Path.Combine(folder, "report.txt");
            File.WriteAllText(report, "lot 42 released");
            // sendMail takes the port as a short, so the server needs a free port below 32768.
            TcpListener listener = ListenBelow32768();
            SmtpPeer peer = new SmtpPeer(listener);
            try
            {
                using (Mailer mailer = new Mailer())
                {
                    // All three addresses after the port become RCPT TO lines, but only the first
                    // two may show up in the DATA text.
                    mailer.sendMail("station@example.com", "ARC Station", "127.0.0.1", "arcuser", "secret", "", (short)((IPEndPoint)listener.LocalEndpoint).Port,
                        "qa@example.com", "boss@example.com", "audit@example.com", "Batch report", new ArrayList { report }, "See the attached report.");
                }
                // Done is set only after DATA has been read, so the fields checked below are
                // already written.
                Assert.True(peer.Done.Wait(5000));
                Assert.Equal("arcuser", peer.User);
                Assert.Contains("<station@example.com>", peer.MailFrom);
                Assert.Equal(3, peer.RcptTo.Count);
                Assert.Contains("Subject: Batch report", peer.Data);
                Assert.Contains("report.txt", peer.Data);
                // The attachment body is expected as Base64 of its ASCII text.
                Assert.Contains(Convert.ToBase64String(Encoding.ASCII.GetBytes("lot 42 released")), peer.Data);
                Assert.DoesNotContain("audit@example.com", peer.Data);
            }
            finally
            {
                listener.Stop();
                peer.Join();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SendMailWithoutRecipientThrowsBeforeContactingTheServer()
        {
            using (Mailer mailer = new Mailer())
            {
                Exception ex = Assert.Throws<Exception>(() => mailer.sendMail("station@example.com", "ARC Station", "127.0.0.1", "u", "p", "", 25,
                    "", "", "", "Subject", new ArrayList(), "Body"));
                // The exception is recognised by the word destinataires in its message.
                Assert.Contains("destinataires", ex.Message);
            }
        }

        /// <summary>
        /// Tries random ports from 20000 to 32767 until Start succeeds; after more than fifty
        /// failed tries the SocketException is rethrown.
        /// </summary>
        private static TcpListener ListenBelow32768()
        {
            Random random = new Random();
            for (int attempt = 0; ; attempt++)
            {
                TcpListener listener = new TcpListener(IPAddress.Loopback, random.Next(20000, 32768));
                try
                {
                    listener.Start();
                    return listener;
                }
                catch (SocketException)
                {
                    if (attempt > 50)
                        throw;
                }
            }
        }

        /// <summary>A few lines of SMTP dialogue with AUTH LOGIN, for one message.</summary>
        private class SmtpPeer
        {
            /// <summary>
            /// Set once the DATA block has been read; the test waits on it before reading User,
            /// MailFrom, RcptTo and Data.
            /// </summary>
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
            public string User, MailFrom, Data;
            public readonly List<string> RcptTo = new List<string>();
            private readonly Thread _thread;

            public SmtpPeer(TcpListener listener)
            {
                // A background thread, so a peer still blocked in AcceptTcpClient cannot keep the
                // test process alive.
                _thread = new Thread(() => Serve(listener)) { IsBackground = true };
                _thread.Start();
            }

            public void Join()
            {
                // Waits at most five seconds; the test stops the listener first, which ends a
                // blocked accept with an exception.
                _thread.Join(5000);
            }

            private void Serve(TcpListener listener)
            {
                try
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        // Reads time out after five seconds, so a client that stops talking ends
                        // the loop through the catch.
                        client.ReceiveTimeout = 5000;
                        StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                        // CRLF line ends and AutoFlush, so each reply reaches the client at once.
                        StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                        writer.WriteLine("220 localhost ESMTP");
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            string verb = line.ToUpperInvariant();
                            // The multi-line EHLO reply advertises AUTH LOGIN, so the client
                            // authenticates that way.
                            if (verb.StartsWith("EHLO"))
                                writer.Write("250-localhost\r\n250 AUTH LOGIN\r\n");
                            else if (verb.StartsWith("AUTH LOGIN"))
                            {
                                // After each prompt comes one Base64 line: the user name is
                                // decoded and kept, the password line is read and ignored.
                                writer.WriteLine("334 VXNlcm5hbWU6");
                                User = Encoding.ASCII.GetString(Convert.FromBase64String(reader.ReadLine()));
                                writer.WriteLine("334 UGFzc3dvcmQ6");
                                reader.ReadLine();
                                writer.WriteLine("235 2.7.0 Authentication successful");
                            }
                            else if (verb.StartsWith("MAIL FROM"))
                            {
                                MailFrom = line;
                                writer.WriteLine("250 OK");
                            }
                            else if (verb.StartsWith("RCPT TO"))
                            {
                                RcptTo.Add(line);
                                writer.WriteLine("250 OK");
                            }
                            else if (verb == "DATA")
                            {
                                writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                                StringBuilder data = new StringBuilder();
                                // Collects lines up to the lone dot that ends DATA, adding CRLF
                                // back to each.
                                while ((line = reader.ReadLine()) != null && line != ".")
                                    data.Append(line).Append("\r\n");
                                Data = data.ToString();
                                writer.WriteLine("250 OK queued");
                                Done.Set();
                            }
                            else if (verb == "QUIT")
                            {
                                writer.WriteLine("221 Bye");
                                break;
                            }
                            else
                                writer.WriteLine("250 OK");
                        }
                    }
                }
                catch (Exception)
                {
                    // The listener was stopped, or the client went away: the asserts tell.
                }
            }
        }
    }
}
