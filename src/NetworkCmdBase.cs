/*
 * Defines serializable control commands: each concrete type sets the protected command-type field
 * in its constructor, and the base exposes it read-only so a receiver can branch on it after
 * deserializing. The socket helper sends these through SendControlCommand without asking for an
 * ack, and puts received ones at the front of its received queue.
 */
using System;

namespace EVTAVAN.ARC.Engine
{
    [Serializable]
    public abstract class NetworkCmdBase
    {
        protected NetworkCmdTypeEnum _NetworkCommand;

        public NetworkCmdTypeEnum NetworkCommand
        {
            get { return _NetworkCommand; }
        }

        public NetworkCmdBase() { }
    }

    [Serializable]
    public class NetworkCmdHello : NetworkCmdBase
    {
        protected UInt32 _ClientId;

        public UInt32 ClientId
        {
            get { return _ClientId; }
        }

        /// <summary>
        /// Leaves both the command type and the client id at their default values, because only the
        /// other constructor assigns Hello and the id.
        /// </summary>
        public NetworkCmdHello() { }
        public NetworkCmdHello(UInt32 clientId)
        {
            _NetworkCommand = NetworkCmdTypeEnum.Hello;
            _ClientId = clientId;
        }
    }

    [Serializable]
    public class NetworkCmdKeepAlive : NetworkCmdBase
    {
        public NetworkCmdKeepAlive()
        {
            _NetworkCommand = NetworkCmdTypeEnum.KeepAlive;
        }
    }

    [Serializable]
    public class NetworkCmdClientDisconnect : NetworkCmdBase
    {
        public NetworkCmdClientDisconnect()
        {
            _NetworkCommand = NetworkCmdTypeEnum.ClientDisconnect;
        }
    }
}
