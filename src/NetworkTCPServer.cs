/*
 * Accepts TCP connections on one port on a background thread, keeps each accepted socket in a
 * dictionary keyed by client id, and raises received text lines as events. Start launches
 * ServerThread, which keeps one asynchronous accept pending at a time. Each accept lands in
 * ClientConnectionHandler, which checks the clients already held, then either refuses the newcomer
 * or registers it, starts its receive chain and blocks until the server stops or that client is
 * closed. ReceiveCallback passes each chunk to ProcessBufferChar, which cuts out messages framed
 * by _Tagdeb and _Tagfin. _Connections counts open sockets and drives the connection-state event;
 * _ClientsSync guards the dictionary and each client's _Sync guards its socket.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;

namespace EVTAVAN.ARC.Engine
{
	#region Object definitions

	public class NetworkTCPServer : IDisposable
	{
		#region Public members

		public int IPPort
		{
			get { return _IPPort; }
		}

		public bool IsSingleClient
		{
			get { return _IsSingleClient; }
		}

		public delegate void NetworkMsgReceivedEventHandler(object sender, string e);

		/// <summary>
		/// True while at least one accepted socket is counted; the count is raised when a client is
		/// registered and lowered by whichever path closes its socket.
		/// </summary>
		public bool Connected
		{
			get { return (_Connections > 0); }
		}

		public event EventHandler<NetworkConnectionStateChangedEventArgs> OnConnectionStateChanged;

		/// <summary>
		/// Handler exceptions are written to debug output and swallowed, so a faulty subscriber
		/// cannot break the receive or accept paths that call this after closing a socket.
		/// </summary>
		protected virtual void FireNetworkConnectionStateChanged(bool connected)
		{
			try
			{
				if (OnConnectionStateChanged != null)
				{
					try
					{
						OnConnectionStateChanged(this, new NetworkConnectionStateChangedEventArgs(connected));
					}
					catch (Exception e)
					{
						Debug.WriteLine(string.Format("{0} : TCPServer.FireNetworkConnectionStateChanged exception : {1}", DateTime.Now.ToLongTimeString(), e.Message));
					}
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Id of the client that was added while the dictionary was empty; it is updated each time
		/// the dictionary empties and a new client is added.
		/// </summary>
		public uint FirstClientId { get { return _FirstClientId; } }

		#endregion

		#region Protected members

		protected int _IPPort;
		protected bool _SendConnectedMessage;
		protected bool _IsSingleClient;
		protected string _UnitDefault;
		/// <summary>
		/// The constructor overwrites this value. When true, every new connection closes and
		/// removes all clients already held; when false, the old clients are only probed.
		/// </summary>
		protected bool _kill = true;
		/// <summary>
		/// Start and end markers used by ProcessBufferChar to cut framed messages; an empty value
		/// disables that side of the framing.
		/// </summary>
		protected string _Tagdeb;
		protected string _Tagfin;
		/// <summary>
		/// Signalled by Stop; both the accept loop and every connection's wait loop end on it.
		/// </summary>
		protected ManualResetEvent _EvtServerStop = new ManualResetEvent(false);
		/// <summary>
		/// Set by ClientConnectionHandler as soon as an accept completes, so ServerThread can issue
		/// the next BeginAccept.
		/// </summary>
		protected ManualResetEvent _EventAcceptDone = new ManualResetEvent(false);
		protected int _Connections;
		protected uint _FirstClientId;

		//Server
		internal Dictionary<uint, ClientTCPServerConnection> _Clients = new Dictionary<uint, ClientTCPServerConnection>();
		internal object _ClientsSync = new object();
		public byte[] ReceiveBuffer = new byte[ReceiveBufferSize];
		protected bool _Started = false;
		protected Thread _ServerThread;

		#endregion

		#region Constructor-Destructor

		/// <summary>
		/// Blocks construction without the settings the server needs.
		/// </summary>
		private NetworkTCPServer() {
		}

		public NetworkTCPServer(int IPPort, bool singleClient, string unitDefault, bool kill, bool sendConnectedMessage, string tagdeb, string tagfin) {
			_IPPort = IPPort;
			_IsSingleClient = singleClient;
			_UnitDefault = unitDefault;
			_kill = kill;
			_SendConnectedMessage = sendConnectedMessage;

			_Tagdeb = tagdeb;
			_Tagfin = tagfin;
		}
		#endregion

		#region Public functions

		public Dictionary<uint, ClientTCPServerConnection> Clients
		{
			get { return _Clients; }
		}

		public object ClientsSync
		{
			get { return _ClientsSync; }
		}

		/// <summary>
		/// A second call while started does nothing. The stop event is reset first, so a server
		/// stopped earlier does not quit at once.
		/// </summary>
		public void Start() {

			if (!_Started) {
				_EvtServerStop.Reset();
				_ServerThread = new Thread(ServerThread);
				_ServerThread.Name = "NetworkServer main thread";
				_ServerThread.Start();

				_Started = true;
			}
		}

		/// <summary>
		/// Waits at most 500 ms for the server thread, and clears _Started even if the thread is
		/// still alive after that wait.
		/// </summary>
		public void Stop() {
			if (_Started && _ServerThread.IsAlive) {
				_EvtServerStop.Set();
				_ServerThread.Join(500);
			}

			_Started = false;
		}

		/// <summary>
		/// Runs once for each completed BeginReceive, and each pass issues the next one, so a
		/// client's receive chain lasts until its socket is dropped. A read of 0 bytes or any
		/// socket error removes the client, closes the socket, nulls _Handler and lowers the count
		/// once.
		/// </summary>
		protected void ReceiveCallback(IAsyncResult ar) {

			try {
				ClientTCPServerConnection _client = ar.AsyncState as ClientTCPServerConnection;
				lock (_client._Sync) {
					if (_client._Handler != null) {

						try {

							if (_client.Handler.LocalEndPoint.ToString().IndexOf("0.0.0.0", StringComparison.InvariantCultureIgnoreCase) == 0 || !_client.Handler.Connected) {
								//ERROR !!!

                                try {
                                        
                                        lock(_ClientsSync) {
                                            _Clients.Remove(_client._ClientId);
                                        }

                                        // Monitor locks are re-entrant, so taking _client._Sync
                                        // again inside the outer lock on the same object does not
                                        // deadlock.
                                        lock (_client._Sync) {
                                            if(_client._Handler.Connected)
                                                _client._Handler.Shutdown(SocketShutdown.Both);
                                            _client._Handler.Close();
                                            _client._Handler = null;
                                        }
                                        Interlocked.Decrement(ref _Connections);
                                        FireNetworkConnectionStateChanged(_Connections > 0);
                                    }
                                    catch (Exception) {
                                        
                                    }
							}

							int bytesRead = _client._Handler.EndReceive(ar);
							// Bytes are processed before the next BeginReceive is issued, and the
							// outer lock on _Sync is held throughout, so one client's chunks are
							// handled in order.
							if (bytesRead > 0) {
								byte[] receivedBuffer = _client._ReceiveBuffer;
								ProcessBufferChar(receivedBuffer, bytesRead, _client);
								_client._Handler.BeginReceive(_client._ReceiveBuffer, 0, ReceiveBufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), _client);
							}
							else {
								lock (_ClientsSync) {
									_Clients.Remove(_client._ClientId);
								}
								if (_client._Handler.Connected)
									_client._Handler.Shutdown(SocketShutdown.Both);
								_client._Handler.Close();
								_client._Handler = null;
								Interlocked.Decrement(ref _Connections);
								FireNetworkConnectionStateChanged(_Connections > 0);
							}
						}
                        catch (Exception) {

                            try {
                                    
                                lock(_ClientsSync) {
                                    _Clients.Remove(_client._ClientId);
                                }

                                lock (_client._Sync) {
                                    if(_client._Handler.Connected)
                                        _client._Handler.Shutdown(SocketShutdown.Both);
                                    _client._Handler.Close();
                                    _client._Handler = null;
                                }

                                Interlocked.Decrement(ref _Connections);
                                FireNetworkConnectionStateChanged(_Connections > 0);
                            }
                            catch (Exception) {

                            }
                        }
					}
					// A dropped client's loop in ClientConnectionHandler ends as well.
					if (_client._Handler == null)
						_client._Closed.Set();
				}
			}
			catch {
			}
		}

		/// <summary>
		/// Runs on a callback thread for each completed accept and stays there for the lifetime of
		/// the accepted connection, blocking in WaitAny at the end. Cleanup happens in the finally
		/// block.
		/// </summary>
		protected void ClientConnectionHandler(IAsyncResult ar) {
			bool acceptLoop = true;
			// The pending accept also completes when the server stops, and by then Dispose may
			// have closed the event.
			try { _EventAcceptDone.Set(); }
			catch (ObjectDisposedException) { return; }

			Socket listener, handler = null;

			Socket passiveSocket = ar.AsyncState as Socket;

			ClientTCPServerConnection _client = new ClientTCPServerConnection();
			_client._ClientId = NetworkSocketIOHelper.GetNewClientID();

			try {

				listener = passiveSocket;
				handler = listener.EndAccept(ar);

				if (handler == null) return;

				_client._Handler = handler;

				byte[] msg;

				// A copy of the client list lets the loop below probe and close sockets without
				// holding _ClientsSync.
				List<ClientTCPServerConnection> clientsSnapshot;
				lock (_ClientsSync) {
					clientsSnapshot = _Clients.Values.ToList();
				}

				// Ids of clients to remove are packed at the front; i advances only on a removal.
				// The unused slots stay 0 and are skipped below.
				uint[] keysTodelete = new uint[clientsSnapshot.Count];
				bool del;
				int i = 0;

				foreach (ClientTCPServerConnection cli in clientsSnapshot) {
					// Clients already closed by another path are skipped, so they are neither
					// removed nor counted off a second time here.
					if (cli._Handler == null) continue;
					del = false;

					if (_kill) {
						//CLIENT KILLED
						keysTodelete[i] = cli.ClientId;
						del = true;
					}
					else {

						if (cli.Handler.LocalEndPoint.ToString().IndexOf("0.0.0.0", StringComparison.InvariantCultureIgnoreCase) == 0) {
							//Error ! (occured with XP sp3)
							keysTodelete[i] = cli.ClientId;
							del = true;
						}

						if (!cli.Handler.Connected) {
							// Client deconnect de pannel
							del = true;
							keysTodelete[i] = cli.ClientId;
						}


						if (!del) {
							bool result = false;
							try {
								msg = Encoding.ASCII.GetBytes("<msg><name type=\"t\">TEST</name></msg>\\t");
								if (msg != null) {
									// With _SendConnectedMessage set, a TEST message is sent with
									// a 100 ms timeout, and a failed send marks the client for
									// removal. Otherwise the probe counts as passed. Either way
									// the loop then waits 500 ms per surviving client before
									// checking the endpoint again.
									cli._Handler.SendTimeout = 100;
									if (_SendConnectedMessage)
										result = cli.SendBufferChar(msg, cli._Handler, false);
									else
										result = true;

									if (!result) {
										del = true;
										keysTodelete[i] = cli.ClientId;
									}

									System.Threading.Thread.Sleep(500);

									if (cli.Handler.LocalEndPoint.ToString().IndexOf("0.0.0.0", StringComparison.InvariantCultureIgnoreCase) == 0) {
										//Error ! (occured with XP sp3)
										del = true;
										keysTodelete[i] = cli.ClientId;
									}

								}
							}
							catch (Exception) {
								del = true;
								keysTodelete[i] = cli.ClientId;
							}
						}
					}

					if (del) {
						i++;
						try {
							// Closing the socket and nulling _Handler under _Sync makes that
							// client's pending receive complete. Its ReceiveCallback then sees a
							// null handler and sets _Closed, which ends its own handler loop
							// without lowering the count again.
							lock (cli._Sync) {
								if (cli._Handler.Connected)
									cli._Handler.Shutdown(SocketShutdown.Both);
								cli._Handler.Close();
								cli._Handler = null;
							}
						}
						catch (Exception) {
						}
					}
				}

				// Each removed id lowers the count once and fires the state event once, even if
				// the removal happens in a burst.
				foreach (uint ckey in keysTodelete) {
					if (ckey == 0) {
						continue;
					}

					lock (_ClientsSync) {
						_Clients.Remove(ckey);
					}
					Interlocked.Decrement(ref _Connections);
					FireNetworkConnectionStateChanged(_Connections > 0);
				}

				// The newcomer is refused when single-client mode still finds a client after the
				// sweep, or when the accept completed synchronously. With _kill true the sweep has
				// emptied the dictionary, so a new client replaces the old one. A refused socket
				// gets REFUSED, is held for one second and is then closed without being counted.
				if ((_IsSingleClient && _Clients.Count > 0 && _client._Handler.LocalEndPoint.ToString().IndexOf("0.0.0.0", StringComparison.InvariantCultureIgnoreCase) != 0) || ar.CompletedSynchronously) {
					msg = Encoding.ASCII.GetBytes("<msg><name type=\"n\">REFUSED</name></msg>\\t");
					if (msg != null) {
						if (_SendConnectedMessage)
							_client.SendBufferChar(msg, _client._Handler, false);
					}
					Thread.Sleep(1000);
					handler.Shutdown(SocketShutdown.Both);
					handler.Close();
					return;
				}
                msg = Encoding.ASCII.GetBytes("<msg><name type=\"n\">CONNECTED</name></msg>\\t");
                if(msg != null) {
					if (_SendConnectedMessage)
						_client.SendBufferChar(msg, _client._Handler, false);
				}
			}
			catch {
				return;
			}

			try {
				lock (_ClientsSync) {
					// The newcomer becomes FirstClientId only when the dictionary is empty at the
					// moment it is added.
					if (_Clients.Count <= 0)
						_FirstClientId = _client._ClientId;

					_Clients.Add(_client._ClientId, _client);
				}

				Interlocked.Increment(ref _Connections);
				FireNetworkConnectionStateChanged(_Connections > 0);
				handler.NoDelay = true;
				_client._ReceiveBuffer = new byte[ReceiveBufferSize];
				handler.BeginReceive(_client._ReceiveBuffer, 0, ReceiveBufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), _client);
				// Index 0 is the server stop and index 1 is this client's close. Either one ends
				// the wait, and the finally block below performs the cleanup.
				WaitHandle[] evts = new WaitHandle[] { _EvtServerStop, _client._Closed };

				while (acceptLoop) {
					int n = WaitHandle.WaitAny(evts);

					switch (n) {
						case 0:
							//terminate thread
							acceptLoop = false;
							Thread.Sleep(100);
							break;
						case 1:
							// the client is gone: its socket was closed and dropped
							acceptLoop = false;
							break;
						default:
							break;
					}
				}
			}
			catch {
			}
			finally {
				// Removing the id again is harmless if the receive side already removed it, since
				// Dictionary.Remove on a missing key only returns false.
				if (_Clients != null) {
					lock (_ClientsSync) {
						_Clients.Remove(_client._ClientId);
					}
				}

				// Whoever closes the socket counts the connection off: the receive side or another
				// connection's check may have done so already.
				bool closedHere = false;
				if (_client != null) {

					lock (_client._Sync) {
						closedHere = _client._Handler != null;
                        try {
                            if(_client._Handler.Connected)
						        _client._Handler.Shutdown(SocketShutdown.Both);
						    _client._Handler.Close();
                        }
                        catch (Exception) {

                        }
                        _client._Handler = null;

					}
				}

				if (closedHere) {
					Interlocked.Decrement(ref _Connections);
					FireNetworkConnectionStateChanged(_Connections > 0);
				}
			}
		}

		/// <summary>
		/// Size of each per-client receive buffer; one BeginReceive reads at most this many bytes.
		/// </summary>
		const int ReceiveBufferSize = 10240;

		/// <summary>
		/// Outer loop: rebinds until stopped. Inner loop: one pending BeginAccept per turn, then
		/// waits for the stop event or for the accepted-connection callback to signal.
		/// </summary>
		protected void ServerThread() {

			bool exit = true;
			WaitHandle[] evt = new WaitHandle[] { _EvtServerStop, _EventAcceptDone };

			try {

				while (exit) {
					Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					try {

						listener.Bind(new IPEndPoint(IPAddress.Any, _IPPort));
						// The backlog value 0 is passed to Listen as it stands.
						listener.Listen(0);

						bool acceptLoop = true;

						while (acceptLoop) {
							_EventAcceptDone.Reset();
							try {
								// A failed BeginAccept is swallowed; the wait below then blocks
								// until Stop is called.
								listener.BeginAccept(new AsyncCallback(ClientConnectionHandler), listener);
							}
							catch {
							}
							int n = WaitHandle.WaitAny(evt);

							switch (n) {
								case 0:
									acceptLoop = false;
									exit = false;
									Thread.Sleep(100);
									break;
								default:
									break;
							}
						}
					}
					catch (Exception) {
						// The port may be taken: bind again after a while, unless the server stops or is disposed.
						try { if (_EvtServerStop.WaitOne(1000)) exit = false; }
						catch (ObjectDisposedException) { exit = false; }
					}
					finally {
						// Closing the listener ends any pending accept. Its callback sets the
						// accept event, EndAccept then throws and the callback returns.
						try {
							if (listener.Connected)
								listener.Shutdown(SocketShutdown.Both);
							listener.Close();
						}
						catch {
						}
					}
				}
			}
			catch (Exception e) {
				// Only exceptions thrown outside the inner try reach this handler; they are
				// written to the event log with the port number and the exception details.
				string txt = "NetworkTCPServer SeverThread " + _IPPort.ToString(System.Globalization.CultureInfo.InvariantCulture) + " Source : " +
							 e.Source +
							 " Message :" + e.Message +
							 " Type :" + e.GetType().ToString() +
							 " Trace :" + e.StackTrace;
				EventLogManager.WriteEntry(txt,EventLogEntryType.Error);
			}

		}

		/// <summary>
		/// The message is ASCII-encoded and sent to every registered client while _ClientsSync is
		/// held, so no client can be added or removed during the sends.
		/// </summary>
		public void sendTcpmsg(string msg) {
			byte[] b = Encoding.ASCII.GetBytes(msg);
			if (b != null) {
				lock (_ClientsSync) {
					foreach (ClientTCPServerConnection cli in _Clients.Values) {
						cli.SendBufferChar(b, cli._Handler, false);
					}
				}
			}
		}

		#endregion

		#region Routines de traitement des messages

		protected void NetworkMsgReceived(object sender, string e) {
			FireNetworkMsgReceived(e);
		}

		public event NetworkMsgReceivedEventHandler OnNetworkMsgReceived;

		protected virtual void FireNetworkMsgReceived(string e) {
			if (OnNetworkMsgReceived != null) {
				try {
					OnNetworkMsgReceived(this, e);
				}
				catch (Exception ex) {
					Debug.WriteLine(string.Format("{0} : TCPServer.FireNetworkMsgReceived exception : {1}", DateTime.Now.ToLongTimeString(), ex.Message));
				}
			}
		}

		/// <summary>
		/// Joins the client's pending bytes with the new chunk and looks for the start marker from
		/// offset 0 and the end marker from that start; a negative result from either search keeps
		/// the whole joined buffer as pending. Example: 20 joined bytes, start 2, end 12 and an end
		/// marker of 2 bytes give a message of bytes 2 to 13 and 6 pending bytes from offset 14.
		/// Bytes before start are dropped.
		/// </summary>
		internal bool ProcessBufferChar(byte[] receivedBuffer, int receivedLength, ClientTCPServerConnection client) {
			bool result = false;
			byte[] lastBuffer;
			byte[] PBBuffer = client._PendingBuffer;
			string debut = _Tagdeb;
			string fin = _Tagfin;

			int start;
			int end;

			MemoryStream msg = new MemoryStream();

			try {

				if (PBBuffer != null && PBBuffer.Length > 0) {
					lastBuffer = new byte[receivedLength + PBBuffer.Length];
					Array.Copy(PBBuffer, lastBuffer, PBBuffer.Length);
					Array.Copy(receivedBuffer, 0, lastBuffer, PBBuffer.Length, receivedLength);
				}
				else {
					lastBuffer = new byte[receivedLength];
					Array.Copy(receivedBuffer, lastBuffer, receivedLength);
				}

				PBBuffer = null;

				if (!string.IsNullOrEmpty(debut)) {
					start = BaseRoutine.FindInBuffer(debut,0,lastBuffer);
				}
				else {
					start = 0;
				}

				if (!string.IsNullOrEmpty(fin)) {
					end = BaseRoutine.FindInBufferInv(fin,start,lastBuffer);
				}
				else {
					// With no end marker, end equals the length, so the whole joined buffer from
					// offset 0, not from start, becomes the message, and nothing stays pending.
					end = lastBuffer.Length;
				}

				if (start < 0) {
					PBBuffer = new byte[lastBuffer.Length];
					Array.Copy(lastBuffer,PBBuffer,lastBuffer.Length);
				}
				else if(end < 0) {
					PBBuffer = new byte[lastBuffer.Length];
					Array.Copy(lastBuffer,PBBuffer,lastBuffer.Length);
				}
				else {
					msg.SetLength(0);
					if (end != lastBuffer.Length) {
						msg.Write(lastBuffer, start, end - start + fin.Length);
						PBBuffer = new byte[lastBuffer.Length - end - fin.Length];
						Array.Copy(lastBuffer, end + fin.Length, PBBuffer, 0, lastBuffer.Length - end - fin.Length);
					}
					else {
						msg.Write(lastBuffer, 0, lastBuffer.Length);
					}
				}

				try {
					if (msg != null && msg.Length > 0) {
						msg.Seek(0, SeekOrigin.Begin);
						System.IO.StreamReader msgStreamReader = null;
						string line = null;
						try {
							msgStreamReader = new System.IO.StreamReader(msg);
							// The message is split into lines, the markers are removed from each
							// line, and each line is raised as a separate OnNetworkMsgReceived
							// event.
							while (true) {
								line = msgStreamReader.ReadLine();

								if (line == null) {
									break;
								}

								if (debut.Length > 0)
									line = line.Replace(debut, "");

								if (fin.Length > 0)
									line = line.Replace(fin, "");

								FireNetworkMsgReceived(line);
							}
						}
						catch (Exception) {
							string txt = "BUF1";
							lastBuffer = Encoding.ASCII.GetBytes("<msg><name type=\"r\"  status=\"fail\">ERR</name><rsn>" + txt + "</rsn></msg>\\t");
							if (lastBuffer != null) {
							}
						}
					}
				}
				catch (Exception) {
					string rien = "BUF2";

					lastBuffer = Encoding.ASCII.GetBytes("<msg><name type=\"r\"  status=\"fail\">ERR</name><rsn>" + rien + "</rsn></msg>\\t");
					if (lastBuffer != null) {

					}
				}

			}
			catch (Exception) {
				string rien = "BUF3";

				lastBuffer = Encoding.ASCII.GetBytes("<msg><name type=\"r\"  status=\"fail\">ERR</name><rsn>" + rien + "</rsn></msg>\\t");
				if (lastBuffer != null) {

				}
			}

			// The pending bytes are saved even after an exception, so the next chunk is joined to
			// whatever was kept.
			client._PendingBuffer = PBBuffer;

			return result;
		}

		/// <summary>
		/// Closes the two events. Handlers that still run afterwards catch ObjectDisposedException
		/// on them.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				if (_EventAcceptDone != null) _EventAcceptDone.Close();
				if (_EvtServerStop != null) _EvtServerStop.Close();                
			}
		}

		#endregion

		#region Implementation of IDisposable

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
	#endregion

    /// <summary>
    /// Holds one connection's id, socket, helper, lock object and close event. The server code
    /// reads the same members from the connection objects it creates.
    /// </summary>
    public class ClientCharConnection {

		internal uint _ClientId;
        public uint ClientId
		{
			get { return _ClientId; }
		}

		/// <summary>
		/// Null once the connection has been closed; every path that closes the socket also sets
		/// this to null under _Sync.
		/// </summary>
		internal Socket _Handler;
		public Socket Handler
		{
			get { return _Handler; }
		}

        internal NetworkSocketIOHelper _IOHelper;

        /// <summary>
        /// Lock object taken around every close of this connection's socket, so that only one path
        /// closes it and nulls _Handler.
        /// </summary>
        internal object _Sync = new object();

        /// <summary>Set once the socket is closed and dropped, so the connection's loop ends.</summary>
        internal ManualResetEvent _Closed = new ManualResetEvent(false);
	}

}
