/*
 * Defines the messages a reader puts on its queue: the tag-read and end-of-read unit messages, the
 * two RPC messages between reader and client, and the event arguments that carry a message to
 * OnRFIDReaderMsg handlers. The unit messages get ReaderUnitMsg as their message type from
 * ReaderUnitMsgBase, while the RPC messages set their own type in both constructors. A client's
 * RPC request and the reader's reply are matched by the client ID and request ID that both carry.
 */
using System;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Tag read by a unit. TagID holds one or more ids separated by "|", each optionally followed
    /// by ":data".
    /// </summary>
    [Serializable]
    public class ReaderUnitMsgTagRead : ReaderUnitMsgBase
    {
        protected string _TagID;
        public string TagID { get { return _TagID; } }

        /// <summary>
        /// Leaves TagID null and the unit message type at its default, because ReaderUnitMsgBase()
        /// sets neither.
        /// </summary>
        public ReaderUnitMsgTagRead()
            : base()
        {

        }
        public ReaderUnitMsgTagRead(string tagID,
                                    string readerName,
                                    string unitName,
                                    string param1,
                                    string param2)
            : base(ReaderUnitMsgTypeEnum.TagRead, readerName, unitName, param1, param2)
        {
            _TagID = tagID;
        }
        public override string GetMonitoringMessage()
        {
            // TagID is written whole, so a read of several ids shows all of them with their "|"
            // separators.
            return "Data: " + _TagID + "  " + base.GetMonitoringMessage();
        }
    }
    //------------------------------------------------------------------------------------
    /// <summary>
    /// End of a read cycle of a unit, with the number of tags read during it.
    /// </summary>
    [Serializable]
    public class ReaderUnitMsgEndRead : ReaderUnitMsgBase
    {
        protected int _Count;
        public int Count { get { return _Count; } }

        public ReaderUnitMsgEndRead()
            : base()
        {

        }
        public ReaderUnitMsgEndRead(int count,
                                    string readerName,
                                    string unitName,
                                    string param1,
                                    string param2)
            : base(ReaderUnitMsgTypeEnum.EndRead, readerName, unitName, param1, param2)
        {
            _Count = count;
        }
        public override string GetMonitoringMessage()
        {
            // InvariantCulture makes the count read the same on any machine culture.
            return "Count: " + _Count.ToString(System.Globalization.CultureInfo.InvariantCulture) + "  " + base.GetMonitoringMessage();
        }
    }
    //------------------------------------------------------------------------------------
    /// <summary>
    /// Reply from the reader to an RPC request of a client; ClientBase queues it on the client it
    /// names without subscription or filters.
    /// </summary>
    [Serializable]
    public class RFIDReaderClientRPCResponseMsg : RFIDReaderMsgBase
    {
        /// <summary>
        /// This carries the client-to-reader RPC type, the opposite direction of the payload in
        /// RFIDReaderClientRPCRequestMsg.
        /// </summary>
        protected RPCXmlTCPClientToReaderMsg _RPCMsg;
        protected string _ClientName;
        protected uint _ClientID;
        protected int _RequestID;

        public RPCXmlTCPClientToReaderMsg RPCMsg { get { return _RPCMsg; } }
        public string ClientName { get { return _ClientName; } }
        public UInt32 ClientID { get { return _ClientID; } }
        public int RequestID { get { return _RequestID; } }

        public RFIDReaderClientRPCResponseMsg()
            : base()
        {
            // Set in both constructors, because no RFIDReaderMsgBase constructor sets the message
            // type.
            _MessageType = RFIDReaderMsgTypeEnum.ClientRPCResponseMsg;
        }
        /// <summary>
        /// The reader name comes from rpcMsg, so a null rpcMsg throws before the body runs.
        /// </summary>
        public RFIDReaderClientRPCResponseMsg(RPCXmlTCPClientToReaderMsg rpcMsg,
                                              string clientName,
                                              UInt32 clientID,
                                              int requestID)
            : base(rpcMsg.ReaderName)
        {
            _MessageType = RFIDReaderMsgTypeEnum.ClientRPCResponseMsg;
            _RPCMsg = rpcMsg;
            _ClientName = clientName;
            _ClientID = clientID;
            _RequestID = requestID;
        }
    }
    //------------------------------------------------------------------------------------
    /// <summary>
    /// RPC request from the reader to the client named in RPCMsg; the client answers with
    /// RFIDReaderClientRPCResponseCmd under the same client and request IDs.
    /// </summary>
    [Serializable]
    public class RFIDReaderClientRPCRequestMsg : RFIDReaderMsgBase
    {
        protected RPCXmlReaderToClientMsg _RPCMsg;
        protected UInt32 _ClientID;
        protected int _RequestID;

        public RPCXmlReaderToClientMsg RPCMsg { get { return _RPCMsg; } }
        public UInt32 ClientID { get { return _ClientID; } }
        public int RequestID { get { return _RequestID; } }

        public RFIDReaderClientRPCRequestMsg()
            : base()
        {
            // MessageProcessor hands this type to FireDeviceCmdMsgProcessedEvent as Output,
            // because it is neither ReaderUnitMsg nor Message.
            _MessageType = RFIDReaderMsgTypeEnum.ClientRPCResquestMsg;
        }
        public RFIDReaderClientRPCRequestMsg(RPCXmlReaderToClientMsg rpcMsg,
                                             uint clientID,
                                             int requestID)
            : base(rpcMsg.ReaderName)
        {
            _MessageType = RFIDReaderMsgTypeEnum.ClientRPCResquestMsg;
            _RPCMsg = rpcMsg;
            _ClientID = clientID;
            _RequestID = requestID;
        }
    }
    //------------------------------------------------------------------------------------
    public class RFIDReaderMsgEventArgs : EventArgs
    {
        private RFIDReaderMsgBase _Msg;
        public RFIDReaderMsgBase Msg { get { return _Msg; } }
        /// <summary>
        /// Private, so the event arguments can only be built around a message; a null msg is still
        /// accepted.
        /// </summary>
        private RFIDReaderMsgEventArgs() : base() { }
        public RFIDReaderMsgEventArgs(RFIDReaderMsgBase msg)
        {
            // Handlers receive the same instance that came off the queue, not a clone, so a change
            // made by one handler is visible to the next.
            _Msg = msg;
        }
    }
}
