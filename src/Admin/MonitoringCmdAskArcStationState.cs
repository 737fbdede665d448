/*
 * Monitoring command that asks for the ARC station state. Both constructors fix
 * AskArcStationState, and the second also stores the user name.
 */
using System;
using EVTAVAN.ARC.Engine.Admin;

namespace EVTAVAN.ARC.Engine.Admin
{
    [Serializable]
    public class MonitoringCmdAskArcStationState : AdminCmdBase
    {
        #region CONSTRUCTOR
        public MonitoringCmdAskArcStationState()
        {
            _AdminCommand = AdminCmdEnum.AskArcStationState;
        }
        public MonitoringCmdAskArcStationState(string userName) : base(userName)
        {
            _AdminCommand = AdminCmdEnum.AskArcStationState;
        }
        #endregion
    }

}
