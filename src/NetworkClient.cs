using System;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Diagnostics;
using System.Globalization;
namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Create a client that acts as a communication end point to a server.
    /// </summary>
    public class NetworkClient : IDisposable
    {
        #region Constants

        /// <summary>
        /// Default timeout for sending RPC.
        /// </summary>
        public const int WaitTimeout = -1;

        /// <summary>
        /// Generate a timeout event per 5 secs of inactivity.
        /// </summary>
        protected const double _InactivityTimeout = 5000;

        #endregion

        #region Declaration

        /// <summary>
        /// Host IP address.
        /// </summary>
        public string Host
        {
            get { return _Host; }
        }
        /// <summary>
        /// Host ip port.
        /// </summary>
        protected int _IPPort = 0;
        protected string _Host = string.Empty;
        /// <summary>
        /// Host ip port.
        /// </summary>
        public int IPPort
        {
            get { return _IPPort; }
        }

        /// <summary>
        /// Stop when called.
        /// </summary>
        protected ManualResetEvent _EvtStop = new ManualResetEvent( false );

        /// <summary>
        /// Indicates whether main thread is running.
        /// </summary>
        protected bool _Started = false;
        /// <summary>
        /// Indicates whether main thread is running.
        /// </summary>
        public bool Started
        {
            get { return _Started; }
        }

        /// <summary>
        /// Indicates whether the thread is connected to the server.
        /// </summary>
        protected bool _Connected = false;
        /// <summary>
        /// Indicates whether the thread is connected to the server.
        /// </summary>
        public bool Connected
        {
            get { return _Connected; }
        }

        /// <summary>
        /// Indicates whether the thread should keep trying after socket errors.
        /// </summary>
        protected bool _AutoReconnect = false;
        /// <summary>
        /// Indicates whether the thread should keep trying after socket errors.
        /// </summary>
        public bool AutoReconnect
        {
            get { return _AutoReconnect; }
        }

        /// <summary>
        /// Holds the client socket.
        /// </summary>
        protected Socket m_ClientSocket;

        /// <summary>
        /// Main thread.
        /// </summary>
        protected Thread _ClientThread;

        /// <summary>
        /// Connection endpoint.
        /// </summary>
        private IPEndPoint _EndPoint;

        protected NetworkSocketIOHelper _IOHelper = new NetworkSocketIOHelper( 0 );

        /// <summary>
        /// Holds the current request ID.
        /// </summary>
        protected int _CurrentRequestID = 0;

        /// <summary>
        /// RPC sync object.
        /// </summary>
        protected object _SyncRPC = new object( );

        /// <summary>
        /// Holds the current synchronized request ID.
        /// </summary>
        protected int _SyncRPCRequestID = 0;

        /// <summary>
        /// Event raised when RPC response is received.
        /// </summary>
        protected AutoResetEvent _EvtReplyReceived = new AutoResetEvent( false );

        /// <summary>
        /// Holds reply message for synchronized RPC.
        /// </summary>
        protected RPCMsgBase _RPCReply = null;

        #endregion

        #region Constructors and Destructors

        public NetworkClient( )
        {
        }
        /// <summary>
        /// Start method for the client.
        /// </summary>
        /// <param name="endPoint">IP endpoint on the remote system</param>
        /// <param name="autoReconnect">True for auto re-connect</param>
        public void Start( IPEndPoint endPoint, bool autoReconnect )
        {
            if (_Started == false)
            {
                if (endPoint == null)
                    throw new ArcException( "Invalid IP Address/port" );
                if (string.IsNullOrEmpty( _Host ))
                    _Host = endPoint.Address.ToString( );
                if (_IPPort == 0)
                    _IPPort = endPoint.Port;
                _AutoReconnect = autoReconnect;
                _EndPoint = endPoint;
                _EvtStop.Reset( );
                _ClientThread = new Thread( new ThreadStart( ClientThread ) );
                _ClientThread.Name = "NetworkClient main thread";
                _ClientThread.Start( );
                _Started = true;
            }
        }

        /// <summary>
        /// Start method for the client.
        /// </summary>
        /// <param name="host">IP address to connect. Must not be null.</param>
        /// <param name="IPPort">Port to connect. Must be > 0</param>
        /// <param name="autoReconnect">True for auto re-connect</param>
        public void Start( string host, int IPPort, bool autoReconnect )
        {
            if (_Started == false)
            {
                IPEndPoint endPoint = NetworkSocketIOHelper.GetIPV4EndPoint( host, IPPort );
                if (endPoint == null)
                    throw new ArcException( "Invalid IP Address/port" );
                _Host = host;
                _IPPort = IPPort;
                Start( endPoint, autoReconnect );
            }
        }

        /// <summary>
        /// Public method to stop the client.
        /// </summary>
        public void Stop( )
        {
            if (_Started == true)
            {
                _EvtStop.Set( );
                _ClientThread.Join( 30000 );
                _Started = false;
            }
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        public void Dispose( )
        {
            Dispose( true /*disposing*/);
            GC.SuppressFinalize( this );
        }

        protected virtual void Dispose( bool disposing )
        {
            if (disposing)
            {
                // Release the managed resources you added in this derived class here.    
                if (_EvtReplyReceived != null)
                    _EvtReplyReceived.Close( );
                if (_EvtStop != null)
                    _EvtStop.Close( );
                if (m_ClientSocket != null)
                    m_ClientSocket.Close( );
                if (_IOHelper != null)
                    _IOHelper.Dispose( );
            }
        }
        #endregion

        #region OnNetworkConnectionStateChanged

        /// <summary>
        /// Event raised when the connection changes.
        /// </summary>
        public event EventHandler<NetworkConnectionStateChangedEventArgs>
            OnConnectionStateChanged;

        /// <summary>
        /// Fire event when the connection state changes.
        /// </summary>
        /// <param name="connected">New connection state</param>
        protected virtual void FireNetworkConnectionStateChanged( bool connected )
        {
            if (OnConnectionStateChanged != null)
            {
                try
                {
                    OnConnectionStateChanged( this,
                      new NetworkConnectionStateChangedEventArgs( connected ) );
                }
                catch (Exception ex)
                {
                    Debug.WriteLine( DateTime.Now.ToLongTimeString()+
                        " : NetworkClient.FireNetworkConnectionStateChanged exception : " + ex.Message );
                }
            }
        }

        /// <summary>
        /// Change the state of the connection.
        /// </summary>
        /// <param name="connected">New connection state</param>
        protected void ChangeConnectionState( bool connected )
        {
            if (connected != _Connected)
            {
                _Connected = connected;
                FireNetworkConnectionStateChanged( connected );
            }
        }

        #endregion

        #region Receive and send

        /// <summary>
        /// Callback for receive.
        /// </summary>
        /// <param name="ar">The async context</param>
        protected void ReceiveCallback( IAsyncResult ar )
        {
            try
            {
                Socket socketHandler = ar.AsyncState as Socket;
                if (socketHandler != null)
                {
                    int bytesRead = socketHandler.EndReceive( ar );
                    if (bytesRead > 0)
                    {
                        byte[] buffer = _IOHelper.GetReceiveBuffer( );
                        while (_IOHelper.ProcessBuffer( buffer, bytesRead, socketHandler ))
                        {
                            buffer = null;
                            bytesRead = 0;
                        }
                        socketHandler.BeginReceive(
                            _IOHelper.GetReceiveBuffer( ),
                            0,
                            NetworkSocketIOHelper.ReceiveBufferSize,
                            SocketFlags.None,
                            new AsyncCallback( ReceiveCallback ),
                            socketHandler );
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Client Thread

        /// <summary>
        /// Main thread method for the client.
        /// </summary>
        protected void ClientThread( )
        {
            bool started = true;
            bool connected = true;
            WaitHandle[] waits = new WaitHandle[]{
        _EvtStop,
        _IOHelper.ObjectToSendQueue.ItemQueuedEvent,
        _IOHelper.ReceivedObjectQueue.ItemQueuedEvent };

            ChangeConnectionState( false );
            DateTime timeStamp = DateTime.Now.AddMilliseconds( _InactivityTimeout );
            try
            {
                while (started)
                {
#if DEBUG
                    Debug.WriteLine(DateTime.Now.ToLongTimeString()+" NetworkClient: Create Socket");
#endif
                    m_ClientSocket = new Socket(
                        AddressFamily.InterNetwork,
                        SocketType.Stream,
                        ProtocolType.Tcp );
                    try
                    {
                        // Connect to the remote endpoint.
                        bool negotiated = false;
                        m_ClientSocket.Connect( _EndPoint );
                        connected = true;
                        m_ClientSocket.NoDelay = true;

                        m_ClientSocket.BeginReceive(
                            _IOHelper.GetReceiveBuffer( ),
                            0,
                            NetworkSocketIOHelper.ReceiveBufferSize,
                            SocketFlags.None,
                            new AsyncCallback( ReceiveCallback ),
                            m_ClientSocket );

                        while (connected)
                        {
                            int waitResult = WaitHandle.WaitAny( waits, 200, false );
                            if (waitResult == WaitHandle.WaitTimeout)
                                waitResult = -1;
                            if ((m_ClientSocket.Connected == false) ||
                                (m_ClientSocket.LocalEndPoint.ToString( ).IndexOf(
                                    "0.0.0.0", StringComparison.InvariantCultureIgnoreCase ) == 0))
                            {
                                connected = false;
                                continue;
                            }

                            // event from the thread's client agent
                            if (waitResult == 0)
                            {
                                _IOHelper.SendControlCommand( new NetworkCmdClientDisconnect( ), m_ClientSocket );
                                started = false;
                                connected = false;
                                Thread.Sleep( 200 );
                            }
                            // client sent: event from the thread's data-to-send queue               
                            if ((waitResult == 1) || (waitResult == -1))
                            {
                                if (negotiated)
                                {
                                    if (_IOHelper.ObjectToSendQueue.Count > 0)
                                    {
                                        lock (_IOHelper.ObjectToSendQueue.SyncRoot)
                                        {
                                            bool keepGoing = true;
                                            while ((_IOHelper.ObjectToSendQueue.Count > 0) & keepGoing)
                                            {
                                                byte[] buffer = _IOHelper.ObjectToSendQueue.Peek( );
                                                if (keepGoing = _IOHelper.SendBuffer( buffer, m_ClientSocket ))
                                                {
                                                    _IOHelper.ObjectToSendQueue.Dequeue( );
                                                    timeStamp = DateTime.Now.AddMilliseconds( _InactivityTimeout );
                                                }
                                            }
                                        }
                                    }
                                }
                                if (waitResult == 1)
                                    _IOHelper.ObjectToSendQueue.ItemQueuedEvent.Reset( );
                                else if (DateTime.Compare( DateTime.Now, timeStamp ) > 0)
                                {
                                    _IOHelper.SendControlCommand( new NetworkCmdKeepAlive( ), m_ClientSocket );
                                    timeStamp = DateTime.Now.AddMilliseconds( _InactivityTimeout );
                                }
                            }
                            // client received: event from the thread's receive-queue
                            if ((waitResult == 2) || (waitResult == -1))
                            {
                                while (_IOHelper.ReceivedObjectQueue.Count > 0)
                                {
                                    object u = _IOHelper.ReceivedObjectQueue.Dequeue( );
                                    if (negotiated == false)
                                    {
                                        if ((u is NetworkMsgConnectionRefused) ||
                                          (u is NetworkMsgConnectionClosing))
                                        {
                                            connected = false;
                                            started = _AutoReconnect;
                                            FireNetworkObjectReceived(
                                                new NetworkObjectReceivedEventArgs( _IOHelper.ClientId, u ) );
                                        }
                                        else if (u is NetworkMsgHello)
                                        {
                                            _IOHelper.SendControlCommand( new NetworkCmdHello( _IOHelper.ClientId ), m_ClientSocket );
                                            negotiated = true;
                                            ChangeConnectionState( true );
                                            FireNetworkObjectReceived(
                                                new NetworkObjectReceivedEventArgs( _IOHelper.ClientId, u ) );
                                        }
                                    }
                                    else
                                    {
                                        if ((u is NetworkMsgConnectionRefused) ||
                                          (u is NetworkMsgConnectionClosing))
                                        {
                                            connected = false;
                                            started = _AutoReconnect;
                                        }
                                        if (u is NetworkRPCMsg)
                                        {
                                            NetworkRPCMsg msg = u as NetworkRPCMsg;
                                            if (msg.RequestID == _SyncRPCRequestID)
                                            {
                                                // Client is waiting for a RPC reply
                                                _RPCReply = msg.Msg;
                                                _EvtReplyReceived.Set( );
                                            }
                                        }
                                        else if ((u is NetworkMsgKeepAlive) == false)
                                            FireNetworkObjectReceived(
                                                new NetworkObjectReceivedEventArgs( _IOHelper.ClientId, u ) );
                                    }
                                }
                                if (waitResult == 2)
                                    _IOHelper.ReceivedObjectQueue.ItemQueuedEvent.Reset( );
                            }  // End of inner waitResult switch
                        }
                    }
                    catch (Exception)
                    {
                        Debug.WriteLine(DateTime.Now.ToLongTimeString()+" NetworkClient: socket exception");
                    }
                    finally
                    {
                        try
                        {
                            if (m_ClientSocket.Connected)
                                m_ClientSocket.Shutdown( SocketShutdown.Both );
                        }
                        catch { }
                        try
                        {
                            m_ClientSocket.Close( );
                        }
                        catch (Exception)
                        {

                        }
                        m_ClientSocket = null;


                        ChangeConnectionState( false );
                        // Release any caller waiting for an RPC reply on this connection
                        _RPCReply = null;
                        _EvtReplyReceived.Set( );
                        if (_EvtStop.WaitOne( 0, false ) || (_AutoReconnect == false))
                        {
                            started = false;
                            connected = false;
                        }

#if DEBUG
                        Debug.WriteLine(DateTime.Now.ToLongTimeString()+" NetworkClient: Socket shutting down");
#endif
                    }

                    if (started)
                        Thread.Sleep( 2000 ); // retry in 2 seconds
                }
            }
            catch (Exception ex)
            {
                string liMessageToEventLog = "NetworkClient ClientThread " + _EndPoint.Port.ToString( CultureInfo.InvariantCulture ) +
                                 " Source : " + ex.Source + " Message :" + ex.Message +
                                 " Type :" + ex.GetType( ) + " Trace :" + ex.StackTrace;
                EventLogManager.WriteEntry( liMessageToEventLog, EventLogEntryType.Error );
            }
            _Started = false;
#if DEBUG
            Debug.WriteLine(DateTime.Now.ToLongTimeString()+" NetworkClient: Client thread close");
#endif
        }

        #endregion

        #region Send and receive objects

        /// <summary>
        /// Send a remote procedure call over interal sockets.
        /// </summary>
        /// <param name="requestMsg">Input on remote system</param>
        /// <param name="timeoutMs">Timeout in milliseconds</param>
        /// <param name="responseMsg">Output on remote system</param>
        /// <returns>Result of synchronous RPC call</returns>
        public ESynchronousRPC SendRPC( RPCMsgBase requestMsg, int timeoutMs, out RPCMsgBase responseMsg )
        {
            lock (_SyncRPC)
            {
                responseMsg = null;
                ESynchronousRPC rpcResult = ESynchronousRPC.SendFailed;

                _SyncRPCRequestID = _CurrentRequestID;
                _RPCReply = null;
                _EvtReplyReceived.Reset( );

                bool sent = _IOHelper.SendRPC(
                    new NetworkRPCMsg( _CurrentRequestID, requestMsg ),
                    m_ClientSocket );
                if (!sent)
                {
                    rpcResult = ESynchronousRPC.SendFailed;
                }
                else
                {
                    _CurrentRequestID++;
                    if (_CurrentRequestID >= 0x7F00000)
                        _CurrentRequestID = 0;

                    if (_EvtReplyReceived.WaitOne( timeoutMs, false ))
                    {
                        if (_RPCReply == null)
                        {
                            rpcResult = ESynchronousRPC.SendFailed;
                        }
                        else if (_RPCReply.RPCType == RPCTypeEnum.Reply)
                        {
                            responseMsg = _RPCReply;
                            rpcResult = ESynchronousRPC.ReplyReceived;
                        }
                        else
                        {
                            rpcResult = ESynchronousRPC.ServerError;
                        }
                    }
                    else
                    {
                        rpcResult = ESynchronousRPC.Timeout;
                    }
                }
                return rpcResult;
            }
        }

        /// <summary>
        /// Send an object to the server using queue.
        /// </summary>
        /// <param name="obj">Object to send. Must be serializable.</param>
        /// <returns>True if successful</returns>
        public bool SendObject( object obj )
        {
            byte[] buffer = NetworkSocketIOHelper.SerializeObject( obj );
            if (buffer != null)
            {
                _IOHelper.ObjectToSendQueue.Enqueue( buffer );
                return true;
            }
            return false;
        }

        #endregion

        #region OnNetworkObjectReceived

        /// <summary>
        /// Event raised when the client has received a data object from the server.
        /// </summary>
        public event EventHandler<NetworkObjectReceivedEventArgs>
            OnNetworkObjectReceived;

        /// <summary>
        /// Fire event when the client has received a data object from the server.
        /// </summary>
        /// <param name="e"></param>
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
                    Debug.WriteLine( DateTime.Now.ToLongTimeString()+
                        " : NetworkClient.FireNetworkObjectReceived exception : " + ex.Message );
                }
            }
        }
        #endregion
    }
    #region ClientConnection Class

    /// <summary>
    /// Encapsulate a remote client connection.
    /// </summary>
    public class ClientConnection
    {
        /// <summary>
        /// Seconds to prevent the reuse of ClientId.
        /// </summary>
        public const double ConnectionHoldingTime = 60;
        /// <summary>
        /// Each client connection has an identifier. Zero is server.
        /// </summary>
        internal uint _ClientId = 0;
        /// <summary>
        /// Each client connection has an identifier. Zero is server.
        /// </summary>
        public uint ClientId
        {
            get { return _ClientId; }
        }

        internal Socket _Handler = null;
        /// <summary>
        /// Connected socket.
        /// </summary>
        public Socket Handler
        {
            get { return _Handler; }
        }

        internal NetworkSocketIOHelper _IOHelper = null;

        internal bool _Disabled = false;
        internal DateTime _DisableTime = DateTime.MinValue;

        internal object _Sync = new object( );
    }
    #endregion

    #region ObjectWaitingForAck Class
    /// <summary>
    /// A struct of object with serialization and time stamp.
    /// </summary>
    internal class ObjectWaitingForAck
    {
        internal byte[] Obj;
        internal DateTime Timestamp = DateTime.Now;

        internal ObjectWaitingForAck( byte[] obj )
        {
            Obj = obj;
        }
    }
    #endregion
}
