/*
 * Wraps an RPC payload and its request ID in a serializable message of type RPC. The parameterless
 * constructor leaves the request ID at 0 and the payload null.
 */
using System;

namespace EVTAVAN.ARC.Engine
{
    [Serializable]
    public class NetworkRPCMsg : NetworkMsgBase
    {
        private int _RequestID = 0;
        private RPCMsgBase _Msg = null;

        public NetworkRPCMsg()
        {
            _NetworkMsgType = NetworkMsgTypeEnum.RPC;
        }

        public NetworkRPCMsg(int requestID, RPCMsgBase msg)
        {
            _NetworkMsgType = NetworkMsgTypeEnum.RPC;
            _RequestID = requestID;
            _Msg = msg;
        }

        public int RequestID
        {
            get { return _RequestID;  }
        }

        public RPCMsgBase Msg
        {
            get { return _Msg;  }
        }
    }
}
