/*
 * Wraps a production-line command as a client command: the typed constructor tags it as
 * ProdLineCmd, and GetMonitoringMessage joins the command's ToString with its own monitoring text.
 */
using System;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Carries a production-line command from a client to the line it names.
    /// </summary>
    [Serializable]
    public class ClientCmdProdLine : ClientCmdBase
    {
        protected ProductionLineCmdBase _Cmd;

        public ProductionLineCmdBase Cmd
        {
            get { return _Cmd; }
        }

        public ClientCmdProdLine()
        {
        }
        public ClientCmdProdLine(ProductionLineCmdBase cmd)
        {
            _CommandType = ClientCmdTypeEnum.ProdLineCmd;
            _Cmd = cmd;
        }
        public override string GetMonitoringMessage()
        {
            // For example, a command whose ToString is "X" and whose monitoring text is "Y" gives
            // "ProductionLineCmd: X {Y}".
            return "ProductionLineCmd: " + _Cmd.ToString() + " {" + _Cmd.GetMonitoringMessage() + "}";
        }
    }
}
