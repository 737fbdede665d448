/*
 * Sets the message type to KeepAlive and adds no fields of its own.
 */
using System;

namespace EVTAVAN.ARC.Engine
{
    [Serializable]
    public class NetworkMsgKeepAlive : NetworkMsgBase
    {
        public NetworkMsgKeepAlive()
        {
            _NetworkMsgType = NetworkMsgTypeEnum.KeepAlive;            
        }
    }
}
