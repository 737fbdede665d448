/*
 * Wraps a single device message. Only the one-argument constructor sets the DeviceMsg type, and
 * the monitoring text needs the wrapped message to be non-null.
 */
using System;
using System.Xml.Serialization;

namespace EVTAVAN.ARC.Engine
{
    [Serializable]
    public class ClientMsgDeviceMsg : ClientMsgBase
    {
        protected SubscribaleDeviceMsg _Message;

        public SubscribaleDeviceMsg Message 
        {
            get { return _Message; }
        }

        public ClientMsgDeviceMsg()
        {
        }
        public ClientMsgDeviceMsg(SubscribaleDeviceMsg msg)
        {
            _MessageType = ClientMsgTypeEnum.DeviceMsg;
            _Message = msg;
        }
        public override string  GetMonitoringMessage()
        {
            return "RFIDReaderMsg: " + _Message.ToString() + " {" + _Message.GetMonitoringMessage() + "}";
        }
    }
}
