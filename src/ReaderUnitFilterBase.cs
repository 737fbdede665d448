namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// The base for reader unit filters. A unit's messages enter the chain at Last and travel
    /// toward PrevFilter; the first filter hands them to the unit, which puts them on the reader's
    /// queue.
    /// </summary>
    public abstract class ReaderUnitFilterBase : FilterPlugin
    {
        public abstract void Initialize();

        public ReaderUnitBase FilteredReaderUnit
        {
            get { return (ReaderUnitBase)_ParentPlugin; }
        }

        /// <summary>
        /// Records and counts the message; a filter that lets it pass calls PublishMessage.
        /// </summary>
        public virtual void ProcessMessage(ReaderUnitMsgBase msg)
        {
            FireDeviceCmdMsgProcessedEvent(EVTAVAN.ARC.Engine.Admin.EventMode.Input, msg.Clone());
            // Only tag reads are counted, under a lock because the counters are shared across
            // threads.
            if (msg is ReaderUnitMsgTagRead)
            {
                lock (_DeviceStateListSync)
                {
                    _MonitoredDeviceState.EventQuantityDataIn.Value++;
                }
            }
        }

        protected void PublishMessage(ReaderUnitMsgBase msg)
        {
            FireDeviceCmdMsgProcessedEvent(EVTAVAN.ARC.Engine.Admin.EventMode.Output, msg.Clone());
            if (msg is ReaderUnitMsgTagRead)
            {
                lock (_DeviceStateListSync)
                {
                    _MonitoredDeviceState.EventQuantityDataOut.Value++;
                }
            }
            // The first filter in the chain hands the message to the unit.
            if (PrevFilter != null)
            {
                (PrevFilter as ReaderUnitFilterBase).ProcessMessage(msg);
            }
            else
            {
                FilteredReaderUnit.PropagateMessage(msg);
            }
        }

        private Admin.ARCDeviceStateFilter _MonitoredDeviceState = new Admin.ARCDeviceStateFilter();
        internal sealed override Admin.ARCDeviceState MonitoredDeviceState
        {
            get { return _MonitoredDeviceState; }
        }

        public ReaderUnitFilterBase()
        {
            _PluginType = EVTAVAN.ARC.Engine.Configuration.PluginTypeEnum.ReaderUnitFilter;
        }
    }
}
