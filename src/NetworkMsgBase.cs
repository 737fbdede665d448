/*
 * Defines serializable control messages: each subclass constructor chains to the protected base
 * and then sets the message type, which readers get through the base property. The socket helper
 * sends them without an ack and queues received ones ahead of ordinary objects.
 */
using System;

namespace EVTAVAN.ARC.Engine
{
    [Serializable]
	public abstract class NetworkMsgBase
	{
		protected NetworkMsgTypeEnum _NetworkMsgType;

		public NetworkMsgTypeEnum NetworkMsgType
		{
			get { return _NetworkMsgType; }
		}

		protected NetworkMsgBase()
		{
		}
	}

    [Serializable]
    public class NetworkMsgHello : NetworkMsgBase
    {
		public NetworkMsgHello() : base()
		{
			_NetworkMsgType = NetworkMsgTypeEnum.Hello;
		}
    }

    [Serializable]
    public class NetworkMsgConnectionRefused : NetworkMsgBase
    {
		public NetworkMsgConnectionRefused() : base()
		{
			_NetworkMsgType = NetworkMsgTypeEnum.ConnectionRefused;
		}
    }
}
