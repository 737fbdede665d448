using System;


namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Base class for a unit of a reader. Its messages go through its filters from Last back to
    /// First and then onto the reader's queue; it keeps read and write counters in its monitored
    /// device state.
    /// </summary>
    public abstract class ReaderUnitBase : FilteredPlugin<ReaderUnitFilterBase>
    {
        protected RFIDReaderBase _ReaderDevice;

        /// <summary>
        /// Set by the station configuration from the unit's IO binding; a unit without one keeps
        /// binding type None.
        /// </summary>
        internal ReaderIOConfiguration _IOConfig = new ReaderIOConfiguration();

        private Admin.ARCDeviceStateReaderUnit _MonitoredDeviceState = new Admin.ARCDeviceStateReaderUnit();

        /// <summary>
        /// PluginName, PluginVersion and messages read through the reader, so readerDevice must
        /// not be null.
        /// </summary>
        public ReaderUnitBase(RFIDReaderBase readerDevice)
        {
            _PluginType = Configuration.PluginTypeEnum.ReaderUnit;
            _ReaderDevice = readerDevice;
        }

        #region Properties
        public RFIDReaderBase ReaderDevice
        {
            get { return _ReaderDevice; }
        }

        public ReaderIOConfiguration IOConfig
        {
            get { return _IOConfig; }
        }

        public override string PluginName
        {
            get { return _ReaderDevice.PluginName; }
        }

        public override string PluginVersion
        {
            get { return _ReaderDevice.PluginVersion; }
        }

        internal sealed override Admin.ARCDeviceState MonitoredDeviceState
        {
            get { return _MonitoredDeviceState; }
        }
        #endregion

        public void InitializeInternal(FilterList<ReaderUnitFilterBase> filters)
        {
            _FilterList = filters;
        }

        public abstract void Initialize();

        public abstract void StartUnit();
        public abstract void StopUnit();

        /// <summary>
        /// Sends a message of this unit: through the filters when there are any, else straight onto
        /// the reader's queue.
        /// </summary>
        public void FireReaderUnitMsg(ReaderUnitMsgBase msg)
        {
            if (HasFilter)
                _FilterList.Last.ProcessMessage(msg);
            else
                PropagateMessage(msg);
        }

        /// <summary>
        /// Called directly, or by the first filter when it publishes a message.
        /// </summary>
        internal void PropagateMessage(ReaderUnitMsgBase msg)
        {
            _ReaderDevice.FireRFIDReaderMsg(msg);
        }

        /// <summary>
        /// Records a command addressed to this unit as input; a clone is recorded so later changes
        /// to cmd do not alter the monitored copy.
        /// </summary>
        internal void MonitorCommand(ReaderUnitCmdBase cmd)
        {
            FireDeviceCmdMsgProcessedEvent(Admin.EventMode.Input, cmd.Clone());
        }

        /// <summary>
        /// Counts a carried out (ok) or failed unit command under the shared counter lock.
        /// </summary>
        internal void CountCommand(ReaderUnitCmdTypeEnum type, bool ok)
        {
            lock (_DeviceStateListSync)
            {
                switch (type)
                {
                    case ReaderUnitCmdTypeEnum.StartRead:
                        if (ok) _MonitoredDeviceState.EventQuantityStartRead.Value++;
                        else _MonitoredDeviceState.EventQuantityStartReadKO.Value++;
                        break;
                    case ReaderUnitCmdTypeEnum.StopRead:
                        if (ok) _MonitoredDeviceState.EventQuantityStopRead.Value++;
                        else _MonitoredDeviceState.EventQuantityStopReadKO.Value++;
                        break;
                    case ReaderUnitCmdTypeEnum.StartWrite:
                        if (ok) _MonitoredDeviceState.EventQuantityStartWrite.Value++;
                        else _MonitoredDeviceState.EventQuantityStartWriteKO.Value++;
                        break;
                    case ReaderUnitCmdTypeEnum.StopWrite:
                        if (ok) _MonitoredDeviceState.EventQuantityStopWrite.Value++;
                        else _MonitoredDeviceState.EventQuantityStopWriteKO.Value++;
                        break;
                }
            }
        }

        /// <summary>
        /// Called from the reader's message thread for unit messages other than plain Message type,
        /// so the unit's output statistics follow what it emitted; tag reads count as data.
        /// </summary>
        internal void MonitorMessage(ReaderUnitMsgBase msg)
        {
            FireDeviceCmdMsgProcessedEvent(Admin.EventMode.Output, msg.Clone());
            if (msg.UnitMsgType == ReaderUnitMsgTypeEnum.TagRead)
            {
                lock (_DeviceStateListSync)
                {
                    _MonitoredDeviceState.EventQuantityData.Value++;
                }
            }
        }
    }
}
