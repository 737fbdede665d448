/*
 * Connects to a 2D barcode camera over two TCP sockets and reports decoded text and images through
 * events. For the TCP types, StartDevice runs WorkerThread on the configured port and
 * WorkerThread2 on a fixed second port; each thread connects, posts an asynchronous receive, and
 * polls until the link drops or StopDevice sets its stop event. Received bytes go to
 * ReceiveCallback or ReceiveCallback2, are joined with bytes left over from the previous receive,
 * cut into frames, and passed on as text lines to TreatmentMsg or as an image to
 * OnCameraImageReceivedByte. For the Cognex type, a line on the first socket starts a
 * command/reply exchange on the second socket that fetches each decoded result in turn. Receive
 * handling, parsing and sending all take the _Sync lock, so they never overlap.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Net.NetworkInformation;
using System.Globalization;
using System.IO;
using System.Runtime;

namespace EVTAVAN.ARC.Engine
{
    public class Camera2D : IDisposable
    {
        #region " Engine "

        /// <summary>
        /// Fixed receive area reused by every BeginReceive on _socket. The next receive is posted
        /// only after the previous chunk has been parsed, so this buffer is never overwritten while
        /// it is being read. _ReceiveBuffer2 plays the same role for _socket2.
        /// </summary>
        private Byte[] _ReceiveBuffer = new Byte[_ReceiveBufferSize];
        private Byte[] _ReceiveBuffer2 = new Byte[_ReceiveBufferSize];
        private const int _ReceiveBufferSize = 1024 * 10; // 10 KO
        /// <summary>
        /// Monitor locks are re-entrant. ReceiveCallback holds _Sync while ProcessBuffer,
        /// TreatmentMsg and SendCommand take it again on the same thread, and this does not block.
        /// </summary>
        protected Object _Sync = new Object();
        protected Object _SyncString = new Object();
        private string _IP = String.Empty;
        private string _IPPort = String.Empty;
        /// <summary>
        /// When false (triggered mode), Datalogic reads are started by sending commands, and Cognex
        /// results are fetched step by step over the second socket. When true, each line is
        /// reported as soon as it arrives.
        /// </summary>
        private bool _continuous = false;
        private TypeCam _typeCam = TypeCam.Datalogic_M400;
        /// <summary>
        /// Poll interval in milliseconds for both worker loops. It is the longest time a worker
        /// takes to notice a dropped link or a stop request.
        /// </summary>
        private int _delDuring = 100; // Timeout d'attente de l'arrêt des threads : 100 ms

        private Socket _socket;
        private Socket _socket2;

        /// <summary>
        /// Auto-reset events set by StopDevice. A successful WaitOne clears the signal, so each Set
        /// ends at most one wait.
        /// </summary>
        private AutoResetEvent _eventStop = new AutoResetEvent(false);
        private AutoResetEvent _eventStop2 = new AutoResetEvent(false);
        
        /// <summary>
        /// Bytes after the last complete frame. They are passed by ref into the parsers and put in
        /// front of the next chunk, so a frame split across two receives is joined again.
        /// </summary>
        private byte[] _BufferRemain;
        private byte[] _BufferRemain2;
        private string _lastread = String.Empty;
        private byte[] _capturedImage;
        /// <summary>
        /// When false, a read equal to _lastread is not raised again. For example, two identical
        /// scans in a row give only one Read event.
        /// </summary>
        private bool _sendLastString = true;

        private bool _Connected = false;
        // Lecture status
        private int _DecodeCount = -1;
        /// <summary>
        /// Cognex read state. _DecodeCount and _CodeCount come from the first two replies.
        /// _sequence is the step of the exchange (0 to 3, or -1 when idle). _sequenceResult is the
        /// index of the result being fetched.
        /// </summary>
        private int _CodeCount = -1;
        private int _sequence = -1;

        private int _sequenceResult = -1;
        /// <summary>
        /// Column letter (_DecodeArrayStart) and row (_DecodeArrayStartRow) of the cell holding the
        /// first result. Later results are read from the rows that follow.
        /// </summary>
        private Int16 _DecodeArrayStartRow = -1;
        private string _DecodeArrayStart;
        private string[] _Result;
        /// <summary>
        /// True from the start of a Cognex read until the sequence setter first reports its
        /// outcome. This keeps each read to a single end or error message.
        /// </summary>
        private bool _ReadState;

        /// <summary>
        /// Set to true by both constructors. While true, WorkerThread and WorkerThreadHalconDevice
        /// raise DeviceStopped when they finish.
        /// </summary>
        private bool _WaitRespons = false;
        /// <summary>
        /// Both TCP workers write this flag. It is set at the start of each connect attempt and
        /// cleared in that attempt's finally, so it shows whichever worker changed it last.
        /// </summary>
        private bool _TryConnected = false;

        public TypeCam CameraType
        {
            get { return (_typeCam); }
        }

        public bool Connected
        {
            get { return _Connected; }
        }

        public bool WaitRespons
        {
            get { return _WaitRespons; }
            set { _WaitRespons = value; }
        }

        public bool TryConnected
        {
            get { return _TryConnected; }
        }

        #region " HALCON "..

        /// <summary>
        /// _th holds either the TCP worker or the Halcon/DirectX device thread, depending on the
        /// camera type. StartRead tells them apart by the thread name. _th2 holds either
        /// WorkerThread2 or the barcode capture thread.
        /// </summary>
        private Thread _th = null;    // Thread principale de gestion du monitoring
        private Thread _th2 = null;    // Thread principale de gestion du monitoring
        private object _halconLock = new object();
        #endregion

        #endregion

        #region " Event Definition "

        // Event handler methods
        public event CameraRead OnM400Read;
        /// <summary>
        /// Raised with the whole joined receive buffer and a stream that holds one extracted frame.
        /// The stream's position is at its end after the write, so a handler must seek to 0 before
        /// reading it.
        /// </summary>
        public event CameraImageReceivedByte OnCameraImageReceivedByte;

        public enum TypeCam
        {
            Datalogic_M400 = 0,
            Cognex_IS5605 = 1,
            Halcon_Ueye = 2,
            Microsoft_DirectX = 3,
            None = 4,
        }

        /// <summary>
        /// Maps the exact, case-sensitive enum name to its value, and maps an empty string to None.
        /// Null or any other text, such as "datalogic_m400", goes to the default branch and throws
        /// ArcException.
        /// </summary>
        public static TypeCam TypeCamEnum(string TypeCamString)
        {
            switch (TypeCamString)
            {
                case "Datalogic_M400":
                    return TypeCam.Datalogic_M400;
                case "Cognex_IS5605":
                    return TypeCam.Cognex_IS5605;
                case "Halcon_Ueye":
                    return TypeCam.Halcon_Ueye;
                case "Microsoft_DirectX":
                    return TypeCam.Microsoft_DirectX;
                case "None":
                    return TypeCam.None;
                case "":
                    return TypeCam.None;
                default:
                    throw new ArcException("Invalid Camera Type: " + (TypeCamString ?? "null"));
            }
        }
        /// <summary>
        /// Read carries one decoded string. EndRead closes a read and may carry the code counts.
        /// Message carries status or error text. StartRead opens a read. DeviceStopped is sent when
        /// a worker finishes.
        /// </summary>
        public enum CameraMsgTypeEnum
        {
            Read = 0,
            EndRead = 1,
            Message = 2,
            StartRead = 3,
            DeviceStopped = 4,
        }

        public delegate void CameraRead(object sender, CameraMsgTypeEnum typeMsg, string data);
        public delegate void CameraImageReceivedByte(object sender, byte[] data, Stream streamData);

        #endregion

        #region " Constructor "

        /// <summary>
        /// Stores the port as text; it is only parsed when WorkerThread connects. The second socket
        /// does not use this port and picks its own.
        /// </summary>
        public Camera2D(string tcp, string port, bool continious, bool sendLastString, TypeCam typeCam)
        {
            WaitRespons = true;

            _IP = tcp;
            _IPPort = port;
            _continuous = continious;
            _sendLastString = sendLastString;
            _typeCam = typeCam;
        }

        /// <summary>
        /// Accepts only the Halcon and DirectX types and throws ArcException for the others. It
        /// stores no address and leaves _continuous false, so StartDevice will not call StartRead
        /// for objects built this way.
        /// </summary>
        public Camera2D(string configFile, bool continuousRead, bool sendDuplicateBarCodes, TypeCam typeCam)
        {
            WaitRespons = true;
            _typeCam = typeCam;
            if (typeCam != TypeCam.Halcon_Ueye && typeCam != TypeCam.Microsoft_DirectX)
                throw new ArcException("Invalid Camera Type: " + typeCam.ToString() + ", Should be TypeCame.Halcon_Ueye");
        }

        #endregion


        /// <summary>
        /// Halcon/DirectX types reuse a device thread only if it is named WorkerThreadHalconDevice
        /// and is in the Running state, and call StartRead in continuous mode. TCP types create two
        /// new workers on every call and replace the references in _th and _th2.
        /// </summary>
        public void StartDevice()
        {
            if (_typeCam == TypeCam.Halcon_Ueye || _typeCam == TypeCam.Microsoft_DirectX)
            {
                if (_th == null || _th.ThreadState != ThreadState.Running || _th.Name != "WorkerThreadHalconDevice")
                {
                    _th = new Thread(new ThreadStart(WorkerThreadHalconDevice));
                    _th.Name = "WorkerThreadHalconDevice";
                    _th.Start();
                }
                if (_continuous)
                    StartRead();
            }
            else
            {
                _th = new Thread(new ThreadStart(WorkerThread));
                _th.Name = "WorkerThread";
                _th.Start();
                _th2 = new Thread(new ThreadStart(WorkerThread2));
                _th2.Name = "WorkerThread2";
                _th2.Start();
            }           
        }

        /// <summary>
        /// Does nothing for Halcon/DirectX types. For each TCP worker, it sets that worker's stop
        /// event, waits up to 1 s for the thread to end, and then drops the reference. The workers
        /// also call it themselves after a connection error.
        /// </summary>
        public void StopDevice()
        {
            if (_typeCam == TypeCam.Halcon_Ueye || _typeCam == TypeCam.Microsoft_DirectX)
                return;

            if (_th != null)
            {
                _eventStop.Set();
                _th.Join(1000);
                _th = null;
            }

            {
                if (_th2 != null)
                {
                    _eventStop2.Set();
                    _th2.Join(1000);
                    _th2 = null;
                }
            }
        }

        /// <summary>
        /// Requires a Halcon or DirectX type and a live device thread started by StartDevice.
        /// Otherwise it throws ArcException. It starts the capture thread unless one is already
        /// running, then raises StartRead.
        /// </summary>
        public void StartRead()
        {
            if (_typeCam != TypeCam.Halcon_Ueye && _typeCam != TypeCam.Microsoft_DirectX)
                throw new ArcException("StartRead() can only be used for Halcon or DirectX Camera Devices");

            if (_th == null || !_th.IsAlive)
                throw new ArcException("You need to call StartDevice() before calling StartRead()");

            if (_th.Name != "WorkerThreadHalconDevice")
                throw new ArcException("Cannot Start Read: The current camera device is not Halcon based");

            if (_th2 == null || _th2.ThreadState != ThreadState.Running || _th2.Name != "WorkerThreadCaptureBarCode")
            {
                _th2 = new Thread(new ThreadStart(WorkerThreadCaptureBarCode));
                _th2.Name = "WorkerThreadCaptureBarCode";
                _th2.Start();
            }            

            OnM400Read(this, CameraMsgTypeEnum.StartRead, "Start Read");
        }

        public void ResetRead()
        {
        }

        public void StopRead()
        {
            if (_typeCam != TypeCam.Halcon_Ueye && _typeCam != TypeCam.Microsoft_DirectX)
                throw new ArcException("StopRead() can only be used for Halcon Camera Devices");
            
          
        }

        /// <summary>
        /// Runs once per completed receive. A result of 0 means the peer closed the connection, so
        /// no further receive is posted and the worker loop reconnects. Any exception, including one from a socket closed
        /// elsewhere, ends the receive chain silently.
        /// </summary>
        void ReceiveCallback(IAsyncResult ar)
        {
            lock (_Sync)
            {            
                try
                {
                    if (_socket != null)
                    {
                        // socket has been closed by the other part
                        int x = _socket.EndReceive(ar);
                        if (x > 0)
                        {
                            // Analyse la trame reçue                            
                            ProcessBuffer(_ReceiveBuffer, x, 1, ref _BufferRemain);

                            // Continue à écouter tant que le Thread principal n'est pas stoppé
                            _socket.BeginReceive(_ReceiveBuffer, 0, _ReceiveBufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
                        }
                        else
                        {
                            _Connected = false;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Same flow as ReceiveCallback, but for _socket2. For the Datalogic type, chunks go to the
        /// image frame parser instead of the text parser. When the peer closes, it only stops
        /// posting receives; it does not clear _Connected.
        /// </summary>
        void ReceiveCallback2(IAsyncResult ar)
        {
            lock (_Sync)
            {
                try
                {
                    if (_socket2 != null)
                    {
                        // socket has been closed by the other part
                        int x = _socket2.EndReceive(ar);
                        if (x > 0)
                        {
                            if (_typeCam == TypeCam.Datalogic_M400)
                            {
                                ProcessBufferDataLogicImageJpeg(_ReceiveBuffer2, x, 2, ref _BufferRemain2);

                                // Continue à écouter tant que le Thread principal n'est pas stoppé
                                _socket2.BeginReceive(_ReceiveBuffer2, 0, _ReceiveBufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback2), null);
                            }
                            else
                            {
                                ProcessBuffer(_ReceiveBuffer2, x, 2, ref _BufferRemain2);

                                // Continue à écouter tant que le Thread principal n'est pas stoppé
                                _socket2.BeginReceive(_ReceiveBuffer2, 0, _ReceiveBufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback2), null);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Cuts one image frame out of the joined bytes, using a two-byte start marker and a
        /// two-byte end marker. The frame, including both markers, is raised through
        /// OnCameraImageReceivedByte, and bytes after it become the remainder. Only one frame is
        /// raised per call. Any bytes after it wait in BufferRemain until the next chunk arrives.
        /// </summary>
        private void ProcessBufferDataLogicImageJpeg(byte[] receivedBuffer, int receivedLength, int ori, ref byte[] BufferRemain)
        {
            Byte[] buffer;

            Int32 BeginPtr;
            Int32 EndPtr;

            Char[] BeginTrame = null;
            BeginTrame = new Char[] { Convert.ToChar(255, CultureInfo.InvariantCulture), Convert.ToChar(216, CultureInfo.InvariantCulture) };

            Char[] EndTrame = null;
            EndTrame = new Char[] { Convert.ToChar(255, CultureInfo.InvariantCulture), Convert.ToChar(217, CultureInfo.InvariantCulture) };

            MemoryStream msTempBuffer = new MemoryStream();

            lock (_Sync)
            {
                try
                {
                    if (BufferRemain != null && BufferRemain.Length != 0)
                    {
                        buffer = new byte[receivedLength + BufferRemain.Length];

                        Array.Copy(BufferRemain, buffer, BufferRemain.Length);
                        Array.Copy(receivedBuffer, 0, buffer, BufferRemain.Length, receivedLength);
                    }
                    else
                    {
                        buffer = new byte[receivedLength];
                        Array.Copy(receivedBuffer, buffer, receivedLength);
                    }
                    // The remainder is cleared before parsing. Every path below that keeps bytes
                    // sets it again, and an exception leaves it empty.
                    BufferRemain = null;

                    // Recherche dans Le Buffer Reçu
                    if (BeginTrame != null && BeginTrame.Length > 0)
                    {
                        BeginPtr = BaseRoutine.FindInBuffer(BeginTrame, 0, buffer);
                        // Moves BeginPtr past the start marker, so the end search begins after it.
                        BeginPtr += BeginTrame.Length;
                    }
                    else
                    {
                        BeginPtr = 0;
                    }

                    if (EndTrame != null && EndTrame.Length > 0)
                    {
                        EndPtr = BaseRoutine.FindInBufferInv(EndTrame, BeginPtr, buffer);
                    }
                    else
                    {
                        EndPtr = buffer.Length;
                    }

                    if (BeginPtr >= 0)
                    {
                        // No end marker yet: the whole joined buffer is kept, and the next chunk
                        // is appended to it.
                        if (EndPtr < 0)
                        {
                            BufferRemain = new byte[buffer.Length];
                            Array.Copy(buffer, BufferRemain, buffer.Length);
                        }
                        else
                        {
                            msTempBuffer.SetLength(0);

                            if (EndPtr != buffer.Length)
                            {
                                // Undo the skip past the start marker, so the copy begins at the
                                // position FindInBuffer returned. Example: start marker found at
                                // 10, end marker at 500. Then BeginPtr is 10, and 492 bytes
                                // (indexes 10 to 501, both markers included) are written. The
                                // remainder starts at index 502.
                                BeginPtr -= 2;
                                msTempBuffer.Write(buffer, BeginPtr, ((EndPtr - BeginPtr) + EndTrame.Length));
                                OnCameraImageReceivedByte(this, buffer, msTempBuffer);
                                // Bytes after the end marker become the remainder. If the marker
                                // ends the buffer, the remainder has length 0.
                                BufferRemain = new byte[buffer.Length - EndPtr - EndTrame.Length];
                                Array.Copy(buffer, EndPtr + EndTrame.Length, BufferRemain, 0, (buffer.Length - EndPtr - EndTrame.Length));
                            }
                            else
                            {
                                msTempBuffer.Write(buffer, 0, buffer.Length);
                                OnCameraImageReceivedByte(this, buffer, msTempBuffer);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Cuts text frames out of the joined bytes and passes each line to TreatmentMsg. The
        /// Datalogic type frames data between byte 2 and CR LF. The other types use no markers, so
        /// the whole chunk is treated as text.
        /// </summary>
        private void ProcessBuffer(byte[] receivedBuffer, int receivedLength, int ori, ref byte[] BufferRemain)
        {            
            Byte[] buffer;

            Int32 BeginPtr;
            Int32 EndPtr;

            Char[] BeginTrame = null;            
            // Datalogic frames begin with a byte-2 marker and end with CR LF. Other types leave
            // both markers null, which sends the code to the "whole buffer" branches below.
            if (_typeCam == TypeCam.Datalogic_M400)
                BeginTrame = new Char[] { Convert.ToChar(02, CultureInfo.InvariantCulture) }; // #02 M400

            Char[] EndTrame = null;            
            if (_typeCam == TypeCam.Datalogic_M400)
                EndTrame = new Char[] { Convert.ToChar(13, CultureInfo.InvariantCulture), Convert.ToChar(10, CultureInfo.InvariantCulture) }; // #13#10 M400

            MemoryStream msTempBuffer = new MemoryStream();

            lock (_Sync)
            {
                try
                {
                    if (BufferRemain != null && BufferRemain.Length != 0)
                    {
                        buffer = new byte[receivedLength + BufferRemain.Length];

                        Array.Copy(BufferRemain, buffer, BufferRemain.Length);
                        Array.Copy(receivedBuffer, 0, buffer, BufferRemain.Length, receivedLength);
                    }
                    else
                    {
                        buffer = new byte[receivedLength];
                        Array.Copy(receivedBuffer, buffer, receivedLength);
                    }
                    BufferRemain = null;

                    // Recherche dans Le Buffer Reçu
                    if (BeginTrame != null && BeginTrame.Length > 0)
                    {
                        BeginPtr = BaseRoutine.FindInBuffer(BeginTrame, 0, buffer);
                        BeginPtr += BeginTrame.Length;
                    }
                    else
                    {
                        BeginPtr = 0;
                    }

                    if (EndTrame != null && EndTrame.Length > 0)
                    {
                        EndPtr = BaseRoutine.FindInBufferInv(EndTrame, BeginPtr, buffer);
                    }
                    else
                    {
                        EndPtr = buffer.Length;
                    }

                    // Example: in a 6-byte buffer with the start marker at 0 and the end marker at
                    // 4, BeginPtr is 1. Then 5 bytes (indexes 1 to 5, including CR LF) are
                    // written, and the remainder length is 6 - 4 - 2 = 0.
                    if (BeginPtr >= 0)
                    {
                        if (EndPtr < 0)
                        {
                            BufferRemain = new byte[buffer.Length];
                            Array.Copy(buffer, BufferRemain, buffer.Length);
                        }
                        else
                        {
                            msTempBuffer.SetLength(0);

                            if (EndPtr != buffer.Length)
                            {
                                msTempBuffer.Write(buffer, BeginPtr, ((EndPtr - BeginPtr) + EndTrame.Length));
                                BufferRemain = new byte[buffer.Length - EndPtr - EndTrame.Length];
                                Array.Copy(buffer, EndPtr + EndTrame.Length, BufferRemain, 0, (buffer.Length - EndPtr - EndTrame.Length));
                            }
                            else
                            {
                                msTempBuffer.Write(buffer, 0, buffer.Length);
                            }
                        }
                    }

                    try
                    {
                        if (msTempBuffer != null && msTempBuffer.Length > 0)
                        {
                            // Write left the position at the end, so without this rewind ReadLine
                            // would return null at once.
                            msTempBuffer.Seek(0, SeekOrigin.Begin);
                            StreamReader respStream = null;
                            String receivestring = null;

                            try
                            {
                                // ReadLine splits at CR, LF or CR LF, so a chunk holding several
                                // lines calls TreatmentMsg once per line.
                                respStream = new StreamReader(msTempBuffer);

                                // Le Reader lit les Messages s'il y en a plusieurs d'un coup                   
                                while ((receivestring = respStream.ReadLine()) != null)
                                {
                                    // Découpage de la trame
                                    TreatmentMsg(receivestring, ori);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// ori 1 is a line from the first socket; ori 2 is a line from the second. Every exception
        /// here is swallowed, so a failing step silently drops that line.
        /// </summary>
        private void TreatmentMsg(string receivestring, int ori)
        {
            try
            {
                if (ori == 1)
                {
                    if (_typeCam == TypeCam.Datalogic_M400)
                    {
                        // Frames after the first in one chunk keep their STX.
                        receivestring = receivestring.TrimStart((char)2);
                        // In triggered mode, each Datalogic read is followed by command "2", a 100
                        // ms pause, then "1". The pause runs while _Sync is held, which delays
                        // parsing on both sockets.
                        if (!_continuous)
                        {
                            string message = "2";
                            SendCommand(message, _socket);
                            Thread.Sleep(100);
                            message = "1";
                            SendCommand(message, _socket);
                        }
                        // Same as "_sendLastString, or no previous read, or a different read". The
                        // line is split at ';' and each part is raised as its own Read. For
                        // example, "A;B" raises "A" and then "B", but duplicates are checked
                        // against the whole line.
                        if (_sendLastString || (!_sendLastString && (String.IsNullOrEmpty(_lastread) || _lastread != receivestring)))
                        {
                            string[] splitstring = receivestring.Split(';');
                            foreach (string str in splitstring)
                            {
                                OnM400Read(this, CameraMsgTypeEnum.Read, str);
                            }
                            lock (_SyncString)
                            {
                                _lastread = receivestring;
                            }
                        }
                    }
                    // Any line on the first socket begins a new Cognex read and resets all read
                    // state. In triggered mode it then asks the second socket for the decode
                    // count, which starts the step chain below. In continuous mode the line itself
                    // is reported.
                    if (_typeCam == TypeCam.Cognex_IS5605)
                    {
                        _DecodeCount = -1;
                        _CodeCount = -1;
                        _DecodeArrayStart = "";
                        _Result = null;
                        _sequence = 0;
                        _sequenceResult = -1;
                        _DecodeArrayStartRow = -1;
                        _ReadState = true;

                        if (!_continuous)
                        {
                            OnM400Read(this, CameraMsgTypeEnum.StartRead, "");
                            _lastread = "";
                            SendCommand("GVDecodeCount\r\n", _socket2);
                        }
                        else
                        {
                            if (_sendLastString || (!_sendLastString && (String.IsNullOrEmpty(_lastread) || _lastread != receivestring)))
                            {
                                OnM400Read(this, CameraMsgTypeEnum.Read, receivestring);
                                lock (_SyncString)
                                {
                                    _lastread = receivestring;
                                }
                            }
                        }
                    }
                }

                if (ori == 2)
                {
                    // Datalogic images are handled by the frame parser, and any text from that
                    // socket is ignored here.
                    if (_typeCam == TypeCam.Datalogic_M400)
                        return;

                    // Answers the login prompts of the second socket's session.
                    if (receivestring.Contains("User:"))
                        SendCommand("admin\r\n", _socket2);

                    else if (receivestring.Contains("Password:"))
                        SendCommand("\r\n", _socket2);

                    else if (!receivestring.Contains("Welcome") && receivestring != "1") // Si pas de confirmation de connexion
                    {
                        if (receivestring == "0")
                        {
                            sequence = -1;
                            return;
                        }

                        switch (_sequence) 
                        {
                            // Reply to GVDecodeCount. Lines of 3 characters or fewer are ignored.
                            // ".000" is removed before parsing, so "5.000" gives 5. If parsing
                            // fails, the code count request is still sent, but with _sequence at
                            // -1 its reply matches no case and is ignored.
                            case 0:
                                if (receivestring.Length > 3)
                                {

                                    _sequence = 1;
                                    try
                                    {
                                        _DecodeCount = Convert.ToInt16(receivestring.Replace(".000", ""), CultureInfo.InvariantCulture);
                                    }
                                    catch (Exception)
                                    {
                                        // Si la Conversion ne fonctionne pas, erreur de lecture Code 
                                        sequence = -1;
                                    }

                                    SendCommand("GVCodeCount\r\n", _socket2);
                                }
                                break;

                            // Reply to GVCodeCount, parsed the same way. If the count is 0,
                            // _sequence is already 2, so the setter raises EndRead with the
                            // counts, and the break leaves the switch without asking for the start
                            // cell.
                            case 1:
                                if (receivestring.Length > 3)
                                {

                                    _sequence = 2;
                                    try
                                    {
                                        _CodeCount = Convert.ToInt16(receivestring.Replace(".000", ""), CultureInfo.InvariantCulture);
                                        if (_CodeCount == 0)
                                        {
                                            // il y a rien
                                            sequence = -1;
                                            break;
                                        }
                                    }
                                    catch (Exception)
                                    {   // Si la Conversion ne fonctionne pas, erreur de lecture Code 
                                        sequence = -1;
                                    }
                                    SendCommand("EV Getcellname(\"DecodeArrayStart\")\r\n", _socket2);
                                }
                                break;

                            // The reply goes to BaseRoutine.getxml with "String". Its first
                            // character is taken as the column and the rest as the row. Example:
                            // "A12" gives column A and row 12. The first request is then "GVA012",
                            // padded to three digits by the "000" format.
                            case 2:
                                if (receivestring.Length > 4)
                                {
                                    _sequence = 3;
                                    try
                                    {
                                        string res = BaseRoutine.getxml(receivestring, "String");
                                        _DecodeArrayStart = res.Substring(0, 1);
                                        _DecodeArrayStartRow = Int16.Parse(res.Substring(1), CultureInfo.InvariantCulture);

                                        _Result = new String[_CodeCount];

                                        if (String.IsNullOrEmpty(_DecodeArrayStart))
                                        {
                                            sequence = -1;
                                        }
                                        else
                                        {
                                            try
                                            {
                                                _sequenceResult = 0;
                                                SendCommand("GV" + _DecodeArrayStart + (_sequenceResult + _DecodeArrayStartRow).ToString("000", CultureInfo.InvariantCulture) + "\r\n", _socket2);
                                            }
                                            catch (Exception)
                                            {
                                                sequence = -1;
                                            }
                                        }

                                    }
                                    catch (Exception)
                                    {
                                        sequence = -1;
                                    }



                                }
                                break;

                            // Accepts an empty reply or one longer than 5 characters, and stores
                            // it at the current index. A non-empty result is raised as Read unless
                            // it is a suppressed duplicate. After index _CodeCount - 1 the read
                            // ends. Otherwise the next row is requested; for example, with start
                            // row 12, index 1 asks for "GVA013".
                            case 3:
                                if (String.IsNullOrEmpty(receivestring) || receivestring.Length > 5)
                                {
                                    try
                                    {
                                        _Result[_sequenceResult] = receivestring;

                                        if (!String.IsNullOrEmpty(receivestring) && (_sendLastString || (!_sendLastString && (String.IsNullOrEmpty(_lastread) || _lastread != receivestring))))
                                        {
                                            OnM400Read(this, CameraMsgTypeEnum.Read, receivestring);
                                            lock (_SyncString)
                                            {
                                                _lastread = receivestring;
                                            }
                                        }
                                        if (_sequenceResult == _CodeCount - 1)
                                        {
                                            sequence = -1;
                                        }
                                        else
                                        {
                                            _sequenceResult++;
                                            SendCommand("GV" + _DecodeArrayStart + (_sequenceResult + _DecodeArrayStartRow).ToString("000", CultureInfo.InvariantCulture) + "\r\n", _socket2);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        sequence = -1;
                                    }
                                }
                                break;

                        }

                    }
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Every end or abort of a Cognex read assigns this property. While _ReadState is true, it
        /// reports once, based on the step reached before the assignment. Step 2 with zero codes,
        /// or step 3 with the last index fetched, raises EndRead with the counts. Anything else
        /// raises an error Message with the step and counters. The new value is stored in every
        /// case.
        /// </summary>
        private int sequence
        {
            set
            {
                try
                {
                    if (_ReadState == true)
                    {
                        _ReadState = false;
                        switch (_sequence)
                        {
                            case 2:
                                if (_CodeCount == 0)
                                {
                                    OnM400Read(this, CameraMsgTypeEnum.EndRead, "<CodeCount>" + _CodeCount + "</CodeCount><DeCodeCount>" + _DecodeCount + "</DeCodeCount>");
                                }
                                else
                                {
                                    OnM400Read(this, CameraMsgTypeEnum.Message, " Read Error to " + _IP + ":" + _IPPort + " State " + _sequence.ToString(CultureInfo.InvariantCulture) + " BCL " + _sequenceResult.ToString(CultureInfo.InvariantCulture) + " CodeCount " + _CodeCount + " DecodeCount " + _DecodeCount);
                                }
                                break;

                            case 3:
                                if (_CodeCount - 1 == _sequenceResult)
                                {
                                    OnM400Read(this, CameraMsgTypeEnum.EndRead, "<CodeCount>" + _CodeCount + "</CodeCount><DeCodeCount>" + _DecodeCount + "</DeCodeCount>");
                                }
                                else
                                {
                                    OnM400Read(this, CameraMsgTypeEnum.Message, " Read Error to " + _IP + ":" + _IPPort + " State " + _sequence.ToString(CultureInfo.InvariantCulture) + " BCL " + _sequenceResult.ToString(CultureInfo.InvariantCulture) + " CodeCount " + _CodeCount + " DecodeCount " + _DecodeCount);
                                }
                                break;

                            default:
                                OnM400Read(this, CameraMsgTypeEnum.Message, " Read Error to " + _IP + ":" + _IPPort + " State " + _sequence.ToString(CultureInfo.InvariantCulture) + " CodeCount " + _CodeCount + " DecodeCount " + _DecodeCount);
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                }
                _sequence = value;
            }
        }

        #region " TCP "
        /// <summary>
        /// Connect loop for the first socket. Each pass creates a socket, connects, posts a
        /// receive, and then polls. When polling stops without a stop request, the finally block
        /// closes the socket and the next pass reconnects at once.
        /// </summary>
        private void WorkerThread()
        {
            bool loop = true;
            bool keepalive = true;
            DateTime lastKeepAlive = DateTime.Now;
            // The 10 s Cognex keep-alive timer starts when the thread starts, not at each connect.
            TimeSpan keepAliveInterval = new TimeSpan(0, 0, 0, 10, 0);

            // Boucle principale            
            while (loop)
            {
                _TryConnected = true;
                _socket = new Socket(AddressFamily.InterNetwork,
                       SocketType.Stream,
                       ProtocolType.Tcp);

                try
                {
                    // Connexion au serveur
                    _socket.Connect(_IP, int.Parse(_IPPort));

                    if (_socket.Connected == true)
                    {
                        _Connected = true;
                        // Dès qu'un envoi du serveur est en cours de reception on déclenche l'event receive callback                        
                        _socket.BeginReceive(_ReceiveBuffer, 0, _ReceiveBufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);

                        keepalive = true;

                        // In triggered mode, a Datalogic camera is sent "1", "2", "1" with 100 ms
                        // gaps right after connecting.
                        if (!_continuous && _typeCam == TypeCam.Datalogic_M400)
                        {
                            string message = "1";
                            SendCommand(message, _socket);
                            Thread.Sleep(100);
                            message = "2";
                            SendCommand(message, _socket);
                            Thread.Sleep(100);
                            message = "1";
                            SendCommand(message, _socket);
                        }

                        OnM400Read(this, CameraMsgTypeEnum.Message, " CAMERA Connecetd to " + _IP + ":" + _IPPort);
                    }

                    // Ends the connection when the socket reports it is disconnected, when
                    // ReceiveCallback has cleared _Connected because the peer closed, or when the
                    // local end point starts with 0.0.0.0. Otherwise it waits up to _delDuring ms
                    // for the stop event, which also ends the outer loop.
                    while (keepalive == true)
                    {
                        // Maintien de la connexion Cognex toutes les 10 secondes
                        if (_typeCam == TypeCam.Cognex_IS5605 && DateTime.Now - lastKeepAlive >= keepAliveInterval)
                        {
                            SendCommand("\r\n", _socket);
                            lastKeepAlive = DateTime.Now;
                        }

                        if (!_socket.Connected || !_Connected)
                            keepalive = false;                        

                        else if (_socket.LocalEndPoint.ToString().IndexOf("0.0.0.0", StringComparison.InvariantCultureIgnoreCase) == 0)
                            keepalive = false;

                        // Attendre sur le Reset event l'arrêt du Thread principal
                        else if (_eventStop.WaitOne(_delDuring, false))
                        {
                            loop = false;
                            keepalive = false;
                        }
                    }
                }

                catch (Exception ex)
                {
                    try
                    {
                        _Connected = false;
                        OnM400Read(this, CameraMsgTypeEnum.Message, " Erreur Connexion " + ex.Message);
                        // StopDevice sets _eventStop, so the WaitOne below returns at once and the
                        // loop ends; after a connection error this worker does not retry.
                        // StopDevice also signals WorkerThread2.
                        StopDevice();
                        if (_eventStop.WaitOne(5000, false))
                        {
                            loop = false;
                            keepalive = false;
                        }
                    }
                    catch (Exception ex2)
                    {
                        EventLogManager.WriteEntry("Camera 2d Workerthread Source : " + ex2.Source + " Message :" + ex2.Message + " Type :" + ex2.GetType() + " Trace :" + ex2.StackTrace, System.Diagnostics.EventLogEntryType.Error);
                    }
                }
                finally
                {
                    try
                    {
                        // Runs after every connection attempt, whether it succeeded or failed.
                        _TryConnected = false;
                        _Connected = false;
                        try
                        {
                            // Envoi Stop Read                            
                            if (_typeCam == TypeCam.Datalogic_M400 && _socket.Connected && !_continuous) // SI Datalogic Envoie Commande Fermeture du Port Serie
                            {
                                string message = "2";
                                SendCommand(message, _socket);
                                Thread.Sleep(1000);
                            }

                            if (_socket.Connected)
                                _socket.Shutdown(SocketShutdown.Both);
                        }
                        catch (Exception)
                        {
                            // L'autre machine peut se deconnecter sans passer par le socket Shutdown dans ce cas, pas besoin d'Envoyé le Shutdown càd ne rien faire                            
                        }
                        // ReceiveCallback ignores a receive that completes while _socket is null.
                        _socket.Close();_socket = null;

                        // Si Thread Stop quitter directement la boucle, permet de quitter le thread dans ce cas le finally est éxecuté
                        if (_eventStop.WaitOne(0, false))
                        {
                            loop = false;
                            keepalive = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        EventLogManager.WriteEntry("Camera 2d Workerthread finally Source : " + ex.Source + " Message :" + ex.Message + " Type :" + ex.GetType() + " Trace :" + ex.StackTrace, System.Diagnostics.EventLogEntryType.Error);
                    }
                }
            }
            try
            {
                // Raised once, after the outer loop ends, when a handler exists and WaitRespons is
                // true.
                if (OnM400Read != null)
                {
                    if (WaitRespons)
                        OnM400Read(this, CameraMsgTypeEnum.DeviceStopped, "Device Stopped");
                }
            }
            catch { }
        }

        /// <summary>
        /// Connect loop for the second socket, which mirrors WorkerThread. It sends no keep-alive
        /// and does not check _Connected. It does not raise DeviceStopped when it ends.
        /// </summary>
        private void WorkerThread2()
        {
            bool loop = true;
            bool keepalive = true;

            // Boucle principale            
            while (loop)
            {
                _TryConnected = true;
                _socket2 = new Socket(AddressFamily.InterNetwork,
                       SocketType.Stream,
                       ProtocolType.Tcp);

                try
                {
                    // The port here is fixed by camera type; the constructor's port is not used
                    // for this socket.
                    int port = 23; //telnet
                    if (_typeCam == TypeCam.Datalogic_M400)
                        port = 51237;

                    // Connexion au serveur
                    _socket2.Connect(_IP, port);

                    if (_socket2.Connected == true)
                    {
                        // Dès qu'un envoi du serveur est en cours de reception on déclenche l'event receive callback                        
                        _socket2.BeginReceive(_ReceiveBuffer2, 0, _ReceiveBufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback2), null);

                        keepalive = true;
                    }

                    while (keepalive == true)
                    {
                        if (!_socket2.Connected)
                        { keepalive = false; }

                        else if (_socket2.LocalEndPoint.ToString().IndexOf("0.0.0.0", StringComparison.InvariantCultureIgnoreCase) == 0)
                            keepalive = false;

                        // Attendre sur le Reset event l'arrêt du Thread principal
                        else if (_eventStop2.WaitOne(_delDuring, false))
                        {
                            loop = false;
                            keepalive = false;
                        }
                    }
                }

                catch (Exception ex)
                {
                    try
                    {
                        OnM400Read(this, CameraMsgTypeEnum.Message, " Erreur Connexion " + ex.Message);
                        // StopDevice also stops WorkerThread. It sets _eventStop2, so this
                        // worker ends too.
                        StopDevice();
                        if (_eventStop2.WaitOne(5000, false))
                        {
                            loop = false;
                            keepalive = false;
                        }
                    }
                    catch (Exception ex2)
                    {
                        EventLogManager.WriteEntry("Camera 2d Workerthread2 Source : " + ex2.Source + " Message :" + ex2.Message + " Type :" + ex2.GetType() + " Trace :" + ex2.StackTrace, System.Diagnostics.EventLogEntryType.Error);
                    }
                }
                finally
                {
                    try
                    {
                        _TryConnected = false;
                        if (_socket2.Connected)
                            _socket2.Shutdown(SocketShutdown.Both);

                        _socket2.Close();_socket2 = null;

                        // Si Thread Stop quitter directement la boucle, permet de quitter le thread dans ce cas le finally est éxecuté
                        if (_eventStop2.WaitOne(0, false))
                        {
                            loop = false;
                            keepalive = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        EventLogManager.WriteEntry("Camera 2d Workerthread finally 2 Source : " + ex.Source + " Message :" + ex.Message + " Type :" + ex.GetType() + " Trace :" + ex.StackTrace, System.Diagnostics.EventLogEntryType.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Encodes the text as ASCII, so characters outside ASCII are sent as '?'. A null or
        /// disconnected socket sends nothing, and send errors are swallowed.
        /// </summary>
        public void SendCommand(string sendData, Socket socket)
        {
            lock (_Sync)
            {
                try
                {
                    if (socket.Connected)
                        // Envoi les datas au serveur via le socket
                        socket.Send(System.Text.Encoding.ASCII.GetBytes(sendData));
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Closes the stop events and the sockets but does not stop the worker threads. StopDevice
        /// sets those events, so call StopDevice before disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_eventStop != null)
                    _eventStop.Close();
                if (_eventStop2 != null)
                    _eventStop2.Close();

                if (_socket != null)
                    _socket.Close();
                if (_socket2 != null)
                    _socket2.Close();
            }
        }

        #endregion
        public void Dispose()
        {
            Dispose(true);
            // Désormais, Gc.Collect() ne tentera pas d'inscrire une nouvelle
            // destruction de cet objet (via un appel au Destruturcteur).
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only raises DeviceStopped (when WaitRespons is true) and then ends.
        /// </summary>
        public void WorkerThreadHalconDevice()
        {            
            try
            {
                if (OnM400Read != null)
                {
                    if (WaitRespons)
                        OnM400Read(this, CameraMsgTypeEnum.DeviceStopped, "Device Stopped");
                }
            }
            catch { }
        }       

        /// <summary>
        /// Only raises EndRead with "End Read" and then ends.
        /// </summary>
        public void WorkerThreadCaptureBarCode()
        {            
            try
            {
                if (OnM400Read != null)
                {
                    OnM400Read(this, CameraMsgTypeEnum.EndRead, "End Read");
                }
            }
            catch { }
        }        
    }
}
