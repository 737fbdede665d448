/*
 * Base class for the modules of a production line. Each module is tied to one ProductionLineBase,
 * which owns the message queue, the name-keyed module lookup and the plugin name and version.
 * Commands reach a module when ProductionLineBase.ExecuteCommand calls ExecuteCommand here, which
 * logs the input, keeps the Start parameters and raises the start or stop counter. Messages the
 * module emits go onto the line's queue, and the line's message thread hands them back through
 * MonitorMessage as output events. Every counter change takes the inherited _DeviceStateListSync
 * lock.
 */
using System;


namespace EVTAVAN.ARC.Engine
{
    public abstract class PLModuleBase:Configuration.ConfigurablePlugin
    {
        /// <summary>
        /// Selects which of the two KO counters IncrementModuleKOCounter raises.
        /// </summary>
        public enum ModuleKOCounterEnum
        {
            StartKO,
            StopKO
        }

        protected PLModuleType _ModuleType;
        protected ProductionLineBase _ProductionLine;
        /// <summary>
        /// Never assigned in this class; State reports whatever a subclass stores here.
        /// </summary>
        protected PLModuleStateEnum _State;

        /// <summary>
        /// Holds local DateTime.Now from the last Start module command, and DateTime.MinValue until
        /// the first one.
        /// </summary>
        protected DateTime _StartTimeStamp;
        
        /// <summary>
        /// prodLine must be non-null before GenerateStateMessage, PluginName or PluginVersion is
        /// used, because each of them reads through it.
        /// </summary>
        public PLModuleBase(ProductionLineBase prodLine, PLModuleType type)
        {
            _PluginType = Configuration.PluginTypeEnum.PLModule;
            _ModuleType = type;
            _ProductionLine = prodLine;
        }

        #region Properties
        public PLModuleType ModuleType
        {
            get { return _ModuleType; }
        }

        public ProductionLineBase ProductionLine
        {
            get { return _ProductionLine; }
        }

        public DeviceStateEnum DeviceState
        {
            get { return _DeviceState; }
        }

        public string Param1
        {
            get { return _Param1; }
        }

        public string Param2
        {
            get { return _Param2; }
        }

        public string Param3
        {
            get { return _Param3; }
        }

        public string Param4
        {
            get { return _Param4; }
        }

        public PLModuleStateEnum State
        {
            get { return _State; }
        }

        public DateTime StartTimeStamp
        {
            get { return _StartTimeStamp; }
        }

        /// <summary>
        /// Sealed, so every module reports its own ARCDeviceStatePLModule instance, which holds its
        /// Start, Stop and KO counters.
        /// </summary>
        internal sealed override Admin.ARCDeviceState MonitoredDeviceState
        {
            get { return _MonitoredDeviceState; }
        }
        #endregion

        public static void InitializeInternal()
        {

        }

        public abstract void Initialize();

        public abstract void StartModule();
        public abstract void StopModule();

        #region State Management
        /// <summary>
        /// Does not change _State. It only queues a state-changed message on the line, tagged with
        /// the line name, this module's name and the line's current StartStopBatchID. That ID is
        /// null until the line has executed a Start device command.
        /// </summary>
        public void GenerateStateMessage(PLModuleStateEnum state)
        {
            _ProductionLine.FireProductionLineMsg(new PLModuleMsgStateChanged(state, _ProductionLine.Name, _Name, ProductionLine.StartStopBatchID));
        }
        #endregion

        /// <summary>
        /// Overrides should call this base method to keep the input event and the counters. A Start
        /// command must be a PLModuleCmdStart, because its four parameters are read through that
        /// cast. Info and Restore commands only produce the input event.
        /// </summary>
        public virtual void ExecuteCommand(PLModuleCmdBase cmd)
        {
            FireDeviceCmdMsgProcessedEvent(Admin.EventMode.Input, cmd.Clone());
            switch (cmd.PLModuleCmdType)
            {
                case PLModuleCmdTypeEnum.Start:
                    _StartTimeStamp = DateTime.Now;
                    _Param1 = ((PLModuleCmdStart)cmd).Param1;
                    _Param2 = ((PLModuleCmdStart)cmd).Param2;
                    _Param3 = ((PLModuleCmdStart)cmd).Param3;
                    _Param4 = ((PLModuleCmdStart)cmd).Param4;
                    // Same lock as the KO counters in IncrementModuleKOCounter and as the
                    // inherited state list.
                    lock (_DeviceStateListSync)
                    {
                        _MonitoredDeviceState.EventQuantityStart.Value++;
                    }
                    break;
                case PLModuleCmdTypeEnum.Stop:
                    lock (_DeviceStateListSync)
                    {
                        _MonitoredDeviceState.EventQuantityStop.Value++;
                    }
                    break;
            }
        }

        /// <summary>
        /// A module has no plugin name or version of its own; both come from the owning line.
        /// </summary>
        public override string PluginName
        {
            get { return _ProductionLine.PluginName; }
        }

        public override string PluginVersion
        {
            get { return _ProductionLine.PluginVersion; }
        }

        protected DeviceStateEnum _DeviceState = DeviceStateEnum.Off;
        protected string _Param1 = string.Empty;
        protected string _Param2 = string.Empty;

        private string _Param3 = string.Empty;
        private string _Param4 = string.Empty;
        private Admin.ARCDeviceStatePLModule _MonitoredDeviceState = new Admin.ARCDeviceStatePLModule();

        /// <summary>
        /// Called by the line's message thread for each dequeued module message whose type is not
        /// Message. It records a copy of the message as this module's output event.
        /// </summary>
        internal void MonitorMessage(PLModuleMsgBase msg)
        {
            FireDeviceCmdMsgProcessedEvent(Admin.EventMode.Output, msg.Clone());
        }

        /// <summary>
        /// Takes the same lock as the Start and Stop increments in ExecuteCommand. An enum value
        /// outside the two cases changes nothing.
        /// </summary>
        public void IncrementModuleKOCounter(ModuleKOCounterEnum counter)
        {
            lock (_DeviceStateListSync)
            {
                switch (counter)
                {
                    case ModuleKOCounterEnum.StartKO:
                        _MonitoredDeviceState.EventQuantityStartKO.Value++;
                        break;
                    case ModuleKOCounterEnum.StopKO:
                        _MonitoredDeviceState.EventQuantityStopKO.Value++;
                        break;
                }
            }
        }
    }
}
