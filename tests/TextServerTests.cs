using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class TextServerTests
    {
        // The frame end of the char server: the two characters '\' and 't'.
        const string End = "</msg>\\t";

        [Fact]
        public void TerminalGetsGreetedStartsAReadAndReceivesTheTagsAsText()
        {
            int port = Loopback.FreePort();
            var server = new NetworkCharServer(port, false, null, false);
            var commands = new List<object>();
            // The handler runs on a server thread; it takes the same lock as Snapshot so the test
            // never reads the list while it grows.
            server.OnNetworkObjectReceived += (s, e) => { lock (commands) commands.Add(e.Obj); };
            server.Start();
            try
            {
                using (var terminal = new Terminal(port))
                {
                    // Each new connection is greeted with a CONNECTED notification frame (type n)
                    // before the terminal sends anything.
                    Assert.Equal("<msg><name type=\"n\">CONNECTED" + "</name>" + End, terminal.ReadUntil("CONNECTED</name>" + End));

                    // A type c frame naming reader rN and unit rU with body TR must arrive wrapped
                    // in a ClientCmdReader as a ReaderUnitCmdStartRead with StartType Start.
                    terminal.Write("<msg><name type=\"c\" rN=\"R1\" rU=\"U1\">TR</name>" + End);
                    var start = (ReaderUnitCmdStartRead)WaitFor<ClientCmdReader>(commands).Cmd;
                    Assert.Equal(new[] { "Start", "R1", "U1" }, new[] { start.StartType.ToString(), start.ReaderName, start.UnitName });

                    // The reads "E200|E201:ABC|" go out as one frame per tag. The text is split on
                    // '|', and text after ':' becomes a Data element, so E200 gets only an id and
                    // E201 gets id E201 with Data ABC.
                    server.BroadcastObject(new ClientMsgDeviceMsg(new ReaderUnitMsgTagRead("E200|E201:ABC|", "R1", "U1", "", "")));
                    Assert.Equal("<msg><name type=\"n\" rN=\"R1\" rU=\"U1\" >RD</name><id>E200</id>" + End
                               + "<msg><name type=\"n\" rN=\"R1\" rU=\"U1\" >RD</name><id>E201</id><Data>ABC</Data>" + End,
                                 terminal.ReadUntil("<Data>ABC</Data>" + End));
                }
                // A terminal that closes its link is dropped, and the server then stops cleanly.
                WaitFor<NetworkCmdClientDisconnect>(commands);
                // After the disconnect command the server has no connected terminal left in either
                // Connected or Clients.
                Assert.False(server.Connected);
                Assert.Empty(server.Clients);
            }
            finally { server.Stop(); server.Dispose(); }
        }

        [Theory]
        [InlineData("<name type=\"c\" rN=\"R1\">SR</name>", "ReaderUnitCmdStopRead R1/10")]
        [InlineData("<name type=\"c\" rN=\"R1\" rU=\"U2\">TDR</name>", "ReaderUnitCmdStartRead R1/U2 StartReadData")]
        [InlineData("<name type=\"c\" rN=\"R1\" rU=\"U2\">TDW</name><Data>ABCD</Data>", "ReaderUnitCmdStartWrite R1/U2 ABCD 4")]
        public void TerminalFramesSplitOverTwoPacketsBecomeReaderCommands(string body, string expected)
        {
            int port = Loopback.FreePort();
            var server = new NetworkCharServer(port, false, null, false);
            var commands = new List<object>();
            server.OnNetworkObjectReceived += (s, e) => { lock (commands) commands.Add(e.Obj); };
            server.Start();
            try
            {
                using (var terminal = new Terminal(port))
                {
                    terminal.ReadUntil("CONNECTED</name>" + End);
                    string frame = "<msg>" + body + End;
                    // Cutting the frame after 20 characters and pausing 300 ms makes the server
                    // get it in two reads and join them before parsing.
                    terminal.Write(frame.Substring(0, 20));
                    Thread.Sleep(300);
                    terminal.Write(frame.Substring(20));

                    var cmd = (ReaderUnitCmdBase)WaitFor<ClientCmdReader>(commands).Cmd;
                    // The text compared is the command's class name, then reader/unit, then
                    // StartType for a read or data and its length for a write, e.g.
                    // "ReaderUnitCmdStartWrite R1/U2 ABCD 4".
                    string detail = cmd is ReaderUnitCmdStartRead ? " " + ((ReaderUnitCmdStartRead)cmd).StartType
                                  : cmd is ReaderUnitCmdStartWrite ? " " + ((ReaderUnitCmdStartWrite)cmd).Data + " " + ((ReaderUnitCmdStartWrite)cmd).DataLength
                                  : "";
                    Assert.Equal(expected, cmd.GetType().Name + " " + cmd.ReaderName + "/" + cmd.UnitName + detail);
                }
            }
            finally { server.Stop(); server.Dispose(); }
        }

        [Fact]
        public void LineServerHandsOnTheLineWithoutItsTagsAndSendsTextBack()
        {
            int port = Loopback.FreePort();
            var server = new NetworkTCPServer(port, false, null, false, false, "\u0002", "\u0003");
            var lines = new List<string>();
            server.OnNetworkMsgReceived += (s, line) => { lock (lines) lines.Add(line); };
            server.Start();
            try
            {
                using (var terminal = new Terminal(port))
                {
                    // The event gets the text between the start and end characters, without them.
                    terminal.Write("\u0002LOT 42;OK\u0003");
                    Assert.Equal("LOT 42;OK", WaitFor<string>(lines));

                    // sendTcpmsg sends the text as given, so the caller includes the framing
                    // characters.
                    server.sendTcpmsg("\u0002ACK\u0003");
                    Assert.Equal("\u0002ACK\u0003", terminal.ReadUntil("\u0003"));
                }
                // A terminal that left is counted once, so after a restart the next one counts.
                WaitUntil(() => !server.Connected);
                // Stop and Start on the same port; the next terminal must be accepted and its line
                // delivered after the restart.
                server.Stop();
                server.Start();
                using (var terminal = new Terminal(port))
                {
                    terminal.Write("\u0002AGAIN\u0003");
                    WaitUntil(() => { lock (lines) return lines.Contains("AGAIN"); });
                    Assert.True(server.Connected);
                }
            }
            finally { server.Stop(); server.Dispose(); }
        }


        [Fact]
        public void ServersOnATakenPortEndOnStopBindOnceItIsFreeAndEndWhenDisposed()
        {
            int port = Loopback.FreePort();
            // Each server type gets its own free port, since the helper leaves the server bound
            // until it is disposed.
            EndsOnStopWhileItsPortIsTakenAndWhenDisposed(new CharServer(port), port);
            port = Loopback.FreePort();
            EndsOnStopWhileItsPortIsTakenAndWhenDisposed(new LineServer(port), port);
        }

        static void EndsOnStopWhileItsPortIsTakenAndWhenDisposed(IServerUnderTest server, int port)
        {
            // Another listener holds the port first, so the server cannot bind, and Stop must
            // still end its thread within 5 seconds.
            var taken = new TcpListener(IPAddress.Loopback, port);
            taken.Start();
            server.Start();
            Thread.Sleep(300);
            server.Stop();
            Assert.True(server.Main.Join(5000), server.GetType().Name + " still runs after Stop");

            server.Start();
            Thread.Sleep(300);
            // Freeing the port while the restarted server is running lets it bind; the Terminal's
            // connect retries prove it listens before Dispose is checked.
            taken.Stop();
            using (new Terminal(port)) { }
            server.Dispose();
            Assert.True(server.Main.Join(5000), server.GetType().Name + " still runs after Dispose");
        }

        /// <summary>
        /// Lets the helper start, stop and dispose either server and reach its server thread
        /// through Main.
        /// </summary>
        interface IServerUnderTest { void Start(); void Stop(); void Dispose(); Thread Main { get; } }

        sealed class CharServer : NetworkCharServer, IServerUnderTest
        {
            public CharServer(int port) : base(port, false, null, false) { }
            /// <summary>
            /// Exposes the inherited _ServerThread so the test can Join it.
            /// </summary>
            public Thread Main { get { return _ServerThread; } }
        }

        sealed class LineServer : NetworkTCPServer, IServerUnderTest
        {
            public LineServer(int port) : base(port, false, null, false, false, "\u0002", "\u0003") { }
            public Thread Main { get { return _ServerThread; } }
        }


        /// <summary>
        /// Returns the first received item of type T, polling until one appears or WaitUntil fails
        /// the test.
        /// </summary>
        static T WaitFor<T>(System.Collections.IList received) where T : class
        {
            T found = null;
            WaitUntil(() => (found = Snapshot<T>(received)) != null);
            return found;
        }

        /// <summary>
        /// Checks every 50 ms and fails the test with "condition not met" once 10 seconds have
        /// passed.
        /// </summary>
        static void WaitUntil(Func<bool> condition)
        {
            DateTime deadline = DateTime.Now.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.Now < deadline, "condition not met");
                Thread.Sleep(50);
            }
        }

        static T Snapshot<T>(System.Collections.IList received) where T : class
        {
            // Takes the same lock as the event handlers while filtering.
            lock (received) return received.OfType<T>().FirstOrDefault();
        }

        /// <summary>A raw text terminal on 127.0.0.1, played by the test.</summary>
        sealed class Terminal : IDisposable
        {
            readonly TcpClient _client = new TcpClient();
            readonly StringBuilder _text = new StringBuilder();

            public Terminal(int port)
            {
                // The server thread may not be listening yet, so connecting is retried every 100
                // ms for up to 10 seconds.
                DateTime deadline = DateTime.Now.AddSeconds(10);
                while (true)
                {
                    try { _client.Connect(IPAddress.Loopback, port); break; }
                    catch (SocketException) { Assert.True(DateTime.Now < deadline, "server not listening"); Thread.Sleep(100); }
                }
                // Reads give up after 500 ms, so ReadUntil can check its deadline even when
                // nothing arrives.
                _client.ReceiveTimeout = 500;
            }

            public void Write(string text)
            {
                // Encoding.ASCII turns any non-ASCII character into '?', so the tests send ASCII
                // only.
                byte[] bytes = Encoding.ASCII.GetBytes(text);
                _client.GetStream().Write(bytes, 0, bytes.Length);
            }

            /// <summary>Reads until the text received so far ends with marker, and returns it all.</summary>
            public string ReadUntil(string marker)
            {
                // A read timeout surfaces as an IOException and is ignored, so the loop runs on
                // until the marker ends the text or 10 seconds pass. Everything gathered is
                // returned and the buffer is cleared, so the next call starts after this marker.
                DateTime deadline = DateTime.Now.AddSeconds(10);
                var buffer = new byte[4096];
                while (!_text.ToString().EndsWith(marker, StringComparison.Ordinal))
                {
                    Assert.True(DateTime.Now < deadline, "timed out; got: " + _text);
                    try
                    {
                        int n = _client.GetStream().Read(buffer, 0, buffer.Length);
                        _text.Append(Encoding.ASCII.GetString(buffer, 0, n));
                    }
                    catch (System.IO.IOException) { }
                }
                string all = _text.ToString();
                _text.Clear();
                return all;
            }

            public void Dispose()
            {
                _client.Close();
            }
        }
    }
}
