/*
 * Sets the message type to ConnectionClosing and adds no data of its own.
 */
using System;

namespace EVTAVAN.ARC.Engine
{
    [Serializable]       
    public class NetworkMsgConnectionClosing : NetworkMsgBase
    {
        public NetworkMsgConnectionClosing()
        {
            _NetworkMsgType = NetworkMsgTypeEnum.ConnectionClosing;
        }
    }
}
