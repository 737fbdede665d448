using System;
using EVTAVAN.ARC.Engine.Configuration;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// A port of an IO device. Its parent is the device, so its full name is "Device\Port", the
    /// key of the IO bindings. Its state is set by the device when the port changes.
    /// </summary>
    public class IOPort : ConfigurablePlugin
    {
        private IOPortTypeEnum _Type = IOPortTypeEnum.FixedIn;
        private IOPortDirectionEnum _Direction = IOPortDirectionEnum.In;
        private IOPortStateEnum _State;

        private Admin.ARCDeviceStateIO _MonitoredDeviceState = new Admin.ARCDeviceStateIO();

        public IOPort()
        {
            _PluginType = PluginTypeEnum.IOPort;
        }

        #region Properties
        public IOPortStateEnum State
        {
            get { return _State; }
        }

        public IOPortTypeEnum Type
        {
            get { return _Type; }
        }

        public IOPortDirectionEnum Direction
        {
            get { return _Direction; }
            set { _Direction = value; }
        }

        /// <summary>
        /// A port is part of its device's driver, so it reports the device's plugin name and
        /// version; the device must be set through InitializePlugin first.
        /// </summary>
        public override string PluginName
        {
            get { return _ParentPlugin.PluginName; }
        }

        public override string PluginVersion
        {
            get { return _ParentPlugin.PluginVersion; }
        }

        internal sealed override Admin.ARCDeviceState MonitoredDeviceState
        {
            get { return _MonitoredDeviceState; }
        }
        #endregion

        /// <summary>
        /// Attaches the port to its device and sets its type; a fixed output port gets direction
        /// Out, any other port In, until Direction is set.
        /// </summary>
        public void IntializeInternal(IODeviceBase device, IOPortTypeEnum type)
        {
            _ParentPlugin = device;
            _Type = type;
            _Direction = (type == IOPortTypeEnum.FixedOut) ? IOPortDirectionEnum.Out : IOPortDirectionEnum.In;
        }

        /// <summary>
        /// Called by the device under the device state lock; counts the change on this port.
        /// </summary>
        internal void SetState(IOPortStateEnum state)
        {
            _State = state;
            _MonitoredDeviceState.EventQuantityIOStateChanged.Value++;
        }
    }
}
