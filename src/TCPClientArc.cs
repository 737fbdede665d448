using System;
using System.Diagnostics;

namespace EVTAVAN.ARC.Engine
{
    #region TCPClientARC

    /// <summary>
    /// Handle autoreconnection 
    /// </summary>
    public class TCPClientArc : IDisposable
    {
        protected int _IPPort; // port number used
        private NetworkClient _Client = null;

        // properties

        // host used on reconnection attempt
        public string Host
        {
            get { return _Client.Host; }
        }

        public int IPPort
        {
            get { return _Client.IPPort; }
        }

        /// <summary>
        /// Tells if the client was started and the connect/reconnect TCP task is running
        /// </summary>
        public bool Started
        {
            get { return _Client.Started; }
        }

        /// <summary>
        /// Retuns true if connected to the host
        /// </summary>
        public bool Connected
        {
            get { return _Client.Connected; }
        }

        /// <summary>
        /// Default Ctor
        /// </summary>
        public TCPClientArc()
        {
            // create network client
            _Client = new NetworkClient();
            // Handlers are attached once, here, and stay attached for the object's lifetime.
            // Events from NetworkClient reach subscribers only through this class.
            _Client.OnNetworkObjectReceived += _Client_OnNetworkObjectReceived;
            _Client.OnConnectionStateChanged += _Client_OnConnectionStateChanged;
        }
        
        /// <summary>
        /// Start the client
        /// </summary>
        /// <param name="host">Host machine adress (i.e. "127.0.0.1" or "localhost" or "192.168.0.181" or ...)</param>
        /// <param name="IPPort">port number used</param>
        public void Start(string host, int IPPort)
        {
            // Without an explicit choice, automatic reconnection is enabled.
            Start(host, IPPort, true);
        }

        /// <summary>
        /// Start the client
        /// </summary>
        /// <param name="host">Host machine adress (i.e. "127.0.0.1" or "localhost" or "192.168.0.181" or ...)</param>
        /// <param name="IPPort">port number used</param>
        /// <param name="autoReconnect">specify if automatic reconnect must be done after host reboots or software failure</param>
        public void Start(string host, int IPPort, bool autoReconnect)
        {
            // A second Start while already started is ignored. The new host, port and
            // autoReconnect values are then dropped, so call Stop first to change the target.
            if (!_Client.Started)
            {
                _Client.Start(host, IPPort, autoReconnect);
            }
        }
                
        /// <summary>
        /// Stop the client 
        /// </summary>
        public void Stop()
        {
            // Stop on a client that was never started, or is already stopped, does nothing.
            if (_Client.Started)
            {
                _Client.Stop();
            }
        }
        #region TCP Events for dicsonnection

        /// <summary>
        /// To notifiy when TCP connection is started / ended
        /// </summary>
        public event EventHandler<NetworkConnectionStateChangedEventArgs> OnConnectionStateChanged;

        /// <summary>
        /// Safe method to fire event <see cref="OnConnectionStateChanged"/>
        /// </summary>
        /// <param name="connected">indicate if TCP connection started or ended</param>
        protected virtual void FireNetworkConnectionStateChanged(bool connected)
        {
            if (OnConnectionStateChanged != null)
            {
                // Handler exceptions are caught and only written to debug output, so a faulty
                // subscriber cannot break the network client's callback. A handler that throws
                // still stops later handlers in the same invocation list.
                try
                {
                    OnConnectionStateChanged(this, new NetworkConnectionStateChangedEventArgs(connected));
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(DateTime.Now.ToLongTimeString() + " : TCPClientArc.FireNetworkConnectionStateChanged exception : " + ex.Message);
                }
            }
        }
        #endregion // TCP connection events

        #region TCP Events

        /// <summary>
        /// To get notified when a TCP Message (others than network messages) arrive
        /// </summary>
        public event EventHandler<TCPMsgReceivedEventArgs> OnTCPMsgReceived;


