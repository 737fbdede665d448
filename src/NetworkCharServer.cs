/*
 * Runs a multi-client TCP server whose messages are text tags, each ending in an end marker. A
 * thread of its own binds the port, posts one accept at a time and waits for either the stop
 * signal or the accept callback. Each accepted socket is then handled for its whole life on that
 * callback's thread: it sweeps stale clients, registers the new one under an id and loops over a
 * stop event, its send queue, its receive queue and a closed event. A receive callback chain
 * passes incoming bytes to a per-client helper and drops the client when the socket fails or
 * closes. Reader messages are turned into tag strings and queued per client, while the client
 * dictionary, its lock object and an interlocked connection counter are the state all these
 * threads share.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using System.Text;


namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// !!! Implements the char based protocol for network communication ( XML-Tags each terminated by the "\t" marker)
    /// 
    /// The NetworkCharServer class is a multi-client network server that communicates with messages partial using XML.
    /// Each XML message is terminated by the "\t" marker. For example:
    /// <msg><name type="n">CONNECTED</name></msg>\t
    /// 
    /// This class was modelled to the NetworkServer class. Means that you can use the same methods of this class as for NetworkServer
    /// The BroadcastObject method only forwards reader messages. You have to use SendObject -method to send custom messages.
    /// </summary>
    public class NetworkCharServer : IDisposable
    {
        #region Fields

        protected int _IPPort;
        protected bool _IsSingleClient;
        /// <summary>
        /// When null or empty, every reader message built in ProcessReaderMessage carries an rU
        /// attribute with the unit name; otherwise that attribute is left out. The value is also
        /// handed to each client's IO helper.
        /// </summary>
        protected String _UnitDefault = null;

        /// <summary>
        /// Count of registered connections, changed only through Interlocked. Each closed socket is
        /// meant to be counted off exactly once, by whichever code path set its handler to null.
        /// </summary>
        protected int _Connections;
        /// <summary>
        /// Set when a client is added to an empty dictionary, or when a hello renames a connection
        /// while the dictionary is otherwise empty; it is not cleared when that client leaves.
        /// </summary>
        protected uint _FirstClientId;

        protected bool _Started;
        protected Thread _ServerThread;
        /// <summary>
        /// When true, every newly accepted connection closes and removes all existing clients that
        /// still have a socket, before the new one is answered.
        /// </summary>
        protected bool _kill = true;

        /// <summary>
        /// Index 0 in both wait arrays, so WaitAny reports it ahead of any other signalled handle;
        /// Start resets it and Stop sets it.
        /// </summary>
        protected ManualResetEvent _EvtServerStop = new ManualResetEvent(false);
        /// <summary>
        /// Set by the accept callback as its first step, which lets the server thread post the next
        /// accept while the callback goes on serving its client.
        /// </summary>
        protected ManualResetEvent _EventAcceptDone = new ManualResetEvent(false);

        /// <summary>
        /// Keyed by the current client id, which a hello message can change; all reads and writes
        /// happen under _ClientsSync.
        /// </summary>
        internal Dictionary<uint, ClientCharConnection> _Clients = new Dictionary<uint, ClientCharConnection>();
        internal object _ClientsSync = new Object();

        #endregion

        #region Properties

        public Int32 IPPort
        {
            get { return _IPPort; }
        }

        public bool IsSingleClient
        {
            get { return _IsSingleClient; }
        }

        /// <summary>
        /// Reads the counter without a lock, so the result reflects the last completed increment or
        /// decrement.
        /// </summary>
        public bool Connected
        {
            get
            {
                return (_Connections > 0);
            }
        }

        public UInt32 FirstClientId
        {
            get { return _FirstClientId; }
        }

        #endregion

        #region CTOR

        /// <summary>
        /// Private Ctor not used
        /// </summary>
        private NetworkCharServer()
        {
        }

        /// <summary>
        /// CTOR for ServerObject
        /// </summary>
        /// <param name="IPPort">PORT on which the server listen for incoming connections</param>
        /// <param name="singleClient">true to allow just 1 connection</param>
        public NetworkCharServer(int IPPort, bool singleClient, String unitDefault, bool kill)
        {
            _IPPort = IPPort;
            _IsSingleClient = singleClient;
            _UnitDefault = unitDefault;
            _kill = kill;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gets the clients in the form of a dictionary, whereby the client id is used as a key
        /// </summary>
        public Dictionary<UInt32, ClientCharConnection> Clients
        {
            // Returns the live dictionary, not a copy; the server changes it from socket callback
            // threads under ClientsSync, so callers lock ClientsSync while enumerating it.
            get
            {
                return _Clients;
            }
        }

        /// <summary>
        /// Gets the object which is used as lock target for threadsafe client access
        /// </summary>
        public object ClientsSync
        {
            get { return _ClientsSync; }
        }

        /// <summary>
        /// Called to start the server
        /// </summary>
        public void Start()
        {
            // A second Start while running does nothing. After Stop has cleared the flag, a new
            // server thread is created.
            if (!_Started)
            {
                // Clears a stop signal left over from an earlier Stop, which would otherwise end
                // the new thread's loop at once.
                _EvtServerStop.Reset();
                _ServerThread = new Thread(ServerThread);
                _ServerThread.Name = "NetworkServer main thread";
                _ServerThread.Start();

                _Started = true;
            }
        }

        /// <summary>
        /// Called to stop the server
        /// </summary>
        public void Stop()
        {
            if (_Started && _ServerThread.IsAlive)
            {
                _EvtServerStop.Set();
                // Waits at most 30 seconds for the server thread to leave its loops; _Started is
                // cleared afterwards whether or not it has finished.
                _ServerThread.Join(30000);
            }

            _Started = false;
        }

        /// <summary>
        /// Triggered when a client connects or disconnects
        /// </summary>
        public event EventHandler<NetworkConnectionStateChangedEventArgs> OnConnectionStateChanged;

        /// <summary>
        /// Triggers OnConnectionStateChanged event, if any client is connected or is disconnected
        /// </summary>
        protected virtual void FireNetworkConnectionStateChanged(bool connected)
        {
            // Raised on whichever socket callback thread changed the count, so handlers run there
            // and not on the caller of Start.
            if (OnConnectionStateChanged != null)
                OnConnectionStateChanged(this, new NetworkConnectionStateChangedEventArgs(connected));
        }

        /// <summary>
        /// Called to retrieve any data from the specified socket
        /// </summary>
        protected void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                // The connection object passed to BeginReceive; it carries the socket, the IO
                // helper, the id and the closed event.
                ClientCharConnection state = ar.AsyncState as ClientCharConnection;

                // Holding the connection's lock for the whole callback orders it against the
                // sweeps and the hello takeover, which close the same socket under the same lock.
                lock (state._Sync)
                {
                    if (state._Handler != null)
                    {

                        try
                        {
                            int read;
                            if (state.Handler.LocalEndPoint.ToString().IndexOf("0.0.0.0", StringComparison.InvariantCultureIgnoreCase) == 0 || !state.Handler.Connected)
                            {
                                try
                                {
                                    lock (_ClientsSync)
                                    {
                                        _Clients.Remove(state._ClientId);
                                    }
                                    // Monitor locks are re-entrant on the same thread, so this
                                    // inner lock on the already held _Sync does not block.
                                    lock (state._Sync)
                                    {
                                        if (state._Handler.Connected) state._Handler.Shutdown(SocketShutdown.Both);
                                        state._Handler.Close();
                                        state._Handler = null;
                                    }
                                    Interlocked.Decrement(ref _Connections);
                                    FireNetworkConnectionStateChanged(_Connections > 0);

                                    NetworkCmdClientDisconnect msg = new NetworkCmdClientDisconnect();
                                    FireNetworkObjectReceived(new NetworkObjectReceivedEventArgs(state._ClientId, msg));
                                }
                                catch (Exception) { }
                            }

                            // If the branch above has dropped the client, this call throws on the
                            // null handler, and the catch's own cleanup then fails on it as well
                            // and is swallowed, so the drop is reported only once.
                            read = state._Handler.EndReceive(ar);

                            // Bytes go to the helper, which splits them into objects and queues
                            // them; the next BeginReceive is posted only after that, so each
                            // connection has at most one receive pending at a time.
                            if (read > 0)
                            {
                                byte[] tmp = state._IOHelper.GetReceiveBuffer();
                                state._IOHelper.ProcessBufferChar(tmp, read, state._Handler);

                                state._Handler.BeginReceive(state._IOHelper.GetReceiveBuffer(), 0, NetworkSocketIOHelper.ReceiveBufferSize, SocketFlags.None, ReceiveCallback, state);
                            }
                            else
                            {
                                // The client closed the link: the catch below drops it as on a lost link.
                                throw new SocketException((int)SocketError.Shutdown);
                            }
                        }
                        catch (Exception)
                        {
                            // inner error!
                            // remove client and client => connection lost without any warning

                            try
                            {
                                // Same teardown as the lost-socket branch: unregister, close and
                                // null the socket, count off, raise the state event and report a
                                // disconnect object for this id.
                                lock (_ClientsSync)
                                {
                                    _Clients.Remove(state._ClientId);
                                }
                                lock (state._Sync)
                                {
                                    if (state._Handler.Connected) state._Handler.Shutdown(SocketShutdown.Both);
                                    state._Handler.Close();
                                    state._Handler = null;
                                }
                                Interlocked.Decrement(ref _Connections);
                                FireNetworkConnectionStateChanged(_Connections > 0);

                                NetworkCmdClientDisconnect msg = new NetworkCmdClientDisconnect();
                                FireNetworkObjectReceived(new NetworkObjectReceivedEventArgs(state._ClientId, msg));

                            }
                            catch (Exception) { }
                        }
                    }
                    // A dropped client's loop in ClientConnectionHandler ends as well.
                    if (state._Handler == null) state._Closed.Set();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Connection Handler called from any thread when a new client connects
        /// </summary>
        protected void ClientConnectionHandler(IAsyncResult ar)
        {

            // This method runs once per accepted socket and does not return until that client's
            // loop ends, so each connected client occupies one callback thread.
            Boolean listening = true;
            // The pending accept also completes when the server stops, and by then Dispose may
            // have closed the event.
            try { _EventAcceptDone.Set(); }
            catch (ObjectDisposedException) { return; }

            Socket listener;
            // The accept was posted with the listening socket as its state, so handler is the
            // listener and listener below becomes the accepted socket.
            Socket handler = ar.AsyncState as Socket;


            ClientCharConnection state = new ClientCharConnection();
            // A fresh id from the shared helper; a later hello from the client may replace it with
            // an id of the client's choosing.
            state._ClientId = NetworkSocketIOHelper.GetNewClientID();
            state._IOHelper = new NetworkSocketIOHelper(state._ClientId);

            state._IOHelper.UnitDefault = _UnitDefault;

            try
            {
                // Throws when the listening socket was closed by Stop; the catch at the end of
                // this block then returns without registering anything.
                listener = handler.EndAccept(ar);
                if (listener == null) return;

                state._Handler = listener;

                // prüfen, ob alle bisher verbundenen Sockets noch senden können. z.B. wenn die IP-Adresse gewechselt wurde

                byte[] test;


                // The sweep works on a copy so the dictionary lock is not held across sends and
                // sleeps.
                List<ClientCharConnection> clientsSnapshot;
                lock (_ClientsSync)
                {
                    clientsSnapshot = new List<ClientCharConnection>(_Clients.Values);
                }

                // One slot per existing client, filled from index 0 only for clients that are
                // dropped; untouched slots stay 0 and mark the end, so a client whose id is 0 is
                // never removed here.
                uint[] toRemoveId = new uint[clientsSnapshot.Count];

                Boolean remove = false;
                int z = 0;
                foreach (ClientCharConnection myKey in clientsSnapshot)
                {
                    if (myKey._Handler == null) continue;
                    remove = false;

                    if (_kill == true)
                    {
                        toRemoveId[z] = myKey.ClientId;
                        remove = true;
                    }
                    else
                    {
                        // schon ein fehlerhafter Socket
                        if (myKey.Handler.LocalEndPoint.ToString().IndexOf("0.0.0.0", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            toRemoveId[z] = myKey.ClientId;
                            remove = true;
                        }

                        //kein verbundener Socket
                        if (!myKey.Handler.Connected)
                        {
                            remove = true;
                            toRemoveId[z] = myKey.ClientId;
                        }

                        // erster Pakettest
                        if (remove == false)
                        {
                            bool testSend = false;

                            try
                            {
                                // The literal ends in a backslash followed by the letter t, as do
                                // the REFUSED, CONNECTED and reader messages built below.
                                test = System.Text.Encoding.ASCII.GetBytes("<msg><name type=\"t\">TEST</name></msg>\\t");
                                if (test != null)
                                {
                                    // The 100 ms send timeout stays on that client's socket after
                                    // the test, and also applies to its later queued sends.
                                    myKey._Handler.SendTimeout = 100;
                                    testSend = myKey._IOHelper.SendBufferChar(test, myKey._Handler, false);
                                    if (testSend == false)
                                    {
                                        remove = true;
                                        toRemoveId[z] = myKey.ClientId;
                                    }

                                    //zweiter Pakettest
                                    Thread.Sleep(500);
                                    // Re-checked after a 500 ms pause per surviving client, so
                                    // with four healthy clients the newcomer waits about two
                                    // seconds before it is answered.
                                    if (myKey.Handler.LocalEndPoint.ToString().IndexOf("0.0.0.0", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        remove = true;
                                        toRemoveId[z] = myKey.ClientId;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                remove = true;
                                toRemoveId[z] = myKey.ClientId;
                            }
                        }
                    }

                    if (remove == true)
                    {
                        // z advances only for a dropped client, which keeps the filled slots
                        // contiguous from index 0.
                        z++;
                        try
                        {
                            lock (myKey._Sync)
                            {
                                // Setting the handler to null here makes this client's pending
                                // receive callback skip its own teardown and set _Closed, which
                                // ends that client's loop without counting it off again.
                                if (myKey._Handler.Connected) myKey._Handler.Shutdown(SocketShutdown.Both);
                                myKey._Handler.Close();
                                myKey._Handler = null;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                }
                // if any clients disconnected. remove them from Client array
                foreach (uint id in toRemoveId)
                {
                    // Zero marks a slot that was never filled.
                    if (id == 0)
                    {
                        continue;
                    }

                    lock (_ClientsSync)
                    {
                        _Clients.Remove(id);
                    }
                    // The counter is lowered here for each swept client, since the sweep is the
                    // path that closed its socket.
                    Interlocked.Decrement(ref _Connections);
                    FireNetworkConnectionStateChanged(_Connections > 0);

                    NetworkCmdClientDisconnect msg = new NetworkCmdClientDisconnect();
                    FireNetworkObjectReceived(new NetworkObjectReceivedEventArgs(id, msg));
                }

                // refuse the new connection if only a single client is allowed and another client is still connected
                if ((_IsSingleClient && _Clients.Count > 0 && state._Handler.LocalEndPoint.ToString().IndexOf("0.0.0.0", StringComparison.InvariantCultureIgnoreCase) != 0) || ar.CompletedSynchronously)
                {
                    // Port ist durch einen andere Client besetzt. Sende die entsprechende Meldung an den Neuen und beende danach die Verbindung
                    // den ersten Client ignoriert man vollständig (die Verbindung wird nicht beendet) 
                    test = System.Text.Encoding.ASCII.GetBytes("<msg><name type=\"n\">REFUSED</name></msg>\\t");
                    // Reached when single-client mode still finds a registered client after the
                    // sweep, or when the accept completed synchronously. With _kill set, every
                    // client with a live socket was just dropped, so only entries without a socket
                    // can still count.
                    if (test != null)
                    {
                        state._IOHelper.SendBufferChar(test, state._Handler, false);
                    }

                    // After a one-second pause the new socket is closed and never registered, so
                    // no id, counter change or event is produced for it.
                    Thread.Sleep(1000);
                    listener.Shutdown(SocketShutdown.Both);
                    listener.Close();
                    return;
                }
                // Any failure up to here returns without registering the client and without
                // closing the accepted socket.
                test = System.Text.Encoding.ASCII.GetBytes("<msg><name type=\"n\">CONNECTED</name></msg>\\t");
                if (test != null)
                {
                    state._IOHelper.SendBufferChar(test, state._Handler, false);
                }
            }
            catch
            {
                // treat exception as disconnected server
                return;
            }

            try
            {
                try
                {
                    // Verbinden
                    lock (_ClientsSync)
                    {
                        // An empty dictionary makes this connection the first client.
                        if (_Clients.Count <= 0) _FirstClientId = state._ClientId;
                        _Clients.Add(state._ClientId, state);
                    }
                    Interlocked.Increment(ref _Connections);
                    FireNetworkConnectionStateChanged(_Connections > 0);

                    // und nun das Client-Handle beginnen
                    listener.NoDelay = true;
                    // Starts the receive chain that ReceiveCallback keeps going; data arriving
                    // from now on lands in the helper's receive queue and signals index 2.
                    listener.BeginReceive(state._IOHelper.GetReceiveBuffer(), 0, NetworkSocketIOHelper.ReceiveBufferSize, SocketFlags.None, ReceiveCallback, state);

                    // Order matters, because WaitAny returns the lowest signalled index: stop wins
                    // over sending, sending over received data, and received data over the closed
                    // signal.
                    WaitHandle[] evts = new WaitHandle[] { _EvtServerStop, state._IOHelper.ObjectToSendQueue.ItemQueuedEvent, state._IOHelper.ReceivedObjectQueue.ItemQueuedEvent, state._Closed };

                    while (listening)
                    {
                        switch (WaitHandle.WaitAny(evts))
                        {
                            case 0:	// die Serverthread soll beendet werden
                                listening = false;
                                Thread.Sleep(100);
                                break;

                            case 1: // es ist wenigsten ein Element in der SendQueue angekommen.
                                // Sends queued byte arrays in order. An item leaves the queue only
                                // after SendBufferChar reports success, so a failed item stays at
                                // the head and is tried again.
                                lock (state._IOHelper.ObjectToSendQueue.SyncRoot)
                                {
                                    bool success = true;
                                    while (state._IOHelper.ObjectToSendQueue.Count > 0 & success)
                                    {
                                        byte[] btd = (byte[])state._IOHelper.ObjectToSendQueue.Peek();
                                        // Assignment inside the condition: a failed send ends the
                                        // inner loop with success false.
                                        if (success = state._IOHelper.SendBufferChar(btd, state._Handler, false))
                                        {
                                            state._IOHelper.ObjectToSendQueue.Dequeue();
                                        }
                                    }

                                    // The queued event is reset only once the queue is empty;
                                    // after a failure it stays set, so WaitAny returns 1 again and
                                    // the send is retried about every 100 ms.
                                    if (success)
                                    {
                                        state._IOHelper.ObjectToSendQueue.ItemQueuedEvent.Reset();
                                    }
                                    else
                                    {
                                        Thread.Sleep(100);
                                    }
                                }
                                break;

                            case 2: // ein Empfangspaket ist angekommen
                                // Paket wird an das Anwendungsprogramm weitergeleitet

                                lock (state._IOHelper.ReceivedObjectQueue.SyncRoot)
                                {
                                    // Drains every queued object in one pass, then resets the
                                    // event while still holding the queue lock.
                                    while (state._IOHelper.ReceivedObjectQueue.Count > 0)
                                    {
                                        Object obj = state._IOHelper.ReceivedObjectQueue.Dequeue();
                                        if (obj is NetworkCmdHello)
                                        {

                                            // ist bereits ein Objekt mit dieser ID vorhanden so übernehmen wir diesen und löschen den alten
                                            ClientCharConnection replaced = null;
                                            lock (_ClientsSync)
                                            {
                                                // Renaming example: connection 7 sends hello with id
                                                // 3 while connection 3 exists. Entry 3 is removed
                                                // and remembered, entry 7 is removed, and this
                                                // connection is added again as 3. A hello carrying
                                                // the current id changes nothing.
                                                uint tmpClientId = (obj as NetworkCmdHello).ClientId;
                                                if (tmpClientId != state._ClientId)
                                                {
                                                    if (_Clients.TryGetValue(tmpClientId, out replaced))
                                                    {
                                                        _Clients.Remove(tmpClientId);
                                                    }

                                                    _Clients.Remove(state._ClientId);
                                                    state._ClientId = tmpClientId;

                                                    if (_Clients.Count <= 0) _FirstClientId = tmpClientId;

                                                    state._IOHelper.ClientId = tmpClientId;
                                                    state._IOHelper.UnitDefault = _UnitDefault;
                                                    _Clients.Add(state._ClientId, state);
                                                }
                                            }
                                            // The old connection is closed too, so that its loop ends.
                                            if (replaced != null)
                                            {
                                                // Closing the old socket makes its receive callback
                                                // find a null handler and set its _Closed, so its
                                                // loop ends. Its finally then neither removes entry
                                                // 3, which now belongs to this connection, nor
                                                // counts off again.
                                                lock (replaced._Sync)
                                                {
                                                    if (replaced._Handler != null)
                                                    {
                                                        if (replaced._Handler.Connected) replaced._Handler.Shutdown(SocketShutdown.Both);
                                                        replaced._Handler.Close();
                                                        replaced._Handler = null;
                                                        Interlocked.Decrement(ref _Connections);
                                                    }
                                                }
                                            }
                                        }
                                        else if (obj is NetworkCmdClientDisconnect)
                                        {
                                            // Beenden des Client-Controller signalisiert, dass
                                            // eine Disconnect Anforderung vom Client bestätigt wurde.
                                            listening = false;
                                        }

                                        // Object anwendungsspezifisch parsen
                                        FireNetworkObjectReceived(new NetworkObjectReceivedEventArgs(state._ClientId, obj));
                                    }

                                    // Done inside the queue lock, after the queue has been
                                    // emptied.
                                    state._IOHelper.ReceivedObjectQueue.ItemQueuedEvent.Reset();
                                }

                                break;

                            case 3: // the client is gone: its socket was closed and dropped
                                // Set by ReceiveCallback once the socket has been closed and
                                // nulled elsewhere.
                                listening = false;
                                break;
                        } // switch
                    } // while
                }
                catch
                {

                }
            }
            finally
            {
                // Runs on every exit: stop, client disconnect, closed signal or an exception
                // swallowed above.
                lock (_ClientsSync)
                {
                    // After a hello, the id may belong to the connection that took it over.
                    ClientCharConnection registered;
                    // Removes the entry only if it still points to this connection, so a takeover
                    // by hello is not undone.
                    if (_Clients.TryGetValue(state._ClientId, out registered) && registered == state)
                        _Clients.Remove(state._ClientId);
                }
                // Whoever closes the socket counts the connection off: the receive side, another
                // connection's check or a hello may have done so already.
                bool closedHere = false;
                lock (state._Sync)
                {
                    if (state._Handler != null)
                    {
                        if (state._Handler.Connected) state._Handler.Shutdown(SocketShutdown.Both);
                        state._Handler.Close();
                        state._Handler = null;
                        closedHere = true;
                    }
                }
                // The state event is raised only when this path closed the socket; the other
                // closers report on their own.
                if (closedHere)
                {
                    Interlocked.Decrement(ref _Connections);
                    FireNetworkConnectionStateChanged(_Connections > 0);
                }
            }
        }

        /// <summary>
        /// Main thread of server - process client connections
        /// </summary>
        protected void ServerThread()
        {
            // Each outer pass creates, binds and listens on a new socket. A bind or listen failure
            // is retried about once a second until Stop or Dispose.
            bool looping = true;

            WaitHandle[] evts = new WaitHandle[] { _EvtServerStop, _EventAcceptDone };

            while (looping)
            {

                Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                try
                {
                    listener.Bind(new IPEndPoint(IPAddress.Any, _IPPort));
                    listener.Listen(0);

                    bool accepting = true;

                    while (accepting)
                    {
                        // Reset before posting, so the wait below wakes only for this accept's
                        // completion and not for an earlier one.
                        _EventAcceptDone.Reset();

                        try
                        {
                            listener.BeginAccept(ClientConnectionHandler, listener);
                        }
                        catch (Exception) { }

                        // Index 0 is the stop event; any other result means the accept completed
                        // and the next one is posted.
                        if (WaitHandle.WaitAny(evts) == 0)
                        {
                            // Stop-Event wurde gesetzt
                            accepting = false;
                            looping = false;

                            Thread.Sleep(100);
                        }
                    }
                }
                catch
                {
                    // The port may be taken: bind again after a while, unless the server stops or is disposed.
                    try { if (_EvtServerStop.WaitOne(1000)) looping = false; }
                    catch (ObjectDisposedException) { looping = false; }
                }
                finally
                {
                    try
                    {
                        // Closing the listener completes any pending accept; its callback then
                        // either finds the event closed or fails in EndAccept, and returns.
                        if (listener.Connected)
                            listener.Shutdown(SocketShutdown.Both);
                        listener.Close();
                    }
                    catch
                    {
                    }
                }

            } // while
        }
        /// <summary>
        /// Turns one reader message into zero or more protocol strings and puts them on this
        /// client's send queue; the client's own loop does the sending. Encoding.ASCII turns any
        /// non-ASCII character into '?'.
        /// </summary>
        private void ProcessReaderMessage(RFIDReaderMsgBase msg, ClientCharConnection client)
        {
            byte[] test = null;
            String stringTmp = String.Empty;
            String rNameTmp = String.Empty;

            switch (msg.MessageType)
            {
                case RFIDReaderMsgTypeEnum.ReaderUnitMsg:

                    ReaderUnitMsgBase buf = msg as ReaderUnitMsgBase;

                    switch (buf.UnitMsgType)
                    {
                        case ReaderUnitMsgTypeEnum.TagRead:

                            // Built with a leading and trailing space, so the opening tag reads
                            // like rN="r1" rU="u1" >; with a unit default it stays empty.
                            if (String.IsNullOrEmpty(_UnitDefault))
                            {
                                rNameTmp = " rU=\"" + (msg as ReaderUnitMsgTagRead).UnitName + "\" ";
                            }
                            else
                                rNameTmp = String.Empty;

                            // Tag ids come as one string joined by '|'. For example "E200:AB|E201"
                            // becomes the pieces "E200:AB" and "E201", and each becomes its own RD
                            // message.
                            string my = (msg as ReaderUnitMsgTagRead).TagID.Replace("\r\n\t\t", "");
                            string[] super = my.Split(new char[] { '|' });

                            foreach (string zez in super)
                            {
                                // The first empty piece ends the loop, so in "A||B" only A is
                                // sent, and a trailing '|' is harmless.
                                if (zez.Length == 0)
                                {
                                    break;
                                }

                                // Only a colon after the first character splits id and data; a
                                // piece such as ":X" has its colon at index 0 and is sent whole as
                                // an id.
                                if (zez.IndexOf(":", StringComparison.InvariantCultureIgnoreCase) > 0)
                                {

                                    string value = String.Empty;
                                    // A colon at the end yields empty data; otherwise the text
                                    // after the first colon is taken, with NUL characters removed.
                                    if (zez.IndexOf(":", StringComparison.InvariantCultureIgnoreCase) < zez.Length - 1)
                                    {
                                        value = zez.Substring(zez.IndexOf(":", StringComparison.InvariantCultureIgnoreCase) + 1);
                                        value = value.Replace("\0", "");
                                    }
                                    else
                                        value = "";
                                    // For "E200:AB" this yields an id of E200 and data of AB, with
                                    // the reader name in the rN attribute.
                                    test = System.Text.Encoding.ASCII.GetBytes("<msg><name type=\"n\" rN=\"" + msg.RFIDReaderName + "\"" + rNameTmp + ">RD</name><id>" + zez.Substring(0, zez.IndexOf(":", StringComparison.InvariantCultureIgnoreCase)) + "</id><Data>" + value + "</Data></msg>\\t");
                                    if (test != null)
                                    {
                                        client._IOHelper.ObjectToSendQueue.Enqueue(test);
                                    }
                                }
                                else
                                {
                                    test = System.Text.Encoding.ASCII.GetBytes("<msg><name type=\"n\" rN=\"" + msg.RFIDReaderName + "\"" + rNameTmp + ">RD</name><id>" + zez + "</id></msg>\\t");
                                    if (test != null)
                                    {
                                        client._IOHelper.ObjectToSendQueue.Enqueue(test);
                                    }
                                }


                            }

                            break;

                        case ReaderUnitMsgTypeEnum.StartRead:
                            break;

                        case ReaderUnitMsgTypeEnum.EndRead:

                            // Without a unit default, the rU attribute carries the end-read
                            // message's unit name.
                            if (String.IsNullOrEmpty(_UnitDefault))
                            {
                                rNameTmp = " rU=\"" + (msg as ReaderUnitMsgEndRead).UnitName + "\" ";
                            }

                            // Acknowledges the end of a read, with the tag count in nCnt.
                            test = System.Text.Encoding.ASCII.GetBytes("<msg><name type=\"r\" rN=\"" + msg.RFIDReaderName + "\"" + rNameTmp + " status=\"ack\">TR</name><nCnt>" + (msg as ReaderUnitMsgEndRead).Count + "</nCnt></msg>\\t");
                            if (test != null)
                            {
                                client._IOHelper.ObjectToSendQueue.Enqueue(test);
                            }

                            break;

                        case ReaderUnitMsgTypeEnum.Message:

                            if (String.IsNullOrEmpty(_UnitDefault))
                            {
                                rNameTmp = " rU=\"" + (msg as ReaderUnitMsgBase).UnitName + "\" ";
                            }

                            // Each of the three parameters is checked on its own, so a single
                            // message can queue a read failure, a write failure and a write
                            // acknowledgement.
                            stringTmp = msg.Parameters.Read("errorread");
                            if (!String.IsNullOrEmpty(stringTmp))
                            {
                                test = System.Text.Encoding.ASCII.GetBytes("<msg><name type=\"r\" rN=\"" + msg.RFIDReaderName + "\"" + rNameTmp + " status=\"fail\">TR</name><rsn>" + stringTmp + "</rsn></msg>\\t");
                                if (test != null)
                                {
                                    client._IOHelper.ObjectToSendQueue.Enqueue(test);
                                }
                            }

                            stringTmp = msg.Parameters.Read("errorwrite");
                            if (!String.IsNullOrEmpty(stringTmp))
                            {
                                test = System.Text.Encoding.ASCII.GetBytes("<msg><name type=\"r\" rN=\"" + msg.RFIDReaderName + "\"" + rNameTmp + " status=\"fail\">TDW</name><rsn>" + stringTmp + "</rsn></msg>\\t");
                                if (test != null)
                                {
                                    client._IOHelper.ObjectToSendQueue.Enqueue(test);
                                }
                            }

                            stringTmp = msg.Parameters.Read("write");
                            // Only the exact string OK produces the write acknowledgement.
                            if (stringTmp == "OK")
                            {
                                test = System.Text.Encoding.ASCII.GetBytes("<msg><name type=\"r\" rN=\"" + msg.RFIDReaderName + "\"" + rNameTmp + " status=\"ack\">TDW</name></msg>\\t");
                                if (test != null)
                                {
                                    client._IOHelper.ObjectToSendQueue.Enqueue(test);
                                }
                            }

                            break;
                    }
                    break;
                // Reader messages of this type produce no output.
                case RFIDReaderMsgTypeEnum.Message:

                    break;
            }
        }

        /// <summary>
        /// Forwards reader messages to ALL connected clients
        /// !!! custom messages are not sent by this method - use SendObject instead
        /// </summary>
        public bool BroadcastObject(Object obj)
        {
            // Never changed below, so the result is always true; messages are only queued here,
            // not sent.
            bool sendResult = true;

            lock (_ClientsSync)
            {
                // The message is converted once for each client while the dictionary lock is held,
                // so every client gets its own copies of the byte arrays.
                foreach (ClientCharConnection target in _Clients.Values)
                {
                    ClientMsgBase tmp = obj as ClientMsgBase;

                    switch (tmp.MessageType)
                    {
                        case ClientMsgTypeEnum.DeviceMsg:
                            if ((tmp as ClientMsgDeviceMsg).Message.SubscribaleDeviceMsgType == SubscribaleDeviceMsg.TypeEnum.Reader)
                                ProcessReaderMessage(((tmp as ClientMsgDeviceMsg).Message as RFIDReaderMsgBase), target);
                            break;
                        case ClientMsgTypeEnum.MultiDeviceMsg:
                            foreach (SubscribaleDeviceMsg dm in (tmp as ClientMsgMultiDeviceMsg).Messages)
                            {
                                if (dm.SubscribaleDeviceMsgType == SubscribaleDeviceMsg.TypeEnum.Reader)
                                    ProcessReaderMessage(dm as RFIDReaderMsgBase, target);
                            }
                            break;

                        // Custom TCP messages produce no output; SendObject is the way to send
                        // them.
                        case ClientMsgTypeEnum.CustomMsg:
                            if (tmp is TcpMsgBase)
                            {
                                switch ((tmp as TcpMsgBase).TCPMsgType)
                                {
                                    case TcpMsgTypeEnum.Connected:

                                        break;

                                    case TcpMsgTypeEnum.ConnectionClosing:

                                        break;

                                    case TcpMsgTypeEnum.ConnectionRefused:

                                        break;
                                }
                            }
                            break;
                    }
                }
                return sendResult;
            }
        }

        /// <summary>
        /// Send any object to a specific client ID
        /// </summary>
        /// <param name="clientId">ID of the client</param>
        /// <param name="obj">Object to send</param>
        /// <returns>true if the object could be queued for sending</returns>
        public bool SendObject(UInt32 clientId, Object obj)
        {
            // False when the id is not registered or serialization yields null.
            bool result = false;
            lock (_ClientsSync)
            {
                if (_Clients.ContainsKey(clientId))
                {
                    ClientCharConnection target = _Clients[clientId];

                    // queue command in client specific sendqueue
                    byte[] bToSend = NetworkSocketIOHelper.SerializeObject(obj);

                    if (bToSend != null)
                    {
                        // Enqueuing signals the client's send-queue event, which wakes its loop at
                        // index 1.
                        target._IOHelper.ObjectToSendQueue.Enqueue(bToSend);
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Triggered when an object was fully received
        /// </summary>
        public event EventHandler<NetworkObjectReceivedEventArgs> OnNetworkObjectReceived;

        /// <summary>
        /// Triggers OnNetworkObjectReceived event
        /// </summary>
        protected virtual void FireNetworkObjectReceived(NetworkObjectReceivedEventArgs e)
        {
            // Raised on the socket callback thread that handled the client, including for
            // disconnect objects the server creates itself.
            if (OnNetworkObjectReceived != null)
                OnNetworkObjectReceived(this, e);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only closes the two wait events; it does not signal stop or close sockets, so Stop is
        /// what ends the server thread. The accept callback and the retry wait in ServerThread
        /// catch ObjectDisposedException from closed events.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_EventAcceptDone != null) _EventAcceptDone.Close();
                if (_EvtServerStop != null) _EvtServerStop.Close();
            }
        }

        /// <summary>
        /// Dispose object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }
        #endregion
    }


    /// <summary>
    /// Raised when the connection state of the server changes
    /// </summary>
    public class NetworkConnectionStateChangedEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Snapshot of whether the connection counter was above zero when the event was raised.
        /// </summary>
        bool _Connected;
        #endregion

        #region Property

        /// <summary>
        /// Indicates whether any client is connected
        /// </summary>
        public bool Connected
        {
            get
            {
                return _Connected;
            }
        }
        #endregion

        #region CTOR

        /// <summary>
        /// CTOR not used
        /// </summary>
        private NetworkConnectionStateChangedEventArgs()
        {
        }

        /// <summary>
        /// Create event description set
        /// </summary>
        /// <param name="connected">true if any client is connected</param>
        public NetworkConnectionStateChangedEventArgs(bool connected)
        {
            // True when at least one connection was counted at the time of the change.
            _Connected = connected;
        }

        #endregion
    }
}
