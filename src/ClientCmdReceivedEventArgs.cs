/*
 * Carries one client command to OnClientCmdReceived handlers; the private parameterless
 * constructor forces every instance to be built with a command.
 */
using System;

using EVTAVAN.ARC.Engine;


namespace EVTAVAN.ARC.Engine
{
    public class ClientCmdReceivedEventArgs : EventArgs
    {
        private ClientCmdBase _cmd;
        public ClientCmdBase Command
        {
            get { return _cmd; }
        }
        private ClientCmdReceivedEventArgs()
        {
        }
        public ClientCmdReceivedEventArgs(ClientCmdBase cmd)
        {
            _cmd = cmd;
        }
    }
}
