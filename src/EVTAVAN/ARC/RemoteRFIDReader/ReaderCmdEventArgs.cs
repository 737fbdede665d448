/*
 * Wraps a single RFID reader command so it can be passed to a standard .NET event handler.
 */
using System;

using EVTAVAN.ARC.Engine;

namespace EVTAVAN.ARC.RemoteRFIDReader
{
    public class ReaderCmdEventArgs : EventArgs
    {
        protected RFIDReaderCmdBase _Cmd;
        public RFIDReaderCmdBase Cmd { get { return _Cmd; } }
        private ReaderCmdEventArgs() { }
        public ReaderCmdEventArgs(RFIDReaderCmdBase cmd) {
            _Cmd = cmd;
        }
    }
}
