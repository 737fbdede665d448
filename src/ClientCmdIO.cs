using System;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Carries an IO command from a client to the IO port it names.
    /// </summary>
    [Serializable]
    public class ClientCmdIO : ClientCmdBase
    {
        protected IODeviceCmdBase _Cmd;

        public IODeviceCmdBase Cmd
        {
            get { return _Cmd; }
        }

        public ClientCmdIO()
        {
        }
        public ClientCmdIO(IODeviceCmdBase cmd)
        {
            _CommandType = ClientCmdTypeEnum.IODeviceCmd;
            _Cmd = cmd;
        }
        public override string GetMonitoringMessage()
        {
            return "IODeviceCmd: " + _Cmd.ToString() + " {" + _Cmd.GetMonitoringMessage() + "}";
        }
    }
}
