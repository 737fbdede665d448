using System;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Carries a client-to-client XML RPC (request or reply) from a client to the server.
    /// </summary>
    [Serializable]
    public class ClientCmdRPCClient : ClientCmdBase
    {
        protected RPCXmlTCPClientToClientMsg _Cmd;

        public RPCXmlTCPClientToClientMsg Cmd
        {
            get { return _Cmd; }
        }

        public ClientCmdRPCClient()
        {
        }
        public ClientCmdRPCClient(RPCXmlTCPClientToClientMsg cmd)
        {
            _CommandType = ClientCmdTypeEnum.RPCClientCmd;
            _Cmd = cmd;
        }
        public override string GetMonitoringMessage()
        {
            return "RPCClientCmd: " + _Cmd.ToString();
        }
    }
}
