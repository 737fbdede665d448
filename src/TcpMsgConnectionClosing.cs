/*
 * Serializable message announcing that a client connection is closing; its constructor sets the
 * TCP message kind to ConnectionClosing.
 */
using System;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// 客户端关闭连接消息。
    /// </summary>
    [Serializable]
    public class TcpMsgConnectionClosing : TcpMsgBase
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public TcpMsgConnectionClosing()
        {
            _TCPMsgType = TcpMsgTypeEnum.ConnectionClosing;
        }
        #endregion

        public override string GetMonitoringMessage() {
            // An empty string means this message contributes no monitoring text.
            return string.Empty;
        }
    }
}
