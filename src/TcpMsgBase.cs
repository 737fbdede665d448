/*
 * Base for serializable TCP network messages: each is filed under the custom client message type,
 * and subclasses store the specific TCP message kind in a protected field exposed read-only.
 */
using System;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// TCP网络消息。
    /// </summary>
    [Serializable]
    public abstract class TcpMsgBase : ClientMsgBase
    {
        #region 字段

        /// <summary>
        /// 客户端TCP消息类型。
        /// </summary>
        protected TcpMsgTypeEnum _TCPMsgType;

        #endregion
    
        #region 属性
    
        /// <summary>
        /// 客户端TCP消息类型。
        /// </summary>
        public TcpMsgTypeEnum TCPMsgType
        {
            get { return _TCPMsgType; }
        }
        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数。
        /// </summary>
        public TcpMsgBase()
        {
            // _TCPMsgType is left at the enum's default until a derived constructor assigns it.
            _MessageType = ClientMsgTypeEnum.CustomMsg;
        }

        #endregion
    }
}
