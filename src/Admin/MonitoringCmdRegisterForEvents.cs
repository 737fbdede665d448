/*
 * Monitoring command that registers for events from the device named by DeviceFullName; both
 * constructors fix RegisterForEvents.
 */
using System;

namespace EVTAVAN.ARC.Engine.Admin
{
    [Serializable]
    public class MonitoringCmdRegisterForEvents : AdminCmdBase
    {
        #region ATTRIBUTES
        protected string _DeviceFullName;
        public string DeviceFullName
        {
            get { return _DeviceFullName; }
        }
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Leaves both the user name and DeviceFullName null.
        /// </summary>
        public MonitoringCmdRegisterForEvents()
        {
            _AdminCommand = AdminCmdEnum.RegisterForEvents;
        }

        public MonitoringCmdRegisterForEvents(string userName, string deviceFullName)
            : base(userName)
        {
            _AdminCommand = AdminCmdEnum.RegisterForEvents;
            this._DeviceFullName = deviceFullName;
        }
        #endregion
    }
}
