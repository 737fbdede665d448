/*
 * Wraps a single production line command so it can be passed to a standard .NET event handler.
 */
using System;

using EVTAVAN.ARC.Engine;

namespace EVTAVAN.ARC.RemotePL
{
    public class PLCmdEventArgs : EventArgs
    {
        protected ProductionLineCmdBase _Cmd;
        public ProductionLineCmdBase Cmd { get { return _Cmd; } }
        private PLCmdEventArgs() { }
        public PLCmdEventArgs(ProductionLineCmdBase cmd) {
            _Cmd = cmd;
        }
    }
}
