/*
 * Admin command that asks for the configuration. Both constructors set AskConfiguration; only the
 * second records a user name, and otherwise it stays null.
 */
using System;

namespace EVTAVAN.ARC.Engine.Admin
{
    [Serializable]
    public class ConfigCmdGetConfiguration : AdminCmdBase
    {
        #region CONSTRUCTOR
        public ConfigCmdGetConfiguration()
        {
            _AdminCommand = AdminCmdEnum.AskConfiguration;
        }

        public ConfigCmdGetConfiguration(string userName)
            : base(userName)
        {
            _AdminCommand = AdminCmdEnum.AskConfiguration;
        }
        #endregion
    }
}
