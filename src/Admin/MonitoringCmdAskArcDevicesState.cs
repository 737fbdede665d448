/*
 * Monitoring command that asks for the state of the ARC devices. Both constructors fix
 * AskArcDevicesState, and the second also stores the user name.
 */
using System;
using EVTAVAN.ARC.Engine.Admin;

namespace EVTAVAN.ARC.Engine.Admin
{
    [Serializable]
    public class MonitoringCmdAskArcDevicesState : AdminCmdBase
    {
        #region CONSTRUCTOR
        public MonitoringCmdAskArcDevicesState()
        {
            _AdminCommand = AdminCmdEnum.AskArcDevicesState;
        }

        public MonitoringCmdAskArcDevicesState(string username)
            : base(username)
        {
            _AdminCommand = AdminCmdEnum.AskArcDevicesState;
        }
        #endregion
    }
}
