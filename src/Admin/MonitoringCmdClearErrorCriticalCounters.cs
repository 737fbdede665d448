/*
 * Monitoring command that clears the critical error counters. Both constructors fix
 * ClearErrorCriticalCounters, and only the second stores a user name.
 */
using System;
using EVTAVAN.ARC.Engine.Admin;

namespace EVTAVAN.ARC.Engine.Admin
{
    [Serializable]
    public class MonitoringCmdClearErrorCriticalCounters : AdminCmdBase
    {
        #region CONSTRUCTOR
        public MonitoringCmdClearErrorCriticalCounters()
        {
            _AdminCommand = AdminCmdEnum.ClearErrorCriticalCounters;
        }

        public MonitoringCmdClearErrorCriticalCounters(string userName)
            : base(userName)
        {
            _AdminCommand = AdminCmdEnum.ClearErrorCriticalCounters;
        }
        #endregion
    }

}
