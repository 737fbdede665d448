/*
 * Event data that carries one client message; the message is set at construction and can only be
 * read afterwards.
 */
using System;

namespace EVTAVAN.ARC.Engine
{
    public class TCPMsgReceivedEventArgs : EventArgs
    {
        private ClientMsgBase _Msg;
        public ClientMsgBase Msg
        {
            get { return _Msg; }
        }
        /// <summary>
        /// Private, so every instance carries a message.
        /// </summary>
        private TCPMsgReceivedEventArgs()
        {
        }
        public TCPMsgReceivedEventArgs(ClientMsgBase msg)
        {
            _Msg = msg;
        }
    }
}
