using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Net;
using System.Diagnostics;
using System.Globalization;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Create a server that accepts multiple client connections.
    /// </summary>
    public class NetworkServer : IDisposable
    {
        #region Constants

        /// <summary>
        /// Default timeout for sending RPC.
        /// </summary>
        public const int WaitTimeout = -1;

        /// <summary>
        /// Interface for RPC request handler.
        /// </summary>
        protected IRPCServer _RPCServerHandler;

        #endregion

        #region Declaration

        /// <summary>
        /// Listening IP port.
        /// </summary>
        protected int _IPPort;
        /// <summary>
        /// Listening IP port.
        /// </summary>
        public int IPPort
        {
            get { return _IPPort; }
        }

        /// <summary>
        /// True then single client will be accepted.
        /// </summary>
        protected bool _IsSingleClient = false;
        /// <summary>
        /// True then single client will be accepted.
        /// </summary>
        public bool IsSingleClient
        {
            get { return _IsSingleClient; }
        }

        /// <summary>
        /// Number of connected client.
        /// </summary>
        protected int _Connections = 0;
        /// <summary>
        /// True if any client is connected.
        /// </summary>
        public bool Connected
        {
            get { return _Connections > 0; }
        }

        /// <summary>
        /// First client connect to the server.
        /// </summary>
        protected uint _FirstClientId = 0;
        /// <summary>
        /// First client connect to the server.
        /// </summary>
        public uint FirstClientId
        {
            get { return _FirstClientId; }
        }

        /// <summary>
        /// Generate a timeout event per 5 secs of inactivity.
        /// </summary>
        protected const double _InactivityTimeout = 5000;

        /// <summary>
        /// Stop when called.
        /// </summary>
        protected ManualResetEvent _EvtServerStop = new ManualResetEvent( false );

        /// <summary>
        /// Listening thread.
        /// </summary>
        protected Thread _ServerThread;

        /// <summary>
        /// Indicates whether main thread is running.
        /// </summary>
        protected bool _Started = false;

        /// <summary>
        /// Signaled when a connection has been accepted.
        /// </summary>
        protected ManualResetEvent _EventAcceptDone = new ManualResetEvent( false );

        internal Dictionary<uint, ClientConnection> _Clients = new Dictionary<uint, ClientConnection>( );
        internal object _ClientsSync = new object( );

        /// <summary>
        /// Connected clients by ClientId.
        /// </summary>
        public Dictionary<uint, ClientConnection> Clients
        {
            get { return _Clients; }
        }

        /// <summary>
        /// Sync object for the clients.
        /// </summary>
        public object ClientsSync
        {
            get { return _ClientsSync; }
        }

        #endregion

        #region Constructors and Destructors

        private NetworkServer( )
        {
        }
        public NetworkServer( int IPPort, bool singleClient )
        {

            _IPPort = IPPort;
            _IsSingleClient = singleClient;
        }
        public NetworkServer(
            int IPPort,
            bool singleClient,
            IRPCServer RPCServerHandler )
        {
            _IPPort = IPPort;
            _IsSingleClient = singleClient;
            _RPCServerHandler = RPCServerHandler;
        }

        /// <summary>
        /// Start main thread.
        /// </summary>
        public void Start( )
        {
            if (!_Started)
            {
                _EvtServerStop.Reset( );
                _ServerThread = new Thread( new ThreadStart( ServerThread ) );
                _ServerThread.Name = "NetworkServer main thread";
                _ServerThread.Start( );
                _Started = true;
            }
        }

        /// <summary>
        /// Stop main thread.
        /// </summary>
        public void Stop( )
        {
            if (_Started && _ServerThread.IsAlive)
            {
                _EvtServerStop.Set( );
                _ServerThread.Join( 30000 );
            }
            _Started = false;
        }
        #endregion

        #region OnNetworkConnectionStateChanged

        /// <summary>
        /// Track the number of clients connected.
        /// </summary>
        public event EventHandler<NetworkConnectionStateChangedEventArgs>
            OnConnectionStateChanged;

        /// <summary>
        /// Fire event when the connection state changes.
        /// </summary>
        /// <param name="connected">True if any client is connected</param>
        protected virtual void FireNetworkConnectionStateChanged( bool connected )
        {
            if (OnConnectionStateChanged != null)
            {
                try
                {
                    OnConnectionStateChanged(
                        this,
                        new NetworkConnectionStateChangedEventArgs( connected ) );
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(DateTime.Now.ToLongTimeString()+
                        " : NetworkServer.FireNetworkConnectionStateChanged exception : " + ex.Message );
                }
            }
        }
        #endregion

        #region Receive

        /// <summary>
        /// Call back for receiving.
        /// </summary>
        /// <param name="ar">Result of service</param>
        protected void ReceiveCallback( IAsyncResult ar )
        {
            try
            {
                ClientConnection client = ar.AsyncState as ClientConnection;

                lock (client._Sync)
                {
                    // Verify if handler is still valid
                    if (client._Handler != null)
                    {
                        // Read data from the client socket.
                        int bytesRead = client._Handler.EndReceive( ar );
                        if (bytesRead > 0)
                        {
                            byte[] buffer = client._IOHelper.GetReceiveBuffer( );
                            while (client._IOHelper.ProcessBuffer( buffer, bytesRead, client._Handler ))
                            {
                                buffer = null;
                                bytesRead = 0;
                            }
                            client._Handler.BeginReceive(
                                client._IOHelper.GetReceiveBuffer( ),
                                0,
                                NetworkSocketIOHelper.ReceiveBufferSize,
                                SocketFlags.None,
                                new AsyncCallback( ReceiveCallback ),
                                client );
                        }
                    }
                }
            }
            catch (Exception)
            {
                // if this is because we're closing the socket, that's alright
            }
        }
        #endregion

        #region Connection Handling

        /// <summary>
        /// Generate a ClientId when new connection arrives.
        /// </summary>
        /// <returns></returns>
        protected uint GetNewClientID( )
        {
            uint newId = 0;
            lock (_ClientsSync)
            {
                newId = NetworkSocketIOHelper.GetNewClientID( );
                while (_Clients.ContainsKey( newId ))
                    newId = NetworkSocketIOHelper.GetNewClientID( );
            }
            return newId;
        }

        /// <summary>
        /// Handling new connections asynchronously.
        /// </summary>
        /// <param name="ar">Result of service</param>
        protected void ClientConnectionHandler( IAsyncResult ar )
        {
            bool started = true;
            Socket handler;
            DateTime timeStamp = DateTime.Now.AddMilliseconds( _InactivityTimeout );
            if (string.IsNullOrEmpty( Thread.CurrentThread.Name ))
                Thread.CurrentThread.Name = "Network Server Connection Handler";

            // Signal the main thread to continue. The pending accept also completes when the
            // server stops, and by then Dispose may have closed the event.
            try { _EventAcceptDone.Set( ); }
            catch (ObjectDisposedException) { return; }

            Socket listener = ar.AsyncState as Socket;

            ClientConnection connection = new ClientConnection( );
            connection._ClientId = GetNewClientID( );
            connection._IOHelper = new NetworkSocketIOHelper( connection._ClientId );
#if DEBUG
            Debug.WriteLine( DateTime.Now.ToLongTimeString() + " NetworkServer: ClientConnectionHandler Start" );
#endif
            // Get the socket that handles the client request.
            try
            {
                handler = listener.EndAccept( ar );

                // quit any new connections this server is single client only
                // and any asynchronous connections pending
                if (handler == null)
                    return;

                connection._Handler = handler;

                if ((_IsSingleClient && _Connections > 0) ||
                    ar.CompletedSynchronously == true)
                {
                    connection._IOHelper.SendControlMessage( new NetworkMsgConnectionRefused( ), handler );
                    Thread.Sleep( 200 );
                    handler.Shutdown( SocketShutdown.Both );
                    handler.Close( );
                    return;
                }
            }
            catch
            {
                return;
            }

            try
            {
                lock (_ClientsSync)
                {
                    if (_Connections == 0)
                        _FirstClientId = connection._ClientId;
                    _Clients.Add( connection._ClientId, connection );
                }
                Interlocked.Increment( ref _Connections );

                FireNetworkConnectionStateChanged( _Connections > 0 );

                handler.NoDelay = true;
                handler.BeginReceive(
                    connection._IOHelper.GetReceiveBuffer( ),
                    0,
                    NetworkSocketIOHelper.ReceiveBufferSize,
                    SocketFlags.None,
                    new AsyncCallback( ReceiveCallback ),
                    connection );


                bool negotiated = false;

                connection._IOHelper.SendControlMessage( new NetworkMsgHello( ), handler );

                WaitHandle[] waits = new WaitHandle[]{
          _EvtServerStop,
          connection._IOHelper.ObjectToSendQueue.ItemQueuedEvent,
          connection._IOHelper.ReceivedObjectQueue.ItemQueuedEvent };

                // Message loop for this client connection
                while (started)
                {
                    int waitResult = WaitHandle.WaitAny( waits, 200 );
                    if (waitResult == WaitHandle.WaitTimeout)
                        waitResult = -1;
                    if ((handler.Connected == false) ||
                        (handler.LocalEndPoint.ToString( ).IndexOf(
                            "0.0.0.0", StringComparison.InvariantCultureIgnoreCase ) == 0))
                    {
                        started = false;
                        continue;
                    }
                    // Server is being brought down...
                    if (waitResult == 0)
                    {
                        connection._IOHelper.SendControlMessage( new NetworkMsgConnectionClosing( ), handler );
                        started = false;
                        Thread.Sleep( 100 );
                    }
                    // Server has data to send: event from the thread'scommunication queue
                    if ((waitResult == 1) || (waitResult == -1))
                    {
                        if (negotiated)
                        {
                            lock (connection._IOHelper.ObjectToSendQueue.SyncRoot)
                            {
                                bool keepGoing = true;
                                while ((connection._IOHelper.ObjectToSendQueue.Count > 0) & keepGoing)
                                {
                                    byte[] buffer = connection._IOHelper.ObjectToSendQueue.Peek( );
                                    if (keepGoing = connection._IOHelper.SendBuffer( buffer, handler ))
                                    {
                                        connection._IOHelper.ObjectToSendQueue.Dequeue( );
                                        timeStamp = DateTime.Now.AddMilliseconds( _InactivityTimeout );
                                    }
                                }
                            }
                        }
                        if (waitResult == 1)
                            connection._IOHelper.ObjectToSendQueue.ItemQueuedEvent.Reset( );
                        else if (DateTime.Compare( DateTime.Now, timeStamp ) > 0)
                        {
                            connection._IOHelper.SendControlMessage( new NetworkMsgKeepAlive( ), handler );
                            timeStamp = DateTime.Now.AddMilliseconds( _InactivityTimeout );
                        }
                    }
                    // Server has received data-event from the thread's receive-queue
                    if ((waitResult == 2) || (waitResult == -1))
                    {
                        lock (connection._IOHelper.ReceivedObjectQueue.SyncRoot)
                        {
                            while (connection._IOHelper.ReceivedObjectQueue.Count > 0)
                            {
                                object u = connection._IOHelper.ReceivedObjectQueue.Dequeue( );
                                // A new connection is negotiating identity
                                if (negotiated == false)
                                {
                                    if (u is NetworkCmdClientDisconnect)
                                    {
                                        started = false;
                                    }
                                    else if (u is NetworkCmdHello)
                                    {
                                        lock (_ClientsSync)
                                        {
                                            uint newId = (u as NetworkCmdHello).ClientId;

                                            // the client keeps the id it was given
                                            if (newId == connection._ClientId)
                                            {
                                            }
                                            else
                                            {
                                                if (_Clients.ContainsKey( newId ))
                                                {
                                                    ClientConnection existing = _Clients[newId];
                                                    if (existing._Disabled)
                                                    {
                                                        _Clients.Remove(
                                                          newId );
                                                    }
                                                    else
                                                    {
                                                        connection._IOHelper.SendControlMessage(
                                                            new NetworkMsgConnectionClosing( ),
                                                            handler );
                                                        started = false;
                                                        Thread.Sleep( 100 );
                                                        continue;
                                                    }
                                                }
                                                // this is a new client so we have to add it
                                                _Clients.Remove( connection._ClientId );
                                                connection._ClientId = newId;
                                                if (_Connections == 1)
                                                    _FirstClientId = newId;
                                                connection._IOHelper.ClientId = newId;
                                                _Clients.Add( connection._ClientId, connection );

                                                waits[1] = connection._IOHelper.ObjectToSendQueue.ItemQueuedEvent;
                                                waits[2] = connection._IOHelper.ReceivedObjectQueue.ItemQueuedEvent;
                                            }
                                        }
                                        negotiated = true;
                                    }
                                }
                                else
                                {
                                    if (u is NetworkCmdClientDisconnect)
                                    {
                                        started = false;
                                    }
                                    else if (u is NetworkRPCMsg)
                                    {
                                        NetworkRPCMsg msg = u as NetworkRPCMsg;
                                        if (msg.Msg.RPCType == RPCTypeEnum.Request)
                                        {
                                            if (_RPCServerHandler != null)
                                            {
                                                _RPCServerHandler.ProcessRPCRequest(
                                                    connection._ClientId, msg.RequestID, msg.Msg );
                                            }
                                            else
                                            {
                                                SendRPCReply(
                                                    connection._ClientId, msg.RequestID, new RPCMsgBase( ) );
                                            }
                                        }
                                    }
                                    else if (u is NetworkCmdKeepAlive)
                                    {
                                    }
                                    else
                                        FireNetworkObjectReceived( new NetworkObjectReceivedEventArgs( connection._ClientId, u ) );
                                }
                            }
                        }
                        if (waitResult == 2)
                            connection._IOHelper.ReceivedObjectQueue.ItemQueuedEvent.Reset( );
                    }
                }
            }
            catch
            {
            }
            finally
            {
                lock (_ClientsSync)
                {
                    connection._Disabled = true;
                    connection._DisableTime = DateTime.Now.AddSeconds( ClientConnection.ConnectionHoldingTime );
                }

                lock (connection._Sync)
                {
                    try
                    {
                        if (handler.Connected)
                            handler.Shutdown( SocketShutdown.Both );
                    }
                    catch (Exception)
                    {
                    }
                    try
                    {
                        handler.Close( );
                    }
                    catch (Exception)
                    {

                    }
                    handler = null;
                    connection._Handler = null;
                }

                Interlocked.Decrement( ref _Connections );
                FireNetworkConnectionStateChanged( _Connections > 0 );

                Debug.WriteLine(DateTime.Now.ToLongTimeString()+" NetworkServer: socket closed");
            }
        }
        /// <summary>
        /// Main socket-listening thread for server.
        /// </summary>
        protected void ServerThread( )
        {
            bool running = true;

            WaitHandle[] waits = new WaitHandle[] { 
        _EvtServerStop,
        _EventAcceptDone };
            try
            {
                while (running)
                {
                    Socket listener = new Socket(
                      AddressFamily.InterNetwork,
                      SocketType.Stream,
                      ProtocolType.Tcp );
                    try
                    {
                        try
                        {
                            listener.Bind( new IPEndPoint(
                                IPAddress.Any, _IPPort ) );
                        }
                        catch (Exception bex)
                        {
                            EventLogManager.WriteEntry(
                                string.Format( CultureInfo.InvariantCulture, "Socket Bind Error On port {0} : {1}", _IPPort,
                                bex.Message ),
                                EventLogEntryType.Error );
                            Thread.Sleep( 60000 );
                            throw;
                        }

                        // Bind to an IPEndPoint and listen.
                        // Wait for connection(s) from client(s)
                        listener.Listen( 0 ); // Listening

                        bool listening = true;
                        while (listening)
                        {
                            // Signal events for waiting
                            _EventAcceptDone.Reset( );

                            // Waiting for connections from remote clients
                            try
                            {
                                listener.BeginAccept(
                                    new AsyncCallback( ClientConnectionHandler ),
                                    listener );
                            }
                            catch (Exception)
                            {
                            }

                            bool blocked = true;
                            while (blocked)
                            {
                                int waitResult = WaitHandle.WaitAny( waits, 500 );
                                if (waitResult == WaitHandle.WaitTimeout)
                                    waitResult = -1;

                                // Stop waiting means stop server
                                if (waitResult == 0)
                                {
                                    listening = false;
                                    running = false;
                                    blocked = false;
                                    Thread.Sleep( 100 );
                                }
                                    // End connection handling means new connections can be accepted now
                                else if (waitResult == 1)
                                {
                                    blocked = false;
                                }
                                    // Timeout
                                else
                                {
                                    lock (_ClientsSync)
                                    {
                                        // Clean-up disabled clients
                                        foreach (ClientConnection client in _Clients.Values)
                                        {
                                            if (client._Disabled &&
                                                DateTime.Now.CompareTo( client._DisableTime ) > 0)
                                            {
                                                _Clients.Remove( client.ClientId );
                                                break;
                                            }
                                        }
                                    }
                                }
                            } // End of inner connection handling loop for single server
                        } // End of listening
                    }
                    catch (Exception)
                    {
                        // Handle server startup problems
                        // This is typically the port being used by another app
                    }
                    finally
                    {
                        try
                        {
                            if (listener.Connected)
                                listener.Shutdown( SocketShutdown.Both );
                        }
                        catch { }
                        try
                        {
                            listener.Close( );
                        }
                        catch { }
                    }
                }
            }
            catch (Exception e)
            {
                string message = "NetworkServer ServerThread " + _IPPort.ToString(CultureInfo.InvariantCulture) +
                    " Source : " + e.Source + " Message :" + e.Message +
                    " Type :" + e.GetType() + " Trace :" + e.StackTrace;
                EventLogManager.WriteEntry(message, EventLogEntryType.Error);
            }
        }
        #endregion

        #region Send and receive objects

        /// <summary>
        /// Broadcast a object over the network.
        /// </summary>
        /// <param name="obj">Object to broadcast</param>
        /// <returns>True if success</returns>
        public bool BroadcastObject( object obj )
        {
            bool returnValue = true;
            lock (_ClientsSync)
            {
                foreach (ClientConnection client in _Clients.Values)
                {
                    byte[] buffer = NetworkSocketIOHelper.SerializeObject( obj );
                    if (buffer != null)
                        client._IOHelper.ObjectToSendQueue.Enqueue( buffer );
                    else
                        returnValue = false;
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Send an object to one client only.
        /// </summary>
        /// <param name="clientId">ID of an connected client</param>
        /// <param name="obj">Object to send</param>
        /// <returns>True if success</returns>
        public bool SendObject( uint clientId, object obj )
        {
            bool returnValue = false;
            lock (_ClientsSync)
            {
                if (_Clients.ContainsKey( clientId ))
                {
                    ClientConnection client = _Clients[clientId];
                    byte[] buffer = NetworkSocketIOHelper.SerializeObject( obj );
                    if (buffer != null)
                    {
                        client._IOHelper.ObjectToSendQueue.Enqueue( buffer );
                        returnValue = true;
                    }
                }
            }
            return returnValue;
        }
        #endregion

        #region OnNetworkObjectReceived

        /// <summary>
        /// Event raised when the server receivs anyu object from one of the client.
        /// </summary>
        public event EventHandler<NetworkObjectReceivedEventArgs>
            OnNetworkObjectReceived;

        /// <summary>
        /// Fire event when the server receivs anyu object from one of the client.
        /// </summary>
        /// <param name="e">Object received</param>
        protected virtual void FireNetworkObjectReceived( NetworkObjectReceivedEventArgs e )
        {
            if (OnNetworkObjectReceived != null)
            {
                try
                {
                    OnNetworkObjectReceived( this, e );
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(DateTime.Now.ToLongTimeString()+
                        " : NetworkServer.FireNetworkObjectReceived exception : " + ex.Message );
                }
            }
        }
        #endregion

        #region Internal RPC handler

        /// <summary>
        /// Send result back to client of RPC method call.
        /// </summary>
        /// <param name="clientId">ID of an connected client</param>
        /// <param name="requestID">Cross-over request ID of RPC request</param>
        /// <param name="msg">Output message result</param>
        /// <returns>True if success</returns>
        public bool SendRPCReply( uint clientId, int requestID, RPCMsgBase msg )
        {
            return SendObject( clientId, new NetworkRPCMsg( requestID, msg ) );
        }
        #endregion

        #region IDisposable Members

        protected virtual void Dispose( bool disposing )
        {
            if (disposing)
            {
                // Release the managed resources you added in this derived class here.    
                if (_EvtServerStop != null)
                    _EvtServerStop.Close( );
                if (_EventAcceptDone != null)
                    _EventAcceptDone.Close( );
            }
        }
        public void Dispose( )
        {
            Dispose( true /*disposing*/);
            GC.SuppressFinalize( this );
        }
        #endregion
    }
    #region NetworkObjectReceivedEventArgs Class

    /// <summary>
    /// Transfer the object and client used in the event.
    /// </summary>
    public class NetworkObjectReceivedEventArgs : EventArgs
    {
        private object _Obj;
        public object Obj
        {
            get { return _Obj; }
        }
        private uint _ClientId;
        public uint ClientId
        {
            get { return _ClientId; }
        }
        private NetworkObjectReceivedEventArgs( ) { }
        public NetworkObjectReceivedEventArgs( uint clientId, object obj )
        {
            _ClientId = clientId;
            _Obj = obj;
        }
    }
    #endregion
}
