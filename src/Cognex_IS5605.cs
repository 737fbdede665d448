//###################
//## COGNEX_IS5605 ##
//###################
using System;
using System.Threading;
using System.IO;
using System.Net.Sockets;
using System.Text;


namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Keeps a TCP connection to a camera alive on a background thread and turns the bytes it sends
    /// into text lines delivered through the OnM400Read event. StartDevice launches WorkerThread,
    /// which connects, starts an asynchronous receive and polls for disconnection or a stop
    /// request. After a drop or a failed connect it reconnects. Each ReceiveCallback passes bytes
    /// to ProcessBuffer, which holds back any partial line in _BufferRemain and hands complete
    /// lines to TreatmentMsg. When not in continuous mode, fixed command strings are sent on
    /// connect, after every line and before closing. StopDevice signals _EvtStop to end the worker
    /// loop.
    /// </summary>
    public class Cognex_IS5605 : IDisposable
    {
        /// <summary>
        /// 10240 bytes, the most a single asynchronous receive can deliver into _ReceiveBuffer.
        /// </summary>
        private const Int32 _ReceiveBufferSize = 10 * 1024; //10K
        private System.Net.Sockets.Socket _s;
        /// <summary>
        /// Guards the socket and _BufferRemain across the receive callback thread and SendCommand
        /// callers; Monitor locks are reentrant, so the nested locks taken by ProcessBuffer and
        /// SendCommand on the callback thread do not block.
        /// </summary>
        protected object _Sync = new object();
        /// <summary>
        /// Taken only when _lastread is written after an event has been raised.
        /// </summary>
        protected object _SyncString = new object();
        private byte[] _ReceiveBuffer = new byte[_ReceiveBufferSize];
        /// <summary>
        /// Bytes left after the last CR LF terminator of a receive, prepended to the next receive
        /// so that a line split across packets is rebuilt.
        /// </summary>
        private Byte[] _BufferRemain;
        private string _IP = string.Empty;
        private string _IPPort = string.Empty;
        /// <summary>
        /// When false, the class sends "1"/"2" command strings on connect, after each line read and
        /// before disconnecting.
        /// </summary>
        private bool _continious = false;
        /// <summary>
        /// Interval in milliseconds between the worker's connection checks, which is also how long
        /// it waits on the stop event each time.
        /// </summary>
        private int _delDuring = 100;
        /// <summary>
        /// AutoResetEvent: a successful WaitOne resets it, so one StopDevice signal is consumed by
        /// only one of the worker's waits.
        /// </summary>
        private AutoResetEvent _EvtStop = new AutoResetEvent(false);
        private bool _Connected;
        /// <summary>
        /// True from the start of each connect attempt until its cleanup in the finally block.
        /// </summary>
        private bool _TryConnected;
        private Thread _th;
        /// <summary>
        /// Last line passed to subscribers, used to suppress repeats when _sendLastString is false.
        /// </summary>
        private string _lastread = string.Empty;
        private bool _sendLastString = true;
        public bool Connected { get { return _Connected; } }
        public bool TryConnected { get { return _TryConnected; } }

        /// <summary>
        /// Within this class only Read, carrying a decoded line, and Message, carrying connection
        /// status text, are raised.
        /// </summary>
        public delegate void M400Read(Object sender, M400MsgTypeEnum typeMsg, String data);
        public enum M400MsgTypeEnum
        {
            Read = 0,
            EndRead = 1,
            Message = 2,
            StartRead = 3 
        }
        public event M400Read OnM400Read;

        /// <summary>
        /// The port stays a string and is parsed at each connect attempt; no connection is made
        /// until StartDevice runs.
        /// </summary>
        public Cognex_IS5605(string tcp, string port, bool continious, bool sendLastString) {
            _IP = tcp;
            _IPPort = port;
            _continious = continious;
            _sendLastString = sendLastString;
        }

        public void StartDevice() {
            _th = new Thread(this.WorkerThread);
            _th.Start();
        }
        /// <summary>
        /// Join waits at most one second, and _th is cleared even if the worker has not finished by
        /// then.
        /// </summary>
        public void StopDevice()
        {
            if (_th != null)
            {
                _EvtStop.Set();
                _th.Join(1000);
                _th = null;
            }
        }
        /// <summary>
        /// Runs on a thread-pool thread each time a BeginReceive completes, and re-arms the next
        /// receive only after ProcessBuffer has copied the data, because _ReceiveBuffer is reused.
        /// </summary>
        private void ReceiveCallback(IAsyncResult ar)
        {
            lock (_Sync)
            {
                try
                {
                    if (_s != null)
                    {
                        // A return of zero means the peer closed the connection.
                        int receivedBufferLength = _s.EndReceive(ar);
                        if (receivedBufferLength > 0)
                        {
                            ProcessBuffer(_ReceiveBuffer, receivedBufferLength);
                            _s.BeginReceive(_ReceiveBuffer, 0, _ReceiveBufferSize, 0, new AsyncCallback(ReceiveCallback), null);
                        }
                        else
                        {
                            // Clearing _Connected makes WorkerThread's polling loop leave the
                            // inner loop, close the socket and reconnect.
                            _Connected = false;
                        }
                    }
                }
                catch (Exception e)
                {

                }
            }
        }

        /// <summary>
        /// Frames the stream on CR LF: it joins the carried remainder with the new bytes, finds the
        /// terminator from startBuffer (0 here, since the start marker is empty), emits the
        /// complete part and keeps the tail. Example: 20 bytes with endBuffer = 10 writes bytes 0
        /// to 11 (10 - 0 + 2 = 12) and keeps 20 - 10 - 2 = 8 bytes from index 12.
        /// </summary>
        private void ProcessBuffer(byte[] receivedBuffer, int receivedLength)
        {
            Byte[] processBuffer;
            Int32 startBuffer, endBuffer;
            Char[] startBufferCharArray = { };
            Char[] endBufferCharArray = { Convert.ToChar(13, System.Globalization.CultureInfo.InvariantCulture), Convert.ToChar(10, System.Globalization.CultureInfo.InvariantCulture) };
            MemoryStream processStream = new MemoryStream();
      

                //Initialize lock for safe thread
                lock (_Sync)
                {
                    try
                    {
                        //Initialize Buffer
                        if (_BufferRemain != null && _BufferRemain.Length > 0)
                        {

                            // The old remainder comes first so that bytes stay in arrival order.
                            processBuffer = new byte[receivedLength + _BufferRemain.Length];
                            Array.Copy(_BufferRemain, processBuffer, _BufferRemain.Length);
                            Array.Copy(receivedBuffer, 0, processBuffer, _BufferRemain.Length, receivedLength);
                        }
                        else
                        {
                            processBuffer = new byte[receivedLength];
                            Array.Copy(receivedBuffer, processBuffer, receivedLength);
                        }

                        //Reset Old Buffer to zero length Buffer
                        _BufferRemain = null;

                        if (startBufferCharArray.Length > 0)
                        {
                            startBuffer = BaseRoutine.FindInBuffer(startBufferCharArray, 0, processBuffer);
                            startBuffer += startBufferCharArray.Length;
                        }
                        else
                        {
                            startBuffer = 0;
                        }

                        if (endBufferCharArray.Length > 0)
                        {
                            // A negative result is treated below as no terminator found in the
                            // buffer.
                            endBuffer = BaseRoutine.FindInBufferInv(endBufferCharArray, startBuffer, processBuffer);
                        }
                        else
                        {
                            endBuffer = processBuffer.Length;
                        }

                        //Cas 1 : no begin transmission
                        if (startBuffer < 0)
                        {
                        }
                        //Cas 2 : not last transmission
                        else if (endBuffer < 0)
                        {
                            // With no terminator, the whole buffer is kept until more data
                            // arrives.
                            _BufferRemain = new Byte[processBuffer.Length];
                            Array.Copy(processBuffer, _BufferRemain, processBuffer.Length);
                        }
                        else
                        {
                            processStream.SetLength(0);
                            //last transmission
                            if (endBuffer != processBuffer.Length)
                            {
                                processStream.Write(processBuffer, startBuffer, (endBuffer - startBuffer + endBufferCharArray.Length));
                                _BufferRemain = new Byte[processBuffer.Length - endBuffer - endBufferCharArray.Length];
                                Array.Copy(processBuffer, endBuffer + endBufferCharArray.Length, _BufferRemain, 0, processBuffer.Length - endBuffer - endBufferCharArray.Length);
                            }
                            else
                            {
                                // The endBuffer equal to length case passes the whole buffer
                                // unsplit.
                                processStream.Write(processBuffer, 0, processBuffer.Length);
                            }
                        }



                        try
                        {
                            if (processStream != null && processStream.Length > 0)
                            {
                                processStream.Seek(0, SeekOrigin.Begin);

                                StreamReader readStream = null;
                                string newLine = null;
                                try
                                {
                                    readStream = new StreamReader(processStream);
                                    do
                                    {
                                        // ReadLine splits on CR, LF or CR LF and strips the
                                        // terminator, so each TreatmentMsg call gets one line
                                        // without line endings.
                                        newLine = readStream.ReadLine();
                                        if (newLine != null)
                                        {
                                            TreatmentMsg(newLine);
                                        }
                                    } while (!(newLine == null));
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    catch (Exception e)
                    { 
                    }
                }


        }

        /// <summary>
        /// Runs on the receive callback thread while _Sync is held, so the 100 ms pause delays the
        /// next receive.
        /// </summary>
        private void TreatmentMsg(string receivestring) {
            if (!_continious)
            {
                String sendData = "2";
                SendCommand(sendData);
                Thread.Sleep(100);
                sendData = "1";
                SendCommand(sendData);
            }
            // With _sendLastString true every line is raised; otherwise a line equal to the
            // previous one is dropped. Example: "ABC", "ABC", "XYZ" raises "ABC" and "XYZ".
            if (_sendLastString || (!_sendLastString && (string.IsNullOrEmpty(_lastread) || _lastread != receivestring)))
            {
                OnM400Read.Invoke(this, M400MsgTypeEnum.Read, receivestring);
                lock (_SyncString)
                {
                    _lastread = receivestring;
                }
            }
        }

        /// <summary>
        /// The outer loop makes one connection attempt per pass with a new socket; only a signalled
        /// _EvtStop ends it.
        /// </summary>
        private void WorkerThread() {
            Boolean exitProcess = true;
            Boolean exitConnect = true;
            while (exitProcess) {
                _TryConnected = true;
                _s = new Socket(AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, ProtocolType.Tcp);
                //Connected to Server listen
                try
                {
                    // A bad port string throws here and is handled like any failed connect:
                    // reported, then retried after up to 5 s.
                    _s.Connect(_IP, Int32.Parse(_IPPort));
                    if (_s.Connected == true)
                    {
                        _Connected = true;
                        // Receiving starts before the initial commands are sent so that replies
                        // are not missed.
                        _s.BeginReceive(_ReceiveBuffer, 0, _ReceiveBufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
                        exitConnect = true;
                        if (!_continious)
                        {
                            String sendData = "1";
                            SendCommand(sendData);
                            Thread.Sleep(100);
                            sendData = "2";
                            SendCommand(sendData);
                            Thread.Sleep(100);
                            sendData = "1";
                            SendCommand(sendData);
                        }
                        OnM400Read.Invoke(this, M400MsgTypeEnum.Message, " CAMERA Connecetd to " + _IP + ":" + _IPPort);
                    }

                    while (exitConnect)
                    {
                        if (_s.Connected != true || !_Connected)
                        {
                            exitConnect = false;
                        }
                        //Show empty client port 
                        else if (_s.LocalEndPoint.ToString().StartsWith("0.0.0.0", StringComparison.InvariantCultureIgnoreCase))
                            exitConnect = false;
                        else if (_EvtStop.WaitOne(_delDuring, false))
                        {
                            exitProcess = false;
                            exitConnect = false;
                        }
                    }
                }
                catch (Exception e)
                {
                    _Connected = false;
                    OnM400Read.Invoke(this, M400MsgTypeEnum.Message, " Erreur Connexion " + e.Message);
                    // The 5 s wait both throttles reconnect attempts and lets StopDevice end the
                    // loop during the delay.
                    if (_EvtStop.WaitOne(5000, false))
                    {
                        exitProcess = false;
                        exitConnect = false;
                    }
                }
                finally
                {
                    try
                    {
                        _TryConnected = false;
                        _Connected = false;
                        // In non-continuous mode, "2" is sent on a still-open socket with a one
                        // second pause before shutdown.
                        if (_s.Connected && !_continious)
                        {
                            String sendData = "2";
                            SendCommand(sendData);
                            Thread.Sleep(1000);
                        }
                        _s.Shutdown(SocketShutdown.Both);
                        _s.Close();
                        _s = null;
                        // A zero timeout polls for a stop signal that arrived while the loop was
                        // already ending for another reason.
                        if (_EvtStop.WaitOne(0, false))
                        {
                            exitProcess = false;
                            exitConnect = false;
                        }
                    }
                    catch (Exception)
                    { }
                }
            }
        }

        /// <summary>
        /// Sends the string as ASCII bytes under _Sync; any send error is swallowed, and nothing is
        /// sent when the socket reports it is not connected.
        /// </summary>
        public void SendCommand (string sendData) {
            lock (_Sync)
            {
                try
                {
                    if (_s.Connected)
                    {
                        _s.Send(Encoding.ASCII.GetBytes(sendData));
                    }
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Releases the stop event and the socket only; it does not stop the worker thread, so
        /// StopDevice is meant to be called first.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // dispose managed state (managed objects).
                if (_EvtStop != null) _EvtStop.Close();
                // Close Socket
                if (_s != null) _s.Close();
            }
        }
        //This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
