/*
 * Keeps a registry of configurable plugins. A flat dictionary indexes every plugin by FullName,
 * and four per-kind collections index top-level IO devices, RFID readers, production lines and
 * clients by Name. AddPluginRecursive walks a device's children (ports, reader units, built-in IO,
 * modules, filters) and registers each one. RemovePlugin takes the same tree apart again. A
 * parallel device state list, keyed by FullName, holds each registered plugin's
 * MonitoredDeviceState. The counter and critical-error methods lock DeviceStateListSync before
 * they touch that state.
 */
using EVTAVAN.ARC.Engine.Admin;
using EVTAVAN.ARC.Engine.Configuration;
using EVTAVAN.ARC.Engine.Utilities;
using System.Collections.Generic;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Enumerating the registry yields every plugin in the flat index, children included, and not
    /// only the top-level devices in the per-kind collections.
    /// </summary>
    public class ARCDevices : IEnumerable<ConfigurablePlugin>
    {
        #region Children classes

        // ------------------------------
        // IODevices
        // ------------------------------
        public class IODeviceCollection : IEnumerable<IODeviceBase>
        {
            #region Data structure

            /// <summary>
            /// Keyed by device Name, not FullName, so two devices with the same Name cannot coexist
            /// here even if their full names differ.
            /// </summary>
            private Dictionary<string, IODeviceBase> _IODevices = new Dictionary<string, IODeviceBase>();

            #endregion

            /// <summary>
            /// Splits a full port name into a device part and a port part with the
            /// ConfigurablePlugin helpers. It returns false when the device is unknown or the
            /// device has no port of that name, and never throws for a missing entry.
            /// </summary>
            public bool IOPortExist(string portFullName)
            {
                bool res = false;
                string deviceName = ConfigurablePlugin.GetIODeviceName(portFullName);
                if (this._IODevices.ContainsKey(deviceName))
                {
                    string pName = ConfigurablePlugin.GetIOPortName(portFullName);
                    res = this._IODevices[deviceName].Ports.ContainsKey(pName);
                }
                return res;
            }

            /// <summary>
            /// Does no existence checks, so an unknown device or port throws KeyNotFoundException
            /// from the dictionary lookups. Callers can test with IOPortExist first.
            /// </summary>
            public IOPortStateEnum GetPortState(string portFullName)
            {
                string deviceName = ConfigurablePlugin.GetIODeviceName(portFullName);
                string pName = ConfigurablePlugin.GetIOPortName(portFullName);
                return this._IODevices[deviceName].Ports[pName].State;
            }


            public int Count => this._IODevices.Count;

            /// <summary>
            /// Throws KeyNotFoundException for an unknown name; use ContainsKey to test first.
            /// </summary>
            public IODeviceBase this[string name] => this._IODevices[name];

            public void Clear()
            {
                this._IODevices.Clear();
            }

            /// <summary>
            /// Dictionary.Add throws ArgumentException if a device with the same Name is already
            /// present.
            /// </summary>
            public void Add(IODeviceBase device)
            {
                this._IODevices.Add(device.Name, device);
            }

            /// <summary>
            /// Removes by Name, so it removes whatever entry currently holds that name. An unknown
            /// name is a no-op.
            /// </summary>
            public void Remove(IODeviceBase device)
            {
                this._IODevices.Remove(device.Name);
            }

            public bool ContainsKey(string name)
            {
                return this._IODevices.ContainsKey(name);
            }

            #region IEnumerable<IODeviceBase> implementation
            public IEnumerator<IODeviceBase> GetEnumerator()
            {
                return this._IODevices.Values.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this._IODevices.Values.GetEnumerator();
            }
            #endregion
        }

        // ------------------------------
        // Readers
        // ------------------------------
        public class RFIDReaderCollection : IEnumerable<RFIDReaderBase>
        {
            #region Data structure

            /// <summary>
            /// Same pattern as the IO device collection: keyed by reader Name, with duplicate adds
            /// throwing and unknown-name removes doing nothing.
            /// </summary>
            private Dictionary<string, RFIDReaderBase> _Readers = new Dictionary<string, RFIDReaderBase>();

            #endregion

            public int Count => this._Readers.Count;

            public RFIDReaderBase this[string name] => this._Readers[name];

            public void Clear()
            {
                this._Readers.Clear();
            }

            public void Add(RFIDReaderBase device)
            {
                this._Readers.Add(device.Name, device);
            }

            public void Remove(RFIDReaderBase device)
            {
                this._Readers.Remove(device.Name);
            }

            public bool ContainsKey(string name)
            {
                return this._Readers.ContainsKey(name);
            }

            #region IEnumerable<RFIDReaderBase> implementation
            public IEnumerator<RFIDReaderBase> GetEnumerator()
            {
                return this._Readers.Values.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this._Readers.Values.GetEnumerator();
            }
            #endregion
        }


        // ------------------------------
        // ProductionLines
        // ------------------------------
        public class ProductionLineCollection : IEnumerable<ProductionLineBase>
        {
            #region Data structure

            /// <summary>
            /// Keyed by production line Name, with the same add, remove and lookup rules as the
            /// other per-kind collections.
            /// </summary>
            private Dictionary<string, ProductionLineBase> _ProdLines = new Dictionary<string, ProductionLineBase>();

            #endregion

            public int Count => this._ProdLines.Count;

            public ProductionLineBase this[string name] => this._ProdLines[name];

            public void Clear()
            {
                this._ProdLines.Clear();
            }

            public void Add(ProductionLineBase device)
            {
                this._ProdLines.Add(device.Name, device);
            }

            public void Remove(ProductionLineBase device)
            {
                this._ProdLines.Remove(device.Name);
            }

            public bool ContainsKey(string name)
            {
                return this._ProdLines.ContainsKey(name);
            }

            #region IEnumerable<ProductionLineBase> implementation
            public IEnumerator<ProductionLineBase> GetEnumerator()
            {
                return this._ProdLines.Values.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this._ProdLines.Values.GetEnumerator();
            }
            #endregion
        }


        // ------------------------------
        // Clients
        // ------------------------------
        public class ClientCollection : IEnumerable<ClientBase>
        {
            #region Data structure

            /// <summary>
            /// Keyed by client Name, with the same add, remove and lookup rules as the other
            /// per-kind collections.
            /// </summary>
            private Dictionary<string, ClientBase> _Clients = new Dictionary<string, ClientBase>();

            #endregion

            public int Count => this._Clients.Count;

            public ClientBase this[string name] => this._Clients[name];

            public void Clear()
            {
                this._Clients.Clear();
            }

            public void Add(ClientBase device)
            {
                this._Clients.Add(device.Name, device);
            }

            public void Remove(ClientBase device)
            {
                this._Clients.Remove(device.Name);
            }

            public bool ContainsKey(string name)
            {
                return this._Clients.ContainsKey(name);
            }

            #region IEnumerable<ClientBase> implementation
            public IEnumerator<ClientBase> GetEnumerator()
            {
                return this._Clients.Values.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this._Clients.Values.GetEnumerator();
            }
            #endregion
        }

        #endregion

        #region Data Structure

        protected IODeviceCollection _IODevices = new IODeviceCollection();
        protected RFIDReaderCollection _Readers = new RFIDReaderCollection();
        protected ProductionLineCollection _ProdLines = new ProductionLineCollection();
        protected ClientCollection _Clients = new ClientCollection();
        /// <summary>
        /// Not filled anywhere in this class; it is only exposed through IOBindings and emptied by
        /// Clear.
        /// </summary>
        private IOBindings _IOBindings = new IOBindings();

        /// <summary>
        /// The flat index, keyed by FullName. It holds top-level devices and every child registered
        /// by AddPluginRecursive, such as ports, reader units, modules and filters.
        /// </summary>
        private Dictionary<string, ConfigurablePlugin> _Plugins = new Dictionary<string, ConfigurablePlugin>();

        /// <summary>
        /// Lock object guarding the device state list and the counters reached through it; the
        /// methods at the end of this class all take it.
        /// </summary>
        private object _DeviceStateListSync = new object();
        /// <summary>
        /// One entry per registered plugin, except clients whose IsMonitored is false.
        /// </summary>
        private ARCDeviceStateCollection _DeviceStateList = new ARCDeviceStateCollection();

        #endregion

        #region Properties

        public IODeviceCollection IODevices => this._IODevices;

        public RFIDReaderCollection Readers => this._Readers;

        public ProductionLineCollection ProdLines => this._ProdLines;

        public ClientCollection Clients => this._Clients;

        public IOBindings IOBindings => this._IOBindings;

        /// <summary>
        /// A live view over the flat index's keys, so it changes as plugins are added or removed,
        /// and enumerating it while the registry changes throws.
        /// </summary>
        public Dictionary<string, ConfigurablePlugin>.KeyCollection PluginNames => this._Plugins.Keys;

        /// <summary>
        /// Looks up by FullName in the flat index and throws KeyNotFoundException for an unknown
        /// name.
        /// </summary>
        public ConfigurablePlugin this[string fullName] => this._Plugins[fullName];


        /// <summary>
        /// Exposed so callers that read DeviceStateList can lock the same object that this class's
        /// counter and merge methods lock.
        /// </summary>
        public object DeviceStateListSync => this._DeviceStateListSync;

        public ARCDeviceStateCollection DeviceStateList => this._DeviceStateList;

        #endregion

        #region Public methods


        public bool Contains(string deviceFullName)
        {
            return this._Plugins.ContainsKey(deviceFullName);
        }

        /// <summary>
        /// Registers one plugin without visiting its children. Plugin types other than the four
        /// top-level kinds skip the switch and go only into the flat index and the state list.
        /// </summary>
        public void AddPlugin(ConfigurablePlugin plugin)
        {
            switch (plugin.PluginType)
            {
                case PluginTypeEnum.IODevice:
                    this._IODevices.Add(plugin as IODeviceBase);
                    break;

                case PluginTypeEnum.Reader:
                    this._Readers.Add(plugin as RFIDReaderBase);
                    break;

                case PluginTypeEnum.ProductionLine:
                    this._ProdLines.Add(plugin as ProductionLineBase);
                    break;

                case PluginTypeEnum.Client:
                    this._Clients.Add(plugin as ClientBase);
                    break;
            }

            // The per-kind add above runs first, so if this FullName is already registered, this
            // Add throws after the per-kind entry has already been made.
            this._Plugins.Add(plugin.FullName, plugin);
            // Every non-client plugin gets a state entry. A client gets one only when IsMonitored
            // is true.
            if (plugin.PluginType != PluginTypeEnum.Client || (plugin as ClientBase).IsMonitored)
                this._DeviceStateList.Add(plugin.FullName, plugin.MonitoredDeviceState);
        }

        /// <summary>
        /// Registers a plugin and its whole subtree. Example: a reader with two units, each unit
        /// with one filter, registers the two filters, the two units, then the reader. Each child
        /// is added to the flat index before its parent.
        /// </summary>
        public void AddPluginRecursive(ConfigurablePlugin plugin)
        {
            switch (plugin.PluginType)
            {
                case PluginTypeEnum.IODevice:
                    {
                        this._IODevices.Add(plugin as IODeviceBase);
                        // Ports go through the non-recursive AddPlugin. Their type matches none of
                        // its cases, so they reach only the flat index and the state list.
                        foreach (IOPort p in ((IODeviceBase)plugin).Ports)
                            AddPlugin(p);
                    }
                    break;

                case PluginTypeEnum.Reader:
                    {
                        this._Readers.Add(plugin as RFIDReaderBase);
                        // Units recurse into the ReaderUnit case below, which registers their
                        // filters. Units themselves belong to no per-kind collection.
                        foreach (ReaderUnitBase u in ((RFIDReaderBase)plugin).Units.Values)
                            AddPluginRecursive(u);
                        // The built-in IO recurses into the IODevice case, so it joins the IO
                        // device collection along with its ports.
                        if ((plugin as RFIDReaderBase).HasBuiltInIO)
                            AddPluginRecursive((plugin as RFIDReaderBase).BuiltInIO);
                    }
                    break;

                // A reader unit is only indexed flat, after its filters; HasFilter is false both
                // when the list is null and when it is empty.
                case PluginTypeEnum.ReaderUnit:
                    {
                        if ((plugin as ReaderUnitBase).HasFilter)
                        {
                            foreach (ReaderUnitFilterBase f in (plugin as ReaderUnitBase).FilterList)
                                AddPlugin(f);
                        }
                    }
                    break;

                case PluginTypeEnum.ProductionLine:
                    {
                        this._ProdLines.Add(plugin as ProductionLineBase);
                        foreach (PLModuleBase m in ((ProductionLineBase)plugin).Modules.Values)
                            AddPluginRecursive(m);
                    }
                    break;

                case PluginTypeEnum.Client:
                    {
                        this._Clients.Add(plugin as ClientBase);
                        if ((plugin as ClientBase).HasFilter)
                        {
                            foreach (ClientFilterBase f in (plugin as ClientBase).FilterList)
                                AddPlugin(f);
                        }
                    }
                    break;

                // Any other plugin type, for example a module or a filter passed in directly, is
                // only indexed flat and given a state entry.
                default:
                    break;
            }

            // Reached after all children are registered, so a duplicate FullName for the parent
            // throws only after its children are already in.
            this._Plugins.Add(plugin.FullName, plugin);
            if (plugin.PluginType != PluginTypeEnum.Client || (plugin as ClientBase).IsMonitored)
                this._DeviceStateList.Add(plugin.FullName, plugin.MonitoredDeviceState);
        }

        /// <summary>
        /// Unregisters a plugin and, recursively, the same children that AddPluginRecursive
        /// registers. A child that is not registered is passed over quietly, because removing a
        /// missing key from the flat index and the per-kind collections is a no-op.
        /// </summary>
        public void RemovePlugin(ConfigurablePlugin plugin)
        {
            // The ContainsKey guard covers plugins that never got a state entry, such as
            // unmonitored clients.
            if (this._DeviceStateList.ContainsKey(plugin.FullName))
                this._DeviceStateList.Remove(plugin.FullName);
            this._Plugins.Remove(plugin.FullName);

            switch (plugin.PluginType)
            {
                case PluginTypeEnum.IODevice:
                    {
                        IODeviceBase device = (IODeviceBase)plugin;
                        this._IODevices.Remove(device);
                        // Each port goes through RemovePlugin too. Its type matches no case, so
                        // only its state entry and flat-index entry are removed.
                        foreach (IOPort port in device.Ports)
                            RemovePlugin(port);
                    }
                    break;

                case PluginTypeEnum.Reader:
                    {
                        RFIDReaderBase reader = (RFIDReaderBase)plugin;
                        this._Readers.Remove(reader);
                        foreach (ReaderUnitBase u in reader.Units.Values)
                            RemovePlugin(u);
                        if (reader.HasBuiltInIO)
                            RemovePlugin(reader.BuiltInIO);
                    }
                    break;

                case PluginTypeEnum.ReaderUnit:
                    {
                        ReaderUnitBase u = (ReaderUnitBase)plugin;
                        if(u.HasFilter)
                        {
                            foreach (ReaderUnitFilterBase f in u.FilterList)
                                RemovePlugin(f);
                        }
                    }
                    break;

                case PluginTypeEnum.ProductionLine:
                    {
                        ProductionLineBase line = (ProductionLineBase)plugin;
                        this._ProdLines.Remove(line);
                        foreach (PLModuleBase m in line.Modules.Values)
                            RemovePlugin(m);
                    }
                    break;

                case PluginTypeEnum.Client:
                    {
                        ClientBase client = (ClientBase)plugin;
                        this._Clients.Remove(client);
                        if (client.HasFilter)
                        {
                            foreach (ClientFilterBase f in client.FilterList)
                                RemovePlugin(f);
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Unknown full names are ignored, with no exception.
        /// </summary>
        public void RemovePlugin(string fullName)
        {
            if (this._Plugins.ContainsKey(fullName))
                RemovePlugin(this._Plugins[fullName]);
        }

        /// <summary>
        /// Clears the per-kind collections, IO bindings, the flat index and the device state entries
        /// of the registered plugins.
        /// </summary>
        public void Clear()
        {
            this._IODevices.Clear();
            this._Readers.Clear();
            this._ProdLines.Clear();
            this._Clients.Clear();
            this._IOBindings.Clear();
            // Must run before the flat index is cleared, because only its keys say which state
            // entries belong to these plugins. Any other entries in the state list are kept.
            foreach (string fullName in this._Plugins.Keys)
            {
                if (this._DeviceStateList.ContainsKey(fullName))
                    this._DeviceStateList.Remove(fullName);
            }
            this._Plugins.Clear();
        }

        #endregion

        #region IEnumerator<ConfigurablePlugin> implementation
        /// <summary>
        /// Returns the flat index's values; Dictionary gives no guaranteed order.
        /// </summary>
        public IEnumerator<ConfigurablePlugin> GetEnumerator()
        {
            return _Plugins.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _Plugins.Values.GetEnumerator();
        }
        #endregion

        /// <summary>
        /// Walks the flat index, not the state list, so plugins without a state entry, such as
        /// unmonitored clients, also have their critical errors reset.
        /// </summary>
        public void ClearCriticalCounters()
        {
            lock (this._DeviceStateListSync)
            {
                foreach (ConfigurablePlugin p in this._Plugins.Values)
                    p.MonitoredDeviceState.DeviceCriticalErrors.Reset();
            }
        }

        /// <summary>
        /// A null or empty name clears counters on the top-level devices in the four per-kind
        /// collections. Any other value is looked up as a FullName in the flat index, and an
        /// unknown name is ignored.
        /// </summary>
        public void ClearDeviceCounters(string name)
        {
            lock (this._DeviceStateListSync)
            {
                if (string.IsNullOrEmpty(name))
                {
                    foreach (IODeviceBase p in this._IODevices)
                        p.ClearCounters();

                    foreach (RFIDReaderBase p in this._Readers)
                        p.ClearCounters();

                    foreach (ProductionLineBase p in this._ProdLines)
                        p.ClearCounters();

                    foreach (ClientBase p in Clients)
                        p.ClearCounters();
                }
                else
                {
                    if (this._Plugins.ContainsKey(name))
                        this._Plugins[name].ClearCounters();
                }
            }
        }

        /// <summary>
        /// Merges the critical errors of state entries whose DeviceType is IODevice into the
        /// caller's message. Entries of other types, including ports, are skipped.
        /// </summary>
        public void MergeIOCriticalErrors(TimestampedMessage CriticalErrors)
        {
            lock (this._DeviceStateListSync)
            {
                foreach (ARCDeviceState s in this._DeviceStateList.Values)
                {
                    if (s.DeviceType == PluginTypeEnum.IODevice)
                        CriticalErrors.Merge(s.DeviceCriticalErrors);
                }
            }
        }

        /// <summary>
        /// Covers the whole reader tree: readers, their units and the units' filters.
        /// </summary>
        public void MergeReaderCriticalErrors(TimestampedMessage CriticalErrors)
        {
            lock (this._DeviceStateListSync)
            {
                foreach (ARCDeviceState s in this._DeviceStateList.Values)
                {
                    if (s.DeviceType == PluginTypeEnum.Reader || s.DeviceType == PluginTypeEnum.ReaderUnit ||
                        s.DeviceType == PluginTypeEnum.ReaderUnitFilter)
                        CriticalErrors.Merge(s.DeviceCriticalErrors);
                }
            }
        }

        /// <summary>
        /// Covers clients and their filters; unmonitored clients have no state entry, so they add
        /// nothing.
        /// </summary>
        public void MergeClientCriticalErrors(TimestampedMessage CriticalErrors)
        {
            lock (this._DeviceStateListSync)
            {
                foreach (ARCDeviceState s in this._DeviceStateList.Values)
                {
                    if (s.DeviceType == PluginTypeEnum.Client || s.DeviceType == PluginTypeEnum.ClientFilter)
                        CriticalErrors.Merge(s.DeviceCriticalErrors);
                }
            }
        }
    }
}
