using System;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Carries a reader command from a client to the reader it names.
    /// </summary>
    [Serializable]
    public class ClientCmdReader : ClientCmdBase
    {
        protected RFIDReaderCmdBase _Cmd;

        public RFIDReaderCmdBase Cmd
        {
            get { return _Cmd; }
        }

        public ClientCmdReader()
        {
        }
        public ClientCmdReader(RFIDReaderCmdBase cmd)
        {
            _CommandType = ClientCmdTypeEnum.RFIDReaderCmd;
            _Cmd = cmd;
        }
        public override string GetMonitoringMessage()
        {
            return "RFIDReaderCmd: " + _Cmd.ToString() + " {" + _Cmd.GetMonitoringMessage() + "}";
        }
    }
}
