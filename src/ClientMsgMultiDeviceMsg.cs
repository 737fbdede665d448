/*
 * Wraps an array of device messages under the MultiDeviceMsg type; only the one-argument
 * constructor sets that type.
 */
using System;
using System.Xml.Serialization;

namespace EVTAVAN.ARC.Engine
{
    [Serializable]
    public class ClientMsgMultiDeviceMsg : ClientMsgBase
    {
        protected SubscribaleDeviceMsg[] _Messages;

        public SubscribaleDeviceMsg[] Messages
        {
            get { return _Messages; }
        }

        public ClientMsgMultiDeviceMsg()
        {
        }
        public ClientMsgMultiDeviceMsg(SubscribaleDeviceMsg[] messages)
        {
            _MessageType = ClientMsgTypeEnum.MultiDeviceMsg;
            _Messages = messages;
        }
        public override string  GetMonitoringMessage()
        {
            // An array's ToString yields only its type name, so the count carries the content:
            // three messages give "... { MsgCount=3}".
            return "ClientMsg: " + _Messages.ToString() + " { MsgCount=" + _Messages.Length + "}";
        }
    }
}
