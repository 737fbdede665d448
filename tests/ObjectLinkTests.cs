/*
 * Exercises the CompactFormatter object link three ways: a deep copy through ObjectCloner, a real
 * NetworkClient to NetworkServer exchange over loopback TCP, and a raw TcpClient that writes its
 * own frames to see how the server answers. Each network test takes a free loopback port and
 * starts the server before any client connects. Every endpoint is stopped and disposed in a
 * finally block, so a failed assertion still frees the port. The private helpers poll a condition
 * against the shared Wait budget, and they read or write frames as a NetworkObjectHeader buffer
 * followed by its payload.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EVTAVAN.ARC.Engine.Admin;
using EVTAVAN.ARC.Engine.Configuration;
using EVTAVAN.ARC.Engine.Utilities;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    /// <summary>
    /// The object link and the clones that rest on the CompactFormatter format: ObjectCloner,
    /// NetworkClient to NetworkServer, and the NAK that NetworkSocketIOHelper answers to a frame
    /// it cannot read.
    /// </summary>
    public class ObjectLinkTests
    {
        /// <summary>
        /// One time budget is shared by every wait in this class: WaitFor's deadline, the
        /// ManualResetEvent waits, the task wait and the raw socket's read timeout.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

        /// <summary>
        /// Builds a message holding one reader unit with a counter, one warning and a dated
        /// version, then clones it and checks each value came across. It then changes the copy to
        /// show the copy is a separate graph whose setters still work.
        /// </summary>
        [Fact]
        public void CloneOfADevicesStateMsgIsEqualAndIndependentAndItsValuesCanBeSetAgain()
        {
            // A fixed date lets the cloned TimeStamp be compared with an exact value instead of a
            // clock reading.
            DateTime versionDate = new DateTime(2020, 5, 6, 7, 8, 9);
            ARCDeviceStateReaderUnit unit = new ARCDeviceStateReaderUnit();
            unit.DeviceType = PluginTypeEnum.ReaderUnit;
            unit.Connected = true;
            unit.EventQuantityData.Value = 5;
            unit.DeviceWarnings.Add("antenna 2 down");
            unit.DeviceVersion.Set(new Version(1, 2, 3), versionDate);
            ARCDevicesStateMsg msg = new ARCDevicesStateMsg();
            msg.ConfigurationID = "CFG-7";
            msg.DeviceStateList = new ARCDeviceStateCollection();
            msg.DeviceStateList.Add("RU1", unit);

            ARCDevicesStateMsg clone = (ARCDevicesStateMsg)ObjectCloner.Clone(msg);

            Assert.NotNull(clone);
            Assert.NotSame(msg, clone);
            Assert.Equal(AdminMsgEnum.ARCDevicesState, clone.AdminMsgType);
            Assert.Equal("CFG-7", clone.ConfigurationID);
            // Assert.IsType checks the exact runtime type, so a copy that came back as some other
            // ARCDeviceState type fails here, before any member is read.
            ARCDeviceStateReaderUnit copy = Assert.IsType<ARCDeviceStateReaderUnit>(clone.DeviceStateList["RU1"]);
            Assert.NotSame(unit, copy);
            Assert.Equal(PluginTypeEnum.ReaderUnit, copy.DeviceType);
            Assert.True(copy.Connected);
            Assert.Equal(5, copy.EventQuantityData.Value);
            // The clone's stamp is compared with the original's rather than with a constant, so
            // the check holds whatever time the Value assignment gave it.
            Assert.Equal(unit.EventQuantityData.TimeStamp, copy.EventQuantityData.TimeStamp);
            // DeviceWarnings.Value counts the messages: one Add gives 1 here, and the second Add
            // on the copy below gives 2.
            Assert.Equal(1, copy.DeviceWarnings.Value);
            Assert.Equal("antenna 2 down", copy.DeviceWarnings.MessageList[0].Value);
            Assert.Equal(new Version(1, 2, 3), copy.DeviceVersion.Value);
            Assert.Equal(versionDate, copy.DeviceVersion.TimeStamp);

            // The copy's values take new values (their [NonSerialized] lock objects and property
            // store are rebuilt), and the original does not move with them.
            copy.EventQuantityData.Value = 6;
            copy.DeviceWarnings.Add("antenna 3 down");
            // The property store is written only on the copy; the original must still answer null
            // for the same name below.
            copy.SetProperty(ARCDeviceState.PropChildCriticalName, 1);

            Assert.Equal(6, copy.EventQuantityData.Value);
            Assert.Equal(2, copy.DeviceWarnings.Value);
            Assert.Equal(1, copy.GetProperty(ARCDeviceState.PropChildCriticalName));
            // These checks on the original show it kept its own values: 5, one warning message,
            // and no child-critical property.
            Assert.Equal(5, unit.EventQuantityData.Value);
            Assert.Equal(1, unit.DeviceWarnings.Value);
            Assert.Single(unit.DeviceWarnings.MessageList);
            Assert.Null(unit.GetProperty(ARCDeviceState.PropChildCriticalName));
        }

        /// <summary>
        /// Sends a filled ARCStationStateMsg from a client to a server over loopback and checks,
        /// field by field and timestamps included, the object the server raises through
        /// OnNetworkObjectReceived.
        /// </summary>
        [Fact]
        public void AStationStateSentByANetworkClientArrivesWholeAtTheNetworkServer()
        {
            ARCStationStateMsg sent = new ARCStationStateMsg();
            sent.Watchdog.EnginePort = 4321;
            sent.Watchdog.EngineProcessStatus.Value = Status.RepliedOK;
            sent.Watchdog.EngineVersion.Set(new Version(3, 1, 0, 7), new DateTime(2021, 1, 2));
            sent.Engine.ReadersQuantityDeclared = 4;
            sent.Engine.ReadersQuantityConnected.Value = 3;
            sent.Engine.ReadersQuantityErrorsCritical.Add("reader R2 lost");

            // received is written on the server's event thread. The event is set only after that
            // write, so reading received once WaitOne returns sees the object.
            object received = null;
            ManualResetEvent arrived = new ManualResetEvent(false);
            int port = Loopback.FreePort();
            NetworkServer server = new NetworkServer(port, false);
            NetworkClient client = new NetworkClient();
            // The handler is attached before Start, so no object can arrive unobserved.
            server.OnNetworkObjectReceived += (s, e) => { received = e.Obj; arrived.Set(); };
            try
            {
                server.Start();
                client.Start(new IPEndPoint(IPAddress.Loopback, port), true);
                // Connected is polled until the Hello handshake completes or Wait runs out, so
                // SendObject is not called on a link that is not yet open.
                Assert.True(WaitFor(() => client.Connected), "the client did not finish the Hello handshake");

                // SendObject reports success as a bool, so a refused send fails here rather than
                // as a timeout below.
                Assert.True(client.SendObject(sent));

                Assert.True(arrived.WaitOne(Wait), "the server did not receive the object");
                ARCStationStateMsg got = Assert.IsType<ARCStationStateMsg>(received);
                Assert.Equal(AdminMsgEnum.ARCStationState, got.AdminMsgType);
                Assert.Equal(4321, got.Watchdog.EnginePort);
                Assert.Equal(Status.RepliedOK, got.Watchdog.EngineProcessStatus.Value);
                Assert.Equal(sent.Watchdog.EngineProcessStatus.TimeStamp, got.Watchdog.EngineProcessStatus.TimeStamp);
                Assert.Equal(new Version(3, 1, 0, 7), got.Watchdog.EngineVersion.Value);
                Assert.Equal(4, got.Engine.ReadersQuantityDeclared);
                Assert.Equal(3, got.Engine.ReadersQuantityConnected.Value);
                Assert.Equal("reader R2 lost", got.Engine.ReadersQuantityErrorsCritical.MessageList[0].Value);
                Assert.Equal(sent.GetLastEventTime(), got.GetLastEventTime());
            }
            finally
            {
                // Stop comes before Dispose on both ends, and all four calls sit in finally so the
                // listener never outlives the test.
                client.Stop();
                server.Stop();
                client.Dispose();
                server.Dispose();
            }
        }

        /// <summary>
        /// Plays a client by hand. It reads the server's Hello to learn its client id, then sends
        /// one frame whose payload is plain ASCII text and one that holds a serialized station
        /// state. It expects a Nack and then an Ack, each matched to its frame's PacketID in send
        /// order.
        /// </summary>
        [Fact]
        public void AFrameNotInTheFormatIsAnsweredWithANakAndTheNextGoodFrameWithAnAck()
        {
            int port = Loopback.FreePort();
            NetworkServer server = new NetworkServer(port, false);
            TcpClient peer = new TcpClient();
            try
            {
                server.Start();
                // The connect is retried through WaitFor, and TryConnect turns each refusal into
                // false, so a listener that is not yet accepting does not fail the test.
                Assert.True(WaitFor(() => TryConnect(peer, port)), "the server did not accept the connection");
                NetworkStream stream = peer.GetStream();
                // Without a read timeout, a server that never answers would block ReadExactly for
                // good instead of failing the test.
                stream.ReadTimeout = (int)Wait.TotalMilliseconds;
                // The server opens with a Hello; its header carries the id it gave this client.
                NetworkObjectHeader hello = ReadFrame(stream);
                // Both frames below carry this id in their headers.
                uint clientId = hello.ClientID;

                byte[] notTheFormat = System.Text.Encoding.ASCII.GetBytes("<msg>not an object</msg>");
                // Both frames are written before any answer is read, so the Ack for the second
                // frame also shows the server keeps reading the stream after rejecting the first.
                uint badPacket = SendFrame(stream, clientId, notTheFormat);
                uint goodPacket = SendFrame(stream, clientId, NetworkSocketIOHelper.SerializeObject(new ARCStationStateMsg()));

                // ReadAnswer skips the server's own frames, so a keep-alive arriving between the
                // two answers does not break the order check.
                NetworkObjectHeader answer = ReadAnswer(stream);
                Assert.True(answer.IsNack);
                Assert.Equal(badPacket, answer.PacketID);
                answer = ReadAnswer(stream);
                Assert.True(answer.IsAck);
                Assert.False(answer.IsNack);
                Assert.Equal(goodPacket, answer.PacketID);
            }
            finally
            {
                peer.Close();
                server.Stop();
                server.Dispose();
            }
        }

        /// <summary>Takes the request and answers nothing, as a server that goes down would.</summary>
        private sealed class SilentRPCServer : IRPCServer
        {
            /// <summary>
            /// Set once the request reaches the handler; it tells the test it may stop the server
            /// while SendRPC is still waiting.
            /// </summary>
            public readonly ManualResetEvent RequestArrived = new ManualResetEvent(false);

            /// <summary>
            /// The method only signals and never replies, so the caller's wait can end only through
            /// the link closing.
            /// </summary>
            public void ProcessRPCRequest(uint clientID, int requestID, RPCMsgBase requestMsg)
            {
                RequestArrived.Set();
            }
        }

        /// <summary>
        /// Sends an RPC with no timeout to a handler that never replies, then stops the server. The
        /// call must return SendFailed with a null reply, and the same server instance must then
        /// start again and accept a new client.
        /// </summary>
        [Fact]
        public void AnRPCWithoutTimeoutFailsWhenTheServerClosesTheLinkBeforeReplying()
        {
            int port = Loopback.FreePort();
            SilentRPCServer handler = new SilentRPCServer();
            NetworkServer server = new NetworkServer(port, false, handler);
            NetworkClient client = new NetworkClient();
            NetworkClient other = new NetworkClient();
            try
            {
                server.Start();
                client.Start(new IPEndPoint(IPAddress.Loopback, port), false);
                Assert.True(WaitFor(() => client.Connected), "the client did not finish the Hello handshake");

                RPCMsgBase reply = null;
                // SendRPC runs on a pool thread because, with Timeout.Infinite, it blocks its
                // caller until a reply arrives or the link fails.
                System.Threading.Tasks.Task<ESynchronousRPC> call = System.Threading.Tasks.Task.Run(
                    () => client.SendRPC(new RPCXmlMsg(RPCTypeEnum.Request, null), Timeout.Infinite, out reply));
                Assert.True(handler.RequestArrived.WaitOne(Wait), "the server did not receive the request");
                // Stopping the server only after the request has arrived is what closes the link
                // under the waiting call.
                server.Stop();

                // call.Wait bounds the test: if SendRPC never wakes, the assertion fails instead
                // of the test hanging.
                Assert.True(call.Wait(Wait), "SendRPC still waits after the link closed");
                Assert.Equal(ESynchronousRPC.SendFailed, call.Result);
                Assert.Null(reply);
                // The stopped server starts again and takes a new client.
                server.Start();
                other.Start(new IPEndPoint(IPAddress.Loopback, port), true);
                Assert.True(WaitFor(() => other.Connected), "the restarted server did not take a client");
            }
            finally
            {
                // The second client is stopped and disposed first, then the first client and the
                // server, so no endpoint is left open whichever assertion failed.
                other.Stop();
                other.Dispose();
                client.Stop();
                server.Stop();
                client.Dispose();
                server.Dispose();
            }
        }

        /// <summary>
        /// Polls every 50 ms and returns true once the condition holds, or false once Wait has
        /// passed since the call. The condition is checked before the deadline, so a condition that
        /// is already true returns at once.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            DateTime deadline = DateTime.Now + Wait;
            while (!condition())
            {
                if (DateTime.Now > deadline)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>
        /// A refused connection raises SocketException, which becomes false so that WaitFor
        /// retries; any other exception propagates and fails the test.
        /// </summary>
        private static bool TryConnect(TcpClient peer, int port)
        {
            try
            {
                peer.Connect(IPAddress.Loopback, port);
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the header buffer and then the payload, and returns the header's PacketID so the
        /// answer can be matched to the frame. For example, the 24-character text payload gets a
        /// header built for length 24.
        /// </summary>
        private static uint SendFrame(Stream stream, uint clientId, byte[] payload)
        {
            NetworkObjectHeader header = new NetworkObjectHeader((uint)payload.Length, clientId);
            stream.Write(header.Buffer, 0, NetworkObjectHeader.BufferLength);
            stream.Write(payload, 0, payload.Length);
            return header.PacketID;
        }

        /// <summary>Reads one frame (header and payload) and returns its header.</summary>
        private static NetworkObjectHeader ReadFrame(Stream stream)
        {
            // The header is read at its fixed BufferLength, and an invalid one fails the test at
            // once.
            NetworkObjectHeader header = new NetworkObjectHeader(ReadExactly(stream, NetworkObjectHeader.BufferLength));
            Assert.True(header.IsValid);
            // Only frames that are neither Ack nor Nack have Size payload bytes to skip. Those
            // bytes are read and discarded so that the next read starts on a header.
            if (!header.IsAckOrNack)
                ReadExactly(stream, (int)header.Size);
            return header;
        }

        /// <summary>Skips the server's own frames (a keep-alive, say) up to the next Ack or Nack.</summary>
        private static NetworkObjectHeader ReadAnswer(Stream stream)
        {
            NetworkObjectHeader header = ReadFrame(stream);
            while (!header.IsAckOrNack)
                header = ReadFrame(stream);
            return header;
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked, so this loops until length bytes are in.
        /// A zero return means the peer closed the stream and becomes EndOfStreamException rather
        /// than an endless loop.
        /// </summary>
        private static byte[] ReadExactly(Stream stream, int length)
        {
            byte[] buffer = new byte[length];
            int read = 0;
            while (read < length)
            {
                int n = stream.Read(buffer, read, length - read);
                if (n == 0)
                    throw new EndOfStreamException();
                read += n;
            }
            return buffer;
        }
    }
}
