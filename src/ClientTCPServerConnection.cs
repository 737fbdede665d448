using System;
using System.Net.Sockets;


namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// ClientTCPServerConnection contains information about the connection of a TCP server to a Read TCP client.
    /// </summary>
    public class ClientTCPServerConnection
    {
        /// <summary>
        ///  Returns the client associated with the connection.
        /// </summary>
        public uint ClientId { get { return _ClientId; } }

        /// <summary>
        /// Returns the handler of the client socket.
        /// </summary>
        public Socket Handler { get { return _Handler; } }

        // Members of the class
        internal uint _ClientId;
        internal Socket _Handler;
        /// <summary>
        /// Each connection receives into its own buffer and keeps its own unfinished message, so
        /// clients sending at the same time do not mix their data.
        /// </summary>
        internal byte[] _ReceiveBuffer;
        internal byte[] _PendingBuffer;
        /// <summary>
        /// Lock objects are separate so sending and the acknowledge bookkeeping do not block each
        /// other.
        /// </summary>
        internal object _Sync = new object();
        /// <summary>Set once the socket is closed and dropped, so the connection's loop ends.</summary>
        internal System.Threading.ManualResetEvent _Closed = new System.Threading.ManualResetEvent(false);
        protected object ObjectsWaitingForAckSync = new object();
        protected object SocketSendSync = new object();


        /// <summary>
        /// Sends the specified Characters to the socket.
        /// </summary>
        /// <param name="buffer"> Buffer to send.</param>
        /// <param name="s">Socket to send to.</param>
        /// <param name="ackNeeded">If set to true, a waiting period for acknowledge is started.</param>
        /// <returns>Returns true if send action executed without errors.</returns>
        public bool SendBufferChar(Byte[] buffer, Socket s, bool ackNeeded)
        {
            bool retVal = false;

            try
            {
                // Sends are serialized so buffers from several threads do not interleave on the
                // socket.
                lock (SocketSendSync)
                {
                    // The socket passed in is used, not the Handler of this connection.
                    s.Send(buffer);
                }

                if (ackNeeded)
                    lock (ObjectsWaitingForAckSync)
                    {
                    }

                retVal = true;
            }
            catch (SocketException ex)
            {
                // Socket errors go to the caller, and any other exception makes the method return
                // false.
                throw ex;
            }
            catch
            {
            }

            return retVal;
        }
    }
}
