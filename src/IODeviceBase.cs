using System;
using System.Collections.Generic;
using EVTAVAN.ARC.Engine.Configuration;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Base class for IO devices. The driver describes its ports in GetPortDescription, reports
    /// port changes with FireIOStateChange and sets output ports in ExecuteDeviceCommand.
    /// </summary>
    public abstract class IODeviceBase : ConfigurablePlugin
    {
        #region Children classes
        /// <summary>
        /// Name and type of a port the device offers.
        /// </summary>
        public class IOPortDesc
        {
            private string _Name;
            private IOPortTypeEnum _Type;

            public IOPortDesc(string name, IOPortTypeEnum type)
            {
                _Name = name;
                _Type = type;
            }

            public string Name
            {
                get { return _Name; }
            }

            public IOPortTypeEnum Type
            {
                get { return _Type; }
            }
        }

        public class IOPortDescCollection : List<IOPortDesc>
        {
        }

        /// <summary>
        /// Ports of the device in the order they were added. Lookups use each port's current
        /// name, so a renamed port is found under its new name.
        /// </summary>
        public class IOPortCollection : IEnumerable<IOPort>
        {
            private List<IOPort> _Ports = new List<IOPort>();

            /// <summary>
            /// Throws KeyNotFoundException when no port has that name.
            /// </summary>
            public IOPort this[string name]
            {
                get
                {
                    IOPort port = Find(name);
                    if (port == null)
                        throw new KeyNotFoundException("Port '" + name + "' not found");
                    return port;
                }
            }

            /// <summary>
            /// Port names are unique within a device, so a duplicate name throws.
            /// </summary>
            public void Add(IOPort port)
            {
                if (Find(port.Name) != null)
                    throw new ArgumentException("Port '" + port.Name + "' already exists");
                _Ports.Add(port);
            }

            public bool ContainsKey(string name)
            {
                return Find(name) != null;
            }

            private IOPort Find(string name)
            {
                foreach (IOPort port in _Ports)
                {
                    if (port.Name == name)
                        return port;
                }
                return null;
            }

            #region IEnumerable<IOPort> implementation
            public IEnumerator<IOPort> GetEnumerator()
            {
                return _Ports.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return _Ports.GetEnumerator();
            }
            #endregion
        }
        #endregion

        protected DeviceStateEnum _DeviceState = DeviceStateEnum.Off;
        protected IOPortCollection _Ports = new IOPortCollection();

        private Admin.ARCDeviceStateIO _MonitoredDeviceState = new Admin.ARCDeviceStateIO();

        #region Properties
        public IODeviceBase()
        {
            _PluginType = PluginTypeEnum.IODevice;
        }

        public IOPortCollection Ports
        {
            get { return _Ports; }
        }

        public virtual bool IsBuiltInIO
        {
            get { return false; }
        }

        public virtual DeviceStateEnum DeviceState
        {
            get { return _DeviceState; }
            set { _DeviceState = value; }
        }

        /// <summary>
        /// Raised after a port took a new state; the event's plugin is the port, whose FullName is
        /// the key of the IO bindings.
        /// </summary>
        public event EventHandler<PluginEventArgs> OnIOStateChanged;

        internal sealed override Admin.ARCDeviceState MonitoredDeviceState
        {
            get { return _MonitoredDeviceState; }
        }
        #endregion

        public abstract void Initialize();

        public abstract IOPortDescCollection GetPortDescription();

        /// <summary>
        /// Runs ExecuteCommand on a thread-pool thread; the callback calls EndInvoke so the
        /// delegate's resources are released.
        /// </summary>
        public void AsyncExecuteCommand(IODeviceCmdBase cmd)
        {
            IODeviceAsyncExecuteCommand d = new IODeviceAsyncExecuteCommand(ExecuteCommand);
            d.BeginInvoke(cmd, new AsyncCallback(AsyncExecuteCommandCallback), d);
        }

        private static void AsyncExecuteCommandCallback(IAsyncResult ar)
        {
            IODeviceAsyncExecuteCommand d = (IODeviceAsyncExecuteCommand)ar.AsyncState;
            d.EndInvoke(ar);
        }

        /// <summary>
        /// Records the command as input and hands it to the driver. A command for a port this
        /// device does not have, or one the driver fails on, counts as KO and is reported as a
        /// critical error.
        /// </summary>
        public void ExecuteCommand(IODeviceCmdBase cmd)
        {
            FireDeviceCmdMsgProcessedEvent(Admin.EventMode.Input, cmd);
            try
            {
                string portName = GetIOPortName(cmd.PortFullName);
                if (!_Ports.ContainsKey(portName))
                    throw new ArcException("Port '" + portName + "' does not exist");
                ExecuteDeviceCommand(cmd);
            }
            catch (Exception ex)
            {
                lock (_DeviceStateListSync)
                {
                    _MonitoredDeviceState.EventQuantityIOStateChangedKO.Value++;
                }
                AddMonitoringMessage(Admin.MonitoringMsgTypeEnum.CriticalError, cmd.CommandType.ToString() + " failed : " + ex.Message);
            }
        }

        /// <summary>
        /// Sets the port to the commanded state: Set gives the command's State, Reset gives Off.
        /// A driver overrides this to drive its hardware.
        /// </summary>
        protected virtual void ExecuteDeviceCommand(IODeviceCmdBase cmd)
        {
            string portName = GetIOPortName(cmd.PortFullName);
            switch (cmd.CommandType)
            {
                case IODeviceCmdTypeEnum.Set:
                    FireIOStateChange(portName, ((IODeviceCmdSet)cmd).State);
                    break;
                case IODeviceCmdTypeEnum.Reset:
                    FireIOStateChange(portName, IOPortStateEnum.Off);
                    break;
            }
        }

        /// <summary>
        /// Stores the new state on the port, counts it on the port and on the device, then raises
        /// OnIOStateChanged. An unknown port counts as KO.
        /// </summary>
        protected void FireIOStateChange(string portName, IOPortStateEnum state)
        {
            IOPort port;
            lock (_DeviceStateListSync)
            {
                if (!_Ports.ContainsKey(portName))
                {
                    _MonitoredDeviceState.EventQuantityIOStateChangedKO.Value++;
                    return;
                }
                port = _Ports[portName];
                port.SetState(state);
                _MonitoredDeviceState.EventQuantityIOStateChanged.Value++;
            }
            if (OnIOStateChanged != null)
                OnIOStateChanged(this, new PluginEventArgs(port));
        }

        /// <summary>
        /// Clears the device counters, then each port's.
        /// </summary>
        public override void ClearCounters()
        {
            base.ClearCounters();
            foreach (IOPort port in _Ports)
                port.ClearCounters();
        }
    }
}
