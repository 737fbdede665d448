/*
 * Drives the client-side link classes (TCPClientArc, RemoteRFIDReaderClient, RemotePLClient)
 * against a real NetworkServer on a loopback port, with the nested Station playing the engine.
 * Each test starts its client on Station.Port and polls with Until until a connection flag or a
 * TcpMsgConnected message shows up. It then sends commands and checks that the server saw them
 * through Station.WaitFor, which scans the objects the server's receive event has collected.
 * Synchronous RPCs reach Station.ProcessRPCRequest, which answers with the reply function the test
 * passed in. Each client is stopped in a finally block inside the station's using, so the client
 * shuts down before the server does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using EVTAVAN.ARC.RemotePL;
using EVTAVAN.ARC.RemoteRFIDReader;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    public class ClientLinkTests
    {
        [Fact]
        public void ClientProgramSendsCommandsAndGetsTheProductionLineReply()
        {
            // The reply echoes the request's PL name and module name back in a Reply message, so
            // the last assertion can tell the reply was built for module M1.
            using (var station = new Station(request =>
            {
                var pl = (RPCXmlTCPClientToPLMsg)request;
                return new RPCXmlTCPClientToPLMsg(RPCTypeEnum.Reply, pl.PLName, pl.ModuleName, Xml("<done module=\"" + pl.ModuleName + "\"/>"));
            }))
            using (var client = new TCPClientArc())
            {
                var received = new List<ClientMsgBase>();
                // The lock keeps this handler and the polling lambda below from touching the list
                // at the same time.
                client.OnTCPMsgReceived += (s, e) => { lock (received) received.Add(e.Msg); };
                client.Start("127.0.0.1", station.Port);
                try
                {
                    // Sending starts only after the client has reported TcpMsgConnected through
                    // its event.
                    Until(() => { lock (received) return received.OfType<TcpMsgConnected>().Any(); });

                    client.SendRFIDCommand(new ReaderUnitCmdStopRead("R1", "U1", "", ""));
                    client.SendIOCommand(new IODeviceCmdReset("IO1\\P1"));
                    client.SendProductionLineObject(new ProductionLineCmdStart("PL1"));
                    // WaitFor returns the first collected object of the asked type, so the three
                    // command kinds are checked whatever order they arrive in.
                    Assert.Equal("U1", ((ReaderUnitCmdStopRead)station.WaitFor<ClientCmdReader>().Cmd).UnitName);
                    Assert.Equal("IO1\\P1", station.WaitFor<ClientCmdIO>().Cmd.PortFullName);
                    Assert.Equal("PL1", station.WaitFor<ClientCmdProdLine>().Cmd.ProductionLineName);

                    XmlDocument response;
                    // 5000 is the timeout given to the synchronous call; the reply function turns
                    // module M1 into a done element, and OuterXml writes it with a space before
                    // the slash.
                    Assert.Equal(ESynchronousRPC.ReplyReceived, client.SendXmlRPCToPL(Xml("<ask/>"), "PL1", "M1", 5000, out response));
                    Assert.Equal("<done module=\"M1\" />", response.OuterXml);
                }
                finally { client.Stop(); }
            }
        }

        [Fact]
        public void WithoutAnRpcHandlerTheServerAnswersWithAnErrorReply()
        {
            // A null reply function makes Station build its NetworkServer without the IRPCServer
            // argument; the client then gets ServerError and no response document.
            using (var station = new Station(null))
            using (var client = new TCPClientArc())
            {
                client.Start("127.0.0.1", station.Port);
                try
                {
                    Until(() => client.Connected);
                    XmlDocument response;
                    Assert.Equal(ESynchronousRPC.ServerError, client.SendXmlRPCToPL(Xml("<ask/>"), "PL1", "M1", 5000, out response));
                    Assert.Null(response);
                }
                finally { client.Stop(); }
            }
        }

        [Fact]
        public void RemoteReaderGetsCommandsSendsTagsAndGetsTheClientReply()
        {
            using (var station = new Station(request =>
            {
                var r = (RPCXmlReaderToClientMsg)request;
                return new RPCXmlReaderToClientMsg(RPCTypeEnum.Reply, r.ClientName, Xml("<ok to=\"" + r.ClientName + "\"/>"), "R1", r.ModuleName);
            }))
            using (var reader = new RemoteRFIDReaderClient())
            {
                RFIDReaderCmdBase command = null;
                reader.OnReaderCmd += (s, e) => command = e.Cmd;
                reader.Start("127.0.0.1", station.Port);
                try
                {
                    Until(() => reader.ARCConnected);
                    // The wrapped ReaderUnitCmdStartRead is broadcast to every connected client;
                    // the reader is the only one here, and it arrives through OnReaderCmd.
                    station.Broadcast(new RemoteReaderCmdExecuteReaderCmd(new ReaderUnitCmdStartRead(ReaderUnitStartType.Start, "R1", "U1", "", "")));
                    // command is written by the event handler and polled here for up to ten
                    // seconds.
                    Until(() => command != null);
                    Assert.Equal("U1", ((ReaderUnitCmdStartRead)command).UnitName);

                    reader.SendTagReadMessage("U1", "E200|E201");
                    var tags = station.WaitFor<RemoteReaderMsgSendTagReadMsg>();
                    Assert.Equal("U1", tags.UnitName);
                    Assert.Equal("E200|E201", tags.Data);

                    XmlDocument response;
                    Assert.Equal(ESynchronousRPC.ReplyReceived, reader.SendXmlRPCToClient(Xml("<q/>"), "C1", 5000, out response));
                    Assert.Equal("<ok to=\"C1\" />", response.OuterXml);
                }
                finally { reader.Stop(); }
            }
        }

        [Theory]
        [InlineData("M1", true)]
        [InlineData("OTHER", false)]
        public void RemoteProductionLineTakesOnlyTheModuleInformationOfTheModuleItAsked(string answeredModule, bool expected)
        {
            using (var station = new Station(null))
            using (var pl = new RemotePLClient())
            {
                // The station answers RemotePLMsgCheckModule itself with a response naming
                // answeredModule; with M1, CheckModule returns true and info carries PL1, and with
                // OTHER it returns false and the test accepts either a null info or a null PLName.
                station.Received += (clientId, obj) =>
                {
                    if (obj is RemotePLMsgCheckModule)
                        station.Server.SendObject(clientId, new RemotePLCmdCheckModuleResponse(true, "PL1", null, answeredModule, null));
                };
                pl.Start("127.0.0.1", station.Port);
                try
                {
                    Until(() => pl.ARCConnected);
                    RemotePLCmdCheckModuleResponse info;
                    Assert.Equal(expected, pl.CheckModule("M1", out info));
                    Assert.Equal(expected ? "PL1" : null, info == null ? null : info.PLName);
                }
                finally { pl.Stop(); }
            }
        }

        static XmlDocument Xml(string text)
        {
            var doc = new XmlDocument();
            doc.LoadXml(text);
            return doc;
        }

        /// <summary>
        /// Polls every 50 ms and fails the test with "timed out" once ten seconds have passed
        /// without the condition holding.
        /// </summary>
        static void Until(Func<bool> condition)
        {
            DateTime deadline = DateTime.Now.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.Now < deadline, "timed out");
                Thread.Sleep(50);
            }
        }

        /// <summary>The engine side, played by the test: a NetworkServer on a free loopback port.</summary>
        sealed class Station : IRPCServer, IDisposable
        {
            public readonly NetworkServer Server;
            public readonly int Port;
            public event Action<uint, object> Received;
            readonly Func<RPCMsgBase, RPCMsgBase> _reply;
            /// <summary>
            /// Every object the server receives, in arrival order; WaitFor searches it under the
            /// same lock.
            /// </summary>
            readonly List<object> _objects = new List<object>();

            public Station(Func<RPCMsgBase, RPCMsgBase> reply)
            {
                _reply = reply;
                Port = Loopback.FreePort();
                Server = reply == null ? new NetworkServer(Port, false) : new NetworkServer(Port, false, this);
                Server.OnNetworkObjectReceived += (s, e) =>
                {
                    lock (_objects) _objects.Add(e.Obj);
                    if (Received != null) Received(e.ClientId, e.Obj);
                };
                Server.Start();
            }

            /// <summary>
            /// NetworkServer calls this for each RPC request when Station was passed in as handler;
            /// the reply function's result goes back under the same requestID.
            /// </summary>
            public void ProcessRPCRequest(uint clientID, int requestID, RPCMsgBase requestMsg)
            {
                Server.SendRPCReply(clientID, requestID, _reply(requestMsg));
            }

            public void Broadcast(object obj)
            {
                Server.BroadcastObject(obj);
            }

            public T WaitFor<T>()
            {
                T found = default(T);
                // found is assigned inside the lambda, so the object seen when the condition
                // turned true is what gets returned.
                Until(() => { lock (_objects) found = _objects.OfType<T>().FirstOrDefault(); return found != null; });
                return found;
            }

            public void Dispose()
            {
                Server.Stop();
                Server.Dispose();
            }
        }
    }
}
