/*
 * Adapts a client-to-client RPC message into a SubscribaleDeviceMsg so ClientBase can queue it.
 * The destination client name serves as the device name, and the sub-item name is always empty.
 */
using System;
using System.Xml.Serialization;

namespace EVTAVAN.ARC.Engine
{
    [Serializable]
    public class ClientMsgRPCClient : SubscribaleDeviceMsg
    {
        protected RPCXmlTCPClientToClientMsg _Message;

        public sealed override string SubscribaleDeviceName 
        {
            // Without a wrapped message, the device name is empty rather than null.
            get { if (_Message != null) return _Message.ClientDestinationName; else return String.Empty; }
        }
        public override string SubscribaleSubItemName
        {
            get { return String.Empty; }
        }
        public RPCXmlTCPClientToClientMsg Message
        {
            get { return _Message; }
        }

        public ClientMsgRPCClient()
        {
        }
        public ClientMsgRPCClient(RPCXmlTCPClientToClientMsg msg)
        {
            _SubscribaleDeviceMsgType = TypeEnum.ClientRPC;
            _Message = msg;
        }
        public override string  GetMonitoringMessage()
        {
            return "RFIDReaderMsg: " + _Message.ToString();
        }
    }
}
