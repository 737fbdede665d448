using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using CompactFormatter;
using System.Xml.Serialization;
using System.Globalization;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    ///  Semplifica la scrittura del codice per la gestione delle comunicazioni con un Socket
    /// </summary>
    public class NetworkSocketIOHelper : IDisposable
    {
        /// <summary>
        /// ID of the client that opened the socket
        /// </summary>
        protected UInt32 _ClientId = 0;
        /// <summary>
        /// ID of the client that opened the socket
        /// </summary>
        public UInt32 ClientId
        {
            get { return _ClientId; }
            set { _ClientId = value; }
        }
        /// <summary>
        /// Timeout (in milliseconds) after which an object that require an Ack but
        /// does not receive it will be retransmitted
        /// </summary>
        protected Int32 _Timeout = 2000;
        /// <summary>
        /// Timeout (in milliseconds) after which an object that require an Ack but
        /// does not receive it will be retransmitted
        /// </summary>
        public Int32 Timeout
        {
            get { return _Timeout; }
            // The old timer is disposed and a new one is built under _TimeoutSync, so the
            // finalizer never disposes a timer that is being replaced. The new value is both the
            // timer period and the retransmission age threshold.
            set
            {
                // aggiorno timeout
                _Timeout = value;
                // ed il timer cha gestisce gli Ack
                lock (_TimeoutSync)
                {
                    _TimeoutTimer.Dispose();
                    _TimeoutTimer = new Timer(TimerCallback, null, _Timeout, _Timeout);
                }
            }
        }

        /// <summary>
        /// Both queues come from SafeObjectQueueFactory with the same argument and are shared with
        /// whichever threads drain them. EnqueueTop is used here for urgent items: retransmissions
        /// and control objects.
        /// </summary>
        internal SafeObjectQueue<byte[]> ObjectToSendQueue;
        internal SafeObjectQueue<object> ReceivedObjectQueue;
        /// <summary>
        /// Keyed by the packet ID from the header. Read and written only under
        /// ObjectsWaitingForAckSync, including from the timer thread.
        /// </summary>
        internal Dictionary<uint, ObjectWaitingForAck> ObjectsWaitingForAck = new Dictionary<uint, ObjectWaitingForAck>();

        protected object ObjectsWaitingForAckSync = new object();
        /// <summary>
        /// We use only 1 thread to read from the socket
        /// to avoid the only interleaving problem that 
        /// multithreading can cause (reading from several threads
        /// will make real good sense that may be perceived as a problem
        /// and adding locks we lose the advantage of multithreading).
        /// Instead we use this lock to safely send data: only 1 thread can
        /// send data at a time.
        /// </summary>
        protected object SocketSendSync = new object();
       
        internal Timer _TimeoutTimer;
        /// <summary>
        /// Lock per accedere a _TimeoutTimer
        /// </summary>
        private object _TimeoutSync = new object();

        #region Letture con in_avail
        // qui ci sono dati che devo ancora leggere perchè mi ha restituito in_avail quando li hanno visti
        private bool _PRDExist = false;
        /// <summary>
        /// The pending, unprocessed bytes are _PRDBuffer[_PRDOffset .. _PRDOffset + _PRDLength).
        /// They are meaningful only while _PRDExist is true.
        /// </summary>
        private byte[] _PRDBuffer;
        private int _PRDLength;
        private int _PRDOffset;



        #endregion


        /// <summary>
        /// Crea l'oggetto assegnano il client ID passato come parametro
        /// </summary>
        /// <param name="clientId"></param>
        public NetworkSocketIOHelper(uint clientId)
        {

            ObjectToSendQueue = SafeObjectQueueFactory.CreateQueue<byte[]>(false);
            ReceivedObjectQueue = SafeObjectQueueFactory.CreateQueue<object>(false);


            _ClientId = clientId;
            // The timer starts with the 2000 ms default both as due time and as period.
            _TimeoutTimer = new Timer(TimerCallback, null, _Timeout, _Timeout);
            _UnitDefault = "";
        }

        /// <summary>
        /// Crea l'oggetto assegnando il clientID e il timeout passato come parametro
        /// </summary>
        /// <param name="clientId"></param>
        /// <param name="timeout"></param>
        public NetworkSocketIOHelper(uint clientId, int timeout)
            : this(clientId)
        {
            _Timeout = timeout;
        }
        /// <summary>
        /// Distruttore dell'oggetto
        /// </summary>
        ~NetworkSocketIOHelper()
        {
            lock (_TimeoutSync)
            {
                _TimeoutTimer.Dispose();
            }
        }

        #region Reception

        public bool PendingReceiveData
        {
            get { return _PRDExist; }
        }

        #endregion

        #region Timeout callback

        /// <summary>
        /// Runs on a thread-pool thread. An object is re-queued only when it is older than
        /// _Timeout. Its timestamp is then reset, so each pending object is retransmitted at most
        /// once per timeout rather than on every tick.
        /// </summary>
        private void TimerCallback(object stateInfo)
        {
            DateTime actualTime = DateTime.Now;
            lock (ObjectsWaitingForAckSync)
            {
                foreach (ObjectWaitingForAck obj in ObjectsWaitingForAck.Values)
                {
                    // se sono passati più milliseconds del tempo di timeout retransmit
                    if ((actualTime - obj.Timestamp).TotalMilliseconds > _Timeout)
                    {
                        ObjectToSendQueue.EnqueueTop(obj.Obj);
                        obj.Timestamp = actualTime;
                    }
                }
            }
        }

        #endregion
        /// <summary>
        /// Returns null on any serialization failure. Inside SendBuffer a null buffer makes
        /// buffer.Length throw, and the general catch there turns that into false.
        /// </summary>
        public static byte[] SerializeObject(object obj)
        {
            try
            {
                MemoryStream ms = new MemoryStream();
                CompactFormatter.CompactFormatter f = new CompactFormatter.CompactFormatter();

                f.Serialize(ms, obj);
                return ms.ToArray();
            }
            catch
            {
                return null;
            }
        }

        #region ClientID

        /// <summary>
        /// Starts at 1, so 0 is not handed out until the counter wraps past 4294967295.
        /// ProcessBuffer treats a _ClientId of 0 as "not assigned yet".
        /// </summary>
        private static uint _ClientIDCounter = 1;
        private static object _ClientIDCounterLock = new object();

        /// <summary>
        /// Restituisce al chiamante un ID univoco
        /// </summary>
        /// <returns></returns>
        public static UInt32 GetNewClientID()
        {
            uint clientId;
            // lock per gestione attendibile dell'ID
            lock (_ClientIDCounterLock)
            {
                // assegno l'ID
                clientId = _ClientIDCounter;
                // incremento il contatore dell'ID in modo tale che il prossimo chiamante 
                // ne ottenga uno valido
                _ClientIDCounter++;
            }
            // restituisco l'ID
            return clientId;
        }

        #endregion

        /// <summary>
        /// Control commands and messages are sent without an Ack. ProcessBuffer on the receiving
        /// side never acknowledges them either.
        /// </summary>
        public bool SendControlCommand(NetworkCmdBase cmd, Socket s)
        {
            return SendBuffer(SerializeObject(cmd), s, false);
        }

        public bool SendControlMessage(NetworkMsgBase msg, Socket s)
        {
            return SendBuffer(SerializeObject(msg), s, false);
        }

        public bool SendRPC(NetworkRPCMsg msg, Socket s)
        {
            bool ret = false;
            try
            {

                ret =  SendBuffer(SerializeObject(msg), s, false);
            }
            catch
            {
                
            }
       

            return ret;
        }

        /// <summary>
        /// Send buffer to client requesting an ack
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        public bool SendBuffer(byte[] buffer, Socket s)
        {
            return SendBuffer(buffer, s, true);
        }

        public bool SendBufferChar(byte[] buffer, Socket s,bool ackNeeded)
        {
            bool ret = false;

            try
            {
                // this operation has to be atomic
                lock (SocketSendSync)
                {
                    // The raw bytes go out with no NetworkObjectHeader. This is the send side of
                    // the "<msg>" text framing that ProcessBufferChar parses.
                    s.Send(buffer);
                }

                if (ackNeeded)
                {
                    lock (ObjectsWaitingForAckSync)
                    {
                    }
                }
                ret = true;
            }
            catch (SocketException ex)
            {
                throw ex;
            }
            catch (Exception e1)
            {

            }

            return ret;
        }
        /// <summary>
        /// Frame layout: a header built from the payload length and _ClientId, then the payload.
        /// SocketException is rethrown so the caller sees the connection failure. Any other
        /// exception yields false.
        /// </summary>
        private bool SendBuffer(byte[] buffer, Socket s, bool ackNeeded)
        {
            bool ret = false;

            try
            {
                NetworkObjectHeader header = new NetworkObjectHeader((uint)buffer.Length, _ClientId);

                // this operation has to be atomic
                lock (SocketSendSync)
                {
                    int lenSendHeader = s.Send(header.Buffer);
                    if (lenSendHeader != header.Buffer.GetLength(0)) ret = false;
                    else
                    {
                        lenSendHeader = s.Send(buffer);
                        if (lenSendHeader != buffer.GetLength(0)) ret = false;
                    }
                }

                // if ack needed put the object in the objectsWaitingForAck list
                // obviously this has to be thread safe too 
                if (ackNeeded & ret)
                {
                    lock (ObjectsWaitingForAckSync)
                    {
                        ObjectsWaitingForAck.Add(header.PacketID, new ObjectWaitingForAck(buffer));
                    }
                }
                ret = true;
            }
            catch (SocketException ex) {
                throw ex;
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// Sends only the header, with no payload. ProcessBuffer reads an Ack or Nack as exactly 16
        /// bytes.
        /// </summary>
        protected bool SendAck(uint clientId, uint packetId, Socket s)
        {
            bool ret = false;

            try
            {
                // create the ack header
                NetworkObjectHeader headerAck = new NetworkObjectHeader(NetworkObjectTypeEnum.Ack, clientId, packetId);

                // this operation has to be atomic
                lock (SocketSendSync)
                {
                    s.Send(headerAck.Buffer);
                }

                ret = true;
            }
            catch
            {
            }

            return ret;
        }

        /// <summary>
        /// The peer answers a matching Nack by putting the original buffer back at the front of its
        /// send queue.
        /// </summary>
        protected bool SendNack(uint clientId, uint packetId, Socket s)
        {
            bool ret = false;

            try
            {
                // create the nack header
                NetworkObjectHeader headerNack = new NetworkObjectHeader(NetworkObjectTypeEnum.Nack, clientId, packetId);

                // this operation has to be atomic
                lock (SocketSendSync)
                {
                    s.Send(headerNack.Buffer);
                }

                ret = true;
            }
            catch
            {
            }

            return ret;
        }

        #region Reception (and process) helpers

        /// <summary>
        /// Buffer length used to receive data from the network
        /// </summary>
        private const int _ReceiveBufferSize = 1024 * 10;
        /// <summary>
        /// Buffer length used to receive data from the network
        /// </summary>
        public static int ReceiveBufferSize
        {
            get { return _ReceiveBufferSize; }
        }
        /// <summary>
        /// Buffer used to receive data from the network
        /// </summary>
        private Byte[] _ReceiveBuffer = new Byte[1024*10];

        /// <summary>
        /// Get the buffer where incoming data can be copied
        /// </summary>
        /// <returns></returns>
        public byte[] GetReceiveBuffer()
        {
            return _ReceiveBuffer;
        }

        /// <summary>
        /// Do all the job: extract objects from within the buffer,
        /// process them and send acks if needed.
        /// </summary>
        /// <param name="receivedBuffer">buffer received from the network</param>
        /// <param name="receivedLength">length of the received buffer</param>
        /// <param name="handler">Socket used to communicate with peer</param>
        /// <returns>true if buffered data is ready to be processed immediately, false otherwise</returns>
        internal bool ProcessBuffer(Byte[] receivedBuffer, int receivedLength, Socket handler)
        {
            // buffer per deserializzare l'oggetto
            MemoryStream ms = new MemoryStream();

            // buffer considerato per l'analisi
            byte[] srcBuffer = null;

            // ho dei dati ancora da considerare?
            if (_PRDExist)
            {
                // ho ricevuto ulteriori dati da considerare?
                if (receivedLength > 0)
                {
                    // ho dati da considerare
                    srcBuffer = new byte[_PRDLength + receivedLength];
                    Array.Copy(_PRDBuffer, _PRDOffset, srcBuffer, 0, _PRDLength);
                    Array.Copy(receivedBuffer, 0, srcBuffer, _PRDLength, receivedLength);
                    _PRDExist = false;
                    _PRDBuffer = null;
                    _PRDOffset = 0;
                    _PRDLength = 0;
                    
                }
                else
                {
                    // non ho ulteriori dati da considerare: processo subito quelli che ho
                    if (_PRDOffset > 0)
                    {
                        // buffer bufferizzato + pointed 
                        srcBuffer = new byte[_PRDLength];
                        Array.Copy(_PRDBuffer, _PRDOffset, srcBuffer, 0, _PRDLength);
                    }
                    else
                    {
                        // ho già i dati ottimi
                        srcBuffer = _PRDBuffer;
                    }
                    _PRDBuffer = null;
                    _PRDExist = false;
                    _PRDOffset = 0;
                    _PRDLength = 0;
                   
                }
            }
            else
            {
                // inizializzo il buffer da esaminare
                srcBuffer = new byte[receivedLength];
                Array.Copy(receivedBuffer, srcBuffer, receivedLength);
            }
            
            // analizzo il buffer dei pacchetti ricevuti 
            // verifico se ho abbastanza per costruire una intestazione dell'oggetto
            if (srcBuffer.Length < 16)
            {
                _PRDBuffer = srcBuffer;
                _PRDExist = true;
                _PRDOffset = 0;
                _PRDLength = srcBuffer.Length;
                // attendo abbastanza dati per processare l'oggetto
                return false;
            }
            // costruisco la testata
            NetworkObjectHeader header = new NetworkObjectHeader(srcBuffer);
            // On an invalid header, FindMagic locates a later header start. The bytes before it
            // are dropped. If none is found, the whole buffer and all pending state are discarded.
            if (!header.IsValid)
            {
                // in cerca della testata, in verità di una parte dell'oggetto iniziale
                int pointer = NetworkObjectHeader.FindMagic(srcBuffer, srcBuffer.Length);
                if (-1 == pointer)
                {
                    // non ho fondato niente
                    _PRDBuffer = null;
                    _PRDExist = false;
                    _PRDOffset = 0;
                    _PRDLength = 0;
                    return false;
                }
                // devo uscire perchè  non ho abbastanza byte?
                byte[] newBuffer = new byte[srcBuffer.Length - pointer];
                Array.Copy(srcBuffer, pointer, newBuffer, 0, srcBuffer.Length - pointer);
                srcBuffer = newBuffer;
                if (srcBuffer.Length < 16)
                {
                    _PRDBuffer = srcBuffer;
                    _PRDLength = srcBuffer.Length;
                    _PRDExist = true;
                    return false;
                }
                header.SetBuffer(srcBuffer);
            }
            else if (_ClientId == 0)
            {
                // se non ho assegnato ancora il Client ID lo assegno
                _ClientId = header.ClientID;
            }

            // NOTA: fino a questo punto il client ID lo sto guadagnando, dopo lo verifico sempre

            // è un Ack o un Nack?
            if (header.IsAckOrNack)
            {
                // Si', so cosa farne
                lock (ObjectsWaitingForAckSync)
                {
                    // verifico la validità dell'Ack
                    if (_ClientId == header.ClientID && ObjectsWaitingForAck.ContainsKey(header.PacketID))
                    {
                        // tratto l'ack o il nack
                        if (header.IsNack)
                        {
                            // Nack, rispedisco l'oggetto (considerato urgente quindi lo sposto
                            // all'iniziio dell'elenco)
                            ObjectToSendQueue.EnqueueTop(ObjectsWaitingForAck[header.PacketID].Obj);
                        }
                        else
                        {
                            // Ack, elimino l'oggetto da quelli in attesa di conferma
                            ObjectsWaitingForAck.Remove(header.PacketID);
                        }
                    }
                }
                // cerco altri oggetti nel buffer corrente
                if ((srcBuffer.Length - 16) > 0)
                {
                    _PRDBuffer = srcBuffer;
                    _PRDLength = srcBuffer.Length - 16;
                   _PRDExist = true;
                   
                   _PRDOffset = 16;
                    // ci sono dati da analizzare subito
                    return true;
                }
                return false;
            }
            else if (header.Size > (uint)(srcBuffer.Length - 16))
            {
                // ho ricevuto idati incompleti
                _PRDBuffer = srcBuffer;
                _PRDLength = srcBuffer.Length;
                _PRDExist = true;
                _PRDOffset = 0;
                // fermati e ricevi altri dati
                return false;
            }
            else
            {
                bool dataReadyToProcess = false;

                // tutto ok, altri oggetti da processare contenuti nel buffer corrente?
                ms.Write(srcBuffer, 16, (int)header.Size);

                // inizializzo l'altro o gli altri oggetti nel buffer
                if ((srcBuffer.Length - 16 - (long)header.Size) > 0)
                {
                    _PRDBuffer = srcBuffer;
                    _PRDLength = srcBuffer.Length - 16 - (int)header.Size;
                    _PRDExist = true;
                    _PRDOffset = 16 + (int)header.Size;
                    dataReadyToProcess = true;
                }

                // processo l'oggetto normalmente
                try
                {
                    ms.Seek(0, SeekOrigin.Begin);
                    CompactFormatterPlus compactFormatterPlus = new CompactFormatterPlus();
                    object obj = ((CompactFormatter.CompactFormatter)compactFormatterPlus).Deserialize(ms);
                    if (obj is NetworkCmdBase || obj is NetworkMsgBase)
                    {
                        // Control objects are not acknowledged and go ahead of ordinary objects
                        // already queued.
                        ReceivedObjectQueue.EnqueueTop(obj);
                    }
                    else
                    {
                        // provo a processare l'oggetto se ci riesco 
                        // invio l'ack di ricezione dell'oggetto
                        if (SendAck(header.ClientID, header.PacketID, handler))
                        {
                            // infine mi metto in fila per processare l'oggetto stesso
                            ReceivedObjectQueue.Enqueue(obj);
                        }
                        // se non ricevo l'ack di invio dell'ack, amen!
                    }
                }
                catch
                {
                    // invio un Nack per richiedere gentilmente la retrasmissione dell'oggetto
                    SendNack(header.ClientID, header.PacketID, handler);
                }

                return dataReadyToProcess;
            }
        }

        #endregion
        #region Reception (and process) helpers

        /// <summary>
        /// Text framing from "&lt;msg&gt;" to a close marker that ends in a backslash and the
        /// letter t (8 characters, because of the escaped backslash). The carry-over lives in
        /// _PRDBuffer alone: _PRDExist, _PRDOffset and _PRDLength are not used here. Always returns
        /// false.
        /// </summary>
        internal bool ProcessBufferChar(Byte[] receivedBuffer, int receivedLength, Socket handler)
        {
            bool result = false;
            
                byte[] srcBuffer;
                int PointerOpen;
                int PointerClose;
                string OpenString = "<msg>";
                string CloseString = "</msg>\\t";
                MemoryStream ms = new MemoryStream();
                try
                {
                      // analizzo il buffer dei pacchetti ricevuti
                    if (_PRDBuffer != null && _PRDBuffer.Length > 0)
                        {
                            srcBuffer = new byte[receivedLength + _PRDBuffer.Length];
                           
                                Array.Copy(_PRDBuffer,  srcBuffer, _PRDBuffer.Length);
                               
                            
                            Array.Copy(receivedBuffer, 0, srcBuffer, _PRDBuffer.Length, receivedLength);
                        }
                        else
                        {
                            // inizializzo il buffer da esaminare
                            srcBuffer = new byte[receivedLength];
                            Array.Copy(receivedBuffer, srcBuffer, receivedLength);
                        }
                        // Cleared here and set again below only when some bytes must wait for the
                        // next call.
                        _PRDBuffer = null;
                        if (!string.IsNullOrEmpty(OpenString))
                        {
                            PointerOpen = BaseRoutine.FindInBuffer(OpenString, 0, srcBuffer);
                        }
                        else
                        {
                            PointerOpen = 0;
                        }

                        // cerca stringa in una zona di memoria byte a byte
                        if (!string.IsNullOrEmpty(CloseString))
                        {
                            PointerClose = BaseRoutine.FindInBufferInv(CloseString, PointerOpen, srcBuffer);
                        }
                        else
                        {
                            PointerClose = srcBuffer.Length;
                        }

                   
                    // controlla se ho ricevuto stringa open
                    if (PointerOpen < 0)
                    {
                        // non ho ricevuto stringa di apertura allora la devo aggiungere al buffer 
                        // anche se c'e' da aggiungere la stringa di chiusura
                        _PRDBuffer = new byte[srcBuffer.Length];
                        Array.Copy(srcBuffer, _PRDBuffer, srcBuffer.Length);
                    }
                    else
                    {
                        // ho ricevuto la stringa di apertura
                        if (PointerClose < 0)
                        {
                            // non ho ricevuto la fine pero' mi salvo le informazioni nel range
                            _PRDBuffer = new byte[srcBuffer.Length];
                            Array.Copy(srcBuffer, _PRDBuffer, srcBuffer.Length);
                        }
                        else
                        {
                            ms.SetLength(0);
                            if (PointerClose != srcBuffer.Length)
                            {
                                // mi salvo la rimanenza in un buffer temporaneo
                                ms.Write(srcBuffer, PointerOpen, (PointerClose - PointerOpen) + CloseString.Length);
                                _PRDBuffer = new byte[srcBuffer.Length - PointerClose - CloseString.Length];
                                Array.Copy(srcBuffer, PointerClose + CloseString.Length, _PRDBuffer, 0, srcBuffer.Length - PointerClose - CloseString.Length);
                            }
                            else
                            {
                                // riempo il buffer di memoria di quello che ho ricevuto
                                ms.Write(srcBuffer, 0, srcBuffer.Length);
                            }
                        }
                    }
                        try
                        {
                            if (ms != null && ms.Length > 0)
                            {
                                ms.Seek(0, SeekOrigin.Begin);

                                // spezzetta il messaggio un pezzetto alla volta
                                StreamReader reader = null;
                                string line;
                                try
                                {
                                    reader = new StreamReader(ms);
                                    // Each line may hold several "<msg>" elements, and
                                    // TreatmentMsg handles them one at a time.
                                    while ((line = reader.ReadLine()) != null)
                                    {
                                        TreatmentMsg(line);
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Every failure queues an ERR reply carrying a code and logs
                                    // it. BUF1 is for line handling, BUF2 for the stream step, and
                                    // BUF3 for assembling and searching the buffer.
                                    string errorCode = "BUF1";
                                    srcBuffer = System.Text.Encoding.ASCII.GetBytes("<msg><name type=\"r\"  status=\"fail\">ERR</name><rsn>" + errorCode + "</rsn></msg>\\t");
                                    if (srcBuffer != null)
                                    {
                                        ObjectToSendQueue.Enqueue(srcBuffer);
                                    }

                                    EventLogManager.WriteEntry("TCP CHAR SERVER BUF1  Error: " + e.Message, System.Diagnostics.EventLogEntryType.Error);
                                    
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            string errorCode = "BUF2";
                            srcBuffer = System.Text.Encoding.ASCII.GetBytes("<msg><name type=\"r\"  status=\"fail\">ERR</name><rsn>" + errorCode + "</rsn></msg>\\t");
                            if (srcBuffer != null)
                            {
                                ObjectToSendQueue.Enqueue(srcBuffer);
                            }

                            EventLogManager.WriteEntry("TCP CHAR SERVER  BUF2 Error: " + e.Message, System.Diagnostics.EventLogEntryType.Error);
                            
                        }
          
                }
                catch (Exception e)
                {
                    string errorCode = "BUF3"; 
                    srcBuffer = System.Text.Encoding.ASCII.GetBytes("<msg><name type=\"r\"  status=\"fail\">ERR</name><rsn>" + errorCode + "</rsn></msg>\\t");
                    if (srcBuffer != null)
                    {
                        ObjectToSendQueue.Enqueue(srcBuffer);
                    }

                   EventLogManager.WriteEntry("TCP CHAR SERVER BUF3 Error: " + e.Message, System.Diagnostics.EventLogEntryType.Error);
                    
                }
       
         
           
            return result;
        }

        /// <summary>
        /// getxmldel takes receivestring by ref and consumes it, which is what ends the loop. Only
        /// type "c" with the inner texts TR, SR, TDR or TDW produces a queued command. Anything
        /// else is skipped.
        /// </summary>
        private void TreatmentMsg(string receivestring)
        {
 
                string xmlToDeserialize = null;
                if (receivestring.Length > 0)
                {
                    xmlToDeserialize = BaseRoutine.getxmldel(ref receivestring, "msg");
                    while (xmlToDeserialize.Length > 0)
                    {
                        XmlNodeReaderTxt tmpXml = new XmlNodeReaderTxt();
                        tmpXml.decodeString(xmlToDeserialize);

                        string numReader = string.Empty;
                        string numUnit = string.Empty;
                        string typeMsg = string.Empty;

                        if (tmpXml.Attributes.ContainsKey("type"))
                        { typeMsg = tmpXml.Attributes["type"]; }
                        if (tmpXml.Attributes.ContainsKey("rN"))
                        { numReader = tmpXml.Attributes["rN"]; }
                        // A missing rU falls back to UnitDefault. If that is also empty, unit "10"
                        // is used.
                        if (tmpXml.Attributes.ContainsKey("rU"))
                        { numUnit = tmpXml.Attributes["rU"]; }
                        else
                            numUnit = _UnitDefault;
                        if (string.IsNullOrEmpty(numUnit))
                        {
                            numUnit ="10";
                        }

                        if (typeMsg == "c")
                        {
                            // comando
                            if (tmpXml.InnerText == "TR")
                            {
                                // comando start lettura
                                ReceivedObjectQueue.Enqueue(new ClientCmdReader(new ReaderUnitCmdStartRead(ReaderUnitStartType.Start, numReader, numUnit, "", "")));
                            }
                            if (tmpXml.InnerText == "SR")
                            {
                                // comando stop lettura
                                ReceivedObjectQueue.Enqueue(new ClientCmdReader(new ReaderUnitCmdStopRead(numReader, numUnit, "", "")));
                            }
                            if (tmpXml.InnerText == "TDR")
                            {
                                // comando start lettura
                                ReceivedObjectQueue.Enqueue(new ClientCmdReader(new ReaderUnitCmdStartRead(ReaderUnitStartType.StartReadData, numReader, numUnit, "", "")));
                            }
                            if (tmpXml.InnerText == "TDW")
                            {
                                //Start Write
                                string WriteData = BaseRoutine.getxml(xmlToDeserialize, "Data");
                                // The data length is formatted with the invariant culture, so the
                                // count string does not depend on the server's locale.
                                ReceivedObjectQueue.Enqueue(new ClientCmdReader(new ReaderUnitCmdStartWrite(numReader, numUnit,
                                                                         "WriteData","OFF","3","","",
                                                                         WriteData, Convert.ToString(WriteData.Length, CultureInfo.InvariantCulture))));                                
                            }
                        }
                        
                        // Waits 10 ms per message, so a line holding 5 messages takes at least 50
                        // ms.
                        Thread.Sleep(10);
                        if (receivestring.Length > 0)
                        {
                            xmlToDeserialize = BaseRoutine.getxmldel(ref receivestring, "msg");
                        }
                        else
                        {
                            xmlToDeserialize = "";
                        }
                    }
                }
           

        }



        #endregion

        /// <summary>
        /// Restituisce il primo endpoint IPV4 che riesce a risolvere il server specificato
        /// </summary>
        /// <param name="host"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        public static IPEndPoint GetIPV4EndPoint(string host, int port)
        {
            try
            {
                // ottengo la lista di indirizzi ip del server
                IPHostEntry he = Dns.GetHostEntry(host);
                // cerco il primo ipv4
                foreach (IPAddress ip in he.AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork) return new IPEndPoint(ip, port);
                }
            }
            catch (Exception)
            {
                // qui non ho nulla da fare 
            }
            // errore
            return null;
        }

        /// <summary>
        /// Libera la memoria utilizzata dall'oggetto socket (se gestito)
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // libero la mmoria allocata dal timer
                if (_TimeoutTimer != null) _TimeoutTimer.Dispose();

            }
        }

        /// <summary>
        /// Libero la memoria chiamando il metodo Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #region UnitDefault
        private string _UnitDefault;

        public string UnitDefault
        {
            get { return _UnitDefault; }
            set { _UnitDefault = value; }
        }
        #endregion
    }
}
