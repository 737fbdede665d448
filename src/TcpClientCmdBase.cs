/*
 * Base for serializable TCP client commands: each one is filed under the custom command type of
 * the client command scheme, and subclasses store their TCP command kind in a protected field read
 * through TCPCommand.
 */
using System;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// TCP网络客户端命令。
    /// </summary>
    [Serializable]
    public abstract class TcpClientCmdBase : ClientCmdBase
    {
        #region 字段

        /// <summary>
        /// 客户端TCP命令类型。
        /// </summary>
        protected TCPCmdTypeEnum _TCPCommand;

        #endregion

        #region 属性

        /// <summary>
        /// 客户端TCP命令类型。
        /// </summary>
        public TCPCmdTypeEnum TCPCommand
        {
            get { return _TCPCommand; }
        }

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数。
        /// </summary>
        public TcpClientCmdBase()
        {
            // Subclasses must assign _TCPCommand; otherwise it stays at the enum's default.
            _CommandType = ClientCmdTypeEnum.CustomCmd;
        }

        #endregion
    }
}