        /// <summary>
        /// Safe method to fire events
        /// </summary>
        /// <param name="msg">message send</param>
        protected virtual void FireTCPMsgReceived(ClientMsgBase msg)
        {
            if (OnTCPMsgReceived != null)
            {
                // Same containment as for connection events. Subscriber exceptions end at
                // Debug.WriteLine and are not rethrown.
                try
                {
                    OnTCPMsgReceived(this, new TCPMsgReceivedEventArgs(msg));
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(DateTime.Now.ToLongTimeString() + " : TCPClientArc.FireTCPMsgReceived exception : " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Called by the client when an TCP Network object arrive
        /// The client must rise an event with all the informations
        /// </summary>
        /// <param name="sender">The network client</param>
        /// <param name="e">Holds the new Object</param>
        protected void _Client_OnNetworkObjectReceived(object sender, NetworkObjectReceivedEventArgs e)
        {
            // a network message was received 
            if (e.Obj is NetworkMsgBase)
            {
                NetworkMsgBase netMsg = e.Obj as NetworkMsgBase;

                // Only Hello, ConnectionClosing and ConnectionRefused become application messages.
                // Other network message types are dropped here.
                switch (netMsg.NetworkMsgType)
                {
                    case NetworkMsgTypeEnum.Hello:
                        FireTCPMsgReceived(new TcpMsgConnected());
                        break;
                    case NetworkMsgTypeEnum.ConnectionClosing:
                        FireTCPMsgReceived(new TcpMsgConnectionClosing());
                        break;
                    case NetworkMsgTypeEnum.ConnectionRefused:
                        FireTCPMsgReceived(new TcpMsgConnectionRefused());
                        break;
                }
            }
                  
            // client received a tcp message from the server and must
            // raise an event to send object to application
            if (e.Obj is ClientMsgBase)
                FireTCPMsgReceived(e.Obj as ClientMsgBase);
        }
        #endregion // TCP Events

        private void _Client_OnConnectionStateChanged(object sender, NetworkConnectionStateChangedEventArgs e)
        {
            // Re-raised with this object as sender, so subscribers never see the inner
            // NetworkClient.
            FireNetworkConnectionStateChanged(e.Connected);
        }


        #region send commands

        /// <summary>
        /// Send a command to the server that will be sent to the remote RFID reader
        /// (this function return immediatly)
        /// see full description in ClientCmdReader
        /// </summary>
        /// <param name="cmd">The command to send</param>
        public void SendRFIDCommand(RFIDReaderCmdBase cmd)
        {
            // Only queues the wrapped command through the network client and returns. No reply or
            // delivery result is reported.
            _Client.SendObject(new ClientCmdReader(cmd));
        }

        /// <summary>
        /// Send a command to the server that will be sent to the remote IO Device
        /// (this function return immediatly)
        /// see full description in ClientCmdIO
        /// </summary>
        /// <param name="cmd">The command to send</param>
        public void SendIOCommand(IODeviceCmdBase cmd)
        {
            _Client.SendObject(new ClientCmdIO(cmd));
        }

        /// <summary>
        /// Send a command to the server that will be sent to the Production Line
        /// (this function return immediatly)
        /// see full description in ClientCmdProdLine
        /// </summary>
        /// <param name="cmd">The command to send</param>
        public void SendProductionLineObject(ProductionLineCmdBase cmd)
        {
            _Client.SendObject(new ClientCmdProdLine(cmd));
        }

        #endregion // send commands

        #region RPC functions

        /// <summary>
        /// Handle send and reply coming back after this send in a synchronous manner
        /// the function returns when the reply is received or a timeout occurs
        /// </summary>
        /// <param name="requestMsg"></param>
        /// <param name="timeoutMs"></param>
        /// <param name="responseMsg"></param>
        /// <returns></returns>
        public ESynchronousRPC SendRPC(RPCMsgBase requestMsg, int timeoutMs, out RPCMsgBase responseMsg)
        {
            // Blocks the calling thread for up to timeoutMs. The state returned tells whether
            // responseMsg holds a reply.
            return _Client.SendRPC(requestMsg, timeoutMs, out responseMsg);
        }

        /// <summary>
        /// Send the XML Request from the PC Client in argument to a TCP Client Arc module in the remote PC (module) or local PC (plugin module)
        /// block until the Synchronous RPC Reply has been received, or a timeout has been reached
        /// </summary>
        /// <param name="request"></param>
        /// <param name="readerName"></param>
        /// <param name="unitName"></param>
        /// <param name="timeoutMs"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        public ESynchronousRPC SendXmlRPCToReader(System.Xml.XmlDocument request, string readerName, string unitName,
                                                  int timeoutMs, out System.Xml.XmlDocument response)
        {
            RPCMsgBase response2;
            // The request is wrapped as an RPC Request carrying readerName and unitName for
            // routing.
            var state = _Client.SendRPC(new RPCXmlTCPClientToReaderMsg(RPCTypeEnum.Request, readerName, unitName, request), 
                                        timeoutMs, out response2);

            // Response2 is inspected only after ReplyReceived has been checked first. The reply
            // must also be of the Reply kind and the XmlToReader type, otherwise response is null.
            // Callers should check both the returned state and response for null.
            if (state == ESynchronousRPC.ReplyReceived && response2.RPCType == RPCTypeEnum.Reply && response2.Type == RPCMsgTypeEnum.XmlToReader)
                response = (response2 as RPCXmlTCPClientToReaderMsg).Data;
            else
                response = null;

            return state;
        }

        /// <summary>
        /// /// Send the XML Request from the PC Client in argument to another PC Client Arc in the remote PC (module) or local PC (plugin module)
        /// block until the Synchronous RPC Reply has been received, or a timeout has been reached
        /// </summary>
        /// <param name="request"></param>
        /// <param name="clientName"></param>
        /// <param name="timeoutMs"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        public ESynchronousRPC SendXmlRPCToClient(System.Xml.XmlDocument request, string clientName,
                                                  int timeoutMs, out System.Xml.XmlDocument response)
        {
            RPCMsgBase response2;
            var state = _Client.SendRPC(new RPCXmlTCPClientToClientMsg(RPCTypeEnum.Request, string.Empty, 0, 0, clientName, request), 
                                        timeoutMs, out response2);

            // Same rule as for readers: response stays null unless a reply of type
            // XmlClientToClient arrived, even when state reports ReplyReceived.
            if (state == ESynchronousRPC.ReplyReceived && response2.RPCType == RPCTypeEnum.Reply && response2.Type == RPCMsgTypeEnum.XmlClientToClient)
                response = (response2 as RPCXmlTCPClientToClientMsg).Data;
            else
                response = null;

            return state;
        }

        /// <summary>
        /// Send the XML Request from the PC Client in argument to a Production Line module in the remote PC (module) or local PC (plugin module)
        /// block until the Synchronous RPC Reply has been received, or a timeout has been reached
        /// </summary>
        /// <param name="request"></param>
        /// <param name="prodLine"></param>
        /// <param name="module"></param>
        /// <param name="timeoutMs"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        public ESynchronousRPC SendXmlRPCToPL(System.Xml.XmlDocument request, string prodLine, string module,
                                                  int timeoutMs, out System.Xml.XmlDocument response)
        {
            RPCMsgBase response2;
            // The request carries prodLine and module for routing to the production line.
            var state = _Client.SendRPC(new RPCXmlTCPClientToPLMsg(RPCTypeEnum.Request, prodLine, module, request), 
                                        timeoutMs, out response2);

            // Same rule again. Only a Reply of type XmlToPL fills response; anything else leaves
            // it null.
            if (state == ESynchronousRPC.ReplyReceived && response2.RPCType == RPCTypeEnum.Reply && response2.Type == RPCMsgTypeEnum.XmlToPL)
                response = (response2 as RPCXmlTCPClientToPLMsg).Data;
            else
                response = null;

            return state;
        }

        /// <summary>
        /// Send the XML Reply from the PC Client in argument to the TCP Client which requested to PL an XML RPC to this LDA (PC of the Client)
        /// This method is asynchronous, works on this kind of Send XML Request (XMLToClientMsg, RPCRequest)
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        public void ReplyXmlRPCToPL(ProductionLineClientRPCRequestMsg request, System.Xml.XmlDocument response)
        {
            // The request's ClientID and RequestID, and its client, line and module names, are
            // copied into the reply. This lets the server pair the reply with the pending request.
            // The call returns without waiting for delivery.
            _Client.SendObject(
                new ClientCmdProdLine(
                    new ProductionLineRPCClientResponseCmd(
                        new RPCXmlPLToClientMsg(RPCTypeEnum.Reply, request.RPCMsg.ClientName, response, request.RPCMsg.PLName, request.RPCMsg.ModuleName),
                        request.ClientID, request.RequestID)));
        }

        /// <summary>
        /// Send the XML Reply from the PC Client in argument to the TCP Client which requested to RFID Reader an XML RPC to this LDA (PC of the Client)
        /// This method is asynchronous, works on this kind of Send XML Request (XMLToClientMsg, RPCRequest)
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        public void ReplyXmlRPCToreader(RFIDReaderClientRPCRequestMsg request, System.Xml.XmlDocument response)
        {
            // As for production lines, the reader reply echoes ClientID, RequestID, client, reader
            // and module names taken from the request. The call does not wait.
            _Client.SendObject(
                new ClientCmdReader(
                    new RFIDReaderClientRPCResponseCmd(
                        new RPCXmlReaderToClientMsg(RPCTypeEnum.Reply, request.RPCMsg.ClientName, response, request.RPCMsg.ReaderName, request.RPCMsg.ModuleName),
                        request.ClientID, request.RequestID)));
        }

        #endregion // XML RPC functions

        #region IDisposable members

        protected virtual void Dispose(bool disposing)
        {
            // Only managed cleanup exists. With disposing false nothing is released. Stop is not
            // called first.
            if (disposing)
            {
                if (_Client != null)
                    _Client.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppresses finalization so a derived class with a finalizer does not clean up twice
            // after an explicit Dispose.
            GC.SuppressFinalize(this);
        }
        #endregion // IDisposable members

    }
    #endregion // class TPCClientArc
}
