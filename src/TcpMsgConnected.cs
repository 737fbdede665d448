/*
 * Serializable message reporting a successful client connection; its constructor sets the TCP
 * message kind to Connected after the base marks it custom.
 */
using System;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// 客户端连接成功消息。
    /// </summary>
    [Serializable]
    public class TcpMsgConnected : TcpMsgBase
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public TcpMsgConnected()
        {
            _TCPMsgType = TcpMsgTypeEnum.Connected;
        }

        #endregion

        public override string GetMonitoringMessage() {
            // Supplies no monitoring text for this message.
            return string.Empty;
        }
    }
}
