/*
 * Messages handed to clients share a type tag, which subclasses set, and a creation time taken
 * from the local clock in the constructor.
 */
using System;
using System.Xml.Serialization;

namespace EVTAVAN.ARC.Engine
{
    [Serializable]
    public abstract class ClientMsgBase : Admin.IGetMonitoringMessage
    {
        protected ClientMsgTypeEnum _MessageType;
        protected DateTime _TimeStamp;

        public abstract string GetMonitoringMessage();

        public ClientMsgTypeEnum MessageType 
        {
            get { return _MessageType; }
        }

        public DateTime TimeStamp
        {
            get { return _TimeStamp; }
        }

        public ClientMsgBase()
        {
            _TimeStamp = DateTime.Now;
        }
    }
}
