/*
 * Monitoring command that clears device counters; all three constructors fix its code to
 * ClearDeviceCounters.
 */
using System;
using EVTAVAN.ARC.Engine.Admin;

namespace EVTAVAN.ARC.Engine.Admin
{
    [Serializable]
    public class MonitoringCmdClearDeviceCounters : AdminCmdBase
    {
        #region ATTRIBUTES
        protected string _DeviceFullName;
        public string DeviceFullName
        {
            get { return _DeviceFullName; }
        }
        #endregion

        #region CONSTRUCTOR
        public MonitoringCmdClearDeviceCounters()
        {
            _AdminCommand = AdminCmdEnum.ClearDeviceCounters;
        }

        public MonitoringCmdClearDeviceCounters(string userName)
            : base(userName)
        {
            _AdminCommand = AdminCmdEnum.ClearDeviceCounters;
        }

        /// <summary>
        /// Only this overload sets DeviceFullName; the other two leave it null, and the
        /// parameterless one leaves the user name null as well.
        /// </summary>
        public MonitoringCmdClearDeviceCounters(string userName, string deviceFullName)
            : base(userName)
        {
            _AdminCommand = AdminCmdEnum.ClearDeviceCounters;
            this._DeviceFullName = deviceFullName;
        }
        #endregion

    }
}
