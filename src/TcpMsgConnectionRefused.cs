/*
 * Serializable message reporting a refused client connection; its constructor sets the TCP message
 * kind to ConnectionRefused.
 */
using System;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// 客户端拒绝连接消息。
    /// </summary>
    [Serializable]
    public class TcpMsgConnectionRefused : TcpMsgBase
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public TcpMsgConnectionRefused()
        {
            _TCPMsgType = TcpMsgTypeEnum.ConnectionRefused;     
        }
        #endregion

        public override string GetMonitoringMessage() {
            // An empty string means this message contributes no monitoring text.
            return string.Empty;
        }
    }
}
