/*
 * Monitoring command that unregisters from events of the device named by DeviceFullName; both
 * constructors fix UnregisterForEvents.
 */
using System;

namespace EVTAVAN.ARC.Engine.Admin
{
    [Serializable]
    public class MonitoringCmdUnRegisterForEvents : AdminCmdBase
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
        public MonitoringCmdUnRegisterForEvents()
        {
            _AdminCommand = AdminCmdEnum.UnregisterForEvents;
        }

        public MonitoringCmdUnRegisterForEvents(string userName, string deviceFullName)
            : base(userName)
        {
            _AdminCommand = AdminCmdEnum.UnregisterForEvents;
            this._DeviceFullName = deviceFullName;
        }
        #endregion
    }
}
