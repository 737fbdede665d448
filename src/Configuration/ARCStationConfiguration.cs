/*
 * Reads, checks, holds, edits and writes a station configuration made of app settings plus a tree
 * of IO devices, RFID readers with units and filters, production lines with modules, and clients
 * with filters and subscriptions. Load decrypts a file and LoadXml parses a string, and both hand
 * the XmlDocument to LoadConfig. LoadConfig clears the shared _Devices and _Properties, then reads
 * the sections in a fixed order, because later sections check names registered by earlier ones.
 * SaveConfig rebuilds the same XML shape, which Save encrypts, GetXml returns and Clone parses
 * again. The editing methods keep _Devices, the IO bindings and the client subscriptions
 * consistent, set _Changed and raise the plugin events.
 */
#pragma warning disable 1591

using System;
using System.Xml;
using System.Reflection;
using System.IO;
using System.Globalization;
using EVTAVAN.ARC.Engine.Utilities;

namespace EVTAVAN.ARC.Engine.Configuration
{
    /// <summary>
    /// One in-memory station configuration. All plugin instances built while loading are registered
    /// in _Devices, and all station-wide settings live in _Properties. Both are shared by the
    /// loading, saving and editing methods, so a rename or type change must update every structure
    /// that refers to a plugin by name.
    /// </summary>
    public class ARCStationConfiguration
    {
        //---------------------------------------------------------------------
        // Protected and Private members
        //---------------------------------------------------------------------
        protected const string _ConfigNS = "http://EVTAVAN.ARC.Engine.Config";

        /// <summary>
        /// Station-wide settings, serialized as the AppSettings element under the root. Its keys
        /// are the PropertyNames constants, and its own Changed flag is one of the three sources
        /// that the Changed property combines.
        /// </summary>
        protected PropertyBag _Properties = new PropertyBag();
        /// <summary>
        /// Registry of every loaded plugin, reachable by full name through Contains, with typed
        /// views (IODevices, Readers, ProdLines, Clients) and the IOBindings map from port full
        /// name to reader IO configuration. LoadConfig empties it before each load.
        /// </summary>
        protected ARCDevices _Devices = new ARCDevices();

        /// <summary>
        /// Dirty flag for structural edits (renames, type changes, filter moves, display names). It
        /// does not include property or custom-config edits, which have their own flags. LoadConfig
        /// and the Changed setter reset it.
        /// </summary>
        protected bool _Changed;
        //---------------------------------------------------------------------
        // Constructors and Destructors
        //---------------------------------------------------------------------
        public ARCStationConfiguration()
        {
            // A new configuration gets a fresh random ID and a default monitoring port of 12499.
            // That port lies inside the 1..65535 range CheckMainConfig accepts, so the defaults
            // alone pass validation.
            _Properties.Write(PropertyNames.ID, Guid.NewGuid().ToString());
            _Properties.Write(PropertyNames.MonitoringPort, "12499");
            _Properties.Write(PropertyNames.ARCStationName, "ARCStation1");
            // Clears the bag's change flag so that writing the defaults does not make a brand-new
            // configuration report itself as changed. LoadConfig clears _Properties, so these
            // defaults last only until the first Load, LoadXml or Clone.
            _Properties.Changed = false;
        }

        //---------------------------------------------------------------------
        // Public Methods
        //---------------------------------------------------------------------

        /// <summary>
        /// Load the configuration from its encrypted file
        /// </summary>
        /// <param name="fileName">Name of the configuration file</param>
        /// <param name="context">Execution context</param>
        //---------------------------------------------------------------------
        public void Load(string fileName, ARCEngineExecutionContext context)
        {
            // Stays false unless the encrypted file exists and decrypts, so a missing file ends in
            // the "doesn't exist" exception below and does not pass a null document to LoadConfig.
            bool loaded = false;
            XmlDocument doc = null;
            // The file that is actually opened is the name mapped by
            // CryptoXml.GetEncryptedFilename. Save uses the same mapping, so Load(x) reads what
            // Save(x) wrote, and the error text shows the caller's unmapped name.
            string cryptedFileName = CryptoXml.GetEncryptedFilename(fileName);
            FileInfo fileInfo = new FileInfo(cryptedFileName);
            if (fileInfo.Exists)
            {
                try
                {
                    // Any failure to decrypt or parse, whatever its type, is wrapped in a single
                    // "probably corrupted" ArcException that keeps the original exception as inner
                    // exception.
                    doc = CryptoXml.ReadFromCryptedXml(cryptedFileName);
                    loaded = true;
                }
                catch (Exception ex)
                {
                    throw new ArcException("Problem while reading configuration file. Configuration file is probably corrupted", ex);
                }
            }
            if (!loaded)
                throw new ArcException("Config file [" + fileName + "] doesn't exist");
            // LoadConfig clears _Properties first, so FileLastModified has to be written after it,
            // or the value would be wiped.
            LoadConfig(doc, context);
            // Records the file's last write time in UTC using the "u" sortable format, which is
            // independent of culture, so the value compares as text in time order.
            _Properties.Write(PropertyNames.FileLastModified, fileInfo.LastWriteTime.ToUniversalTime().ToString("u"));
            // Resets the property change flag after writing FileLastModified, so a fresh load
            // reports Changed as false. LoadConfig already clears _Changed.
            _Properties.Changed = false;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Load the configuration from a XML string
        /// </summary>
        //---------------------------------------------------------------------
        public void LoadXml(string xmlData, ARCEngineExecutionContext context)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, the parser does not fetch DTDs or external entities that the XML
            // string refers to. Only the string itself is read.
            doc.XmlResolver = null;
            try
            {
                // Malformed XML is wrapped in an ArcException here. Errors inside LoadConfig pass
                // through with their own messages.
                doc.LoadXml(xmlData);
            }
            catch (Exception ex)
            {
                throw new ArcException("Problem while reading configuration. Configuration is probably corrupted", ex);
            }
            // Unlike Load, this path writes no FileLastModified and does not reset
            // Properties.Changed. Only _Changed is cleared, at the end of LoadConfig.
            LoadConfig(doc, context);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Save the configuration into its encrypted file
        /// </summary>
        //---------------------------------------------------------------------
        public void Save(string fileName)
        {
            // The document is built from the live objects each time, so what is written is exactly
            // what GetXml would return at this moment.
            XmlDocument doc = SaveConfig();
            string cryptedFileName = CryptoXml.GetEncryptedFilename(fileName);
            // Written to the same mapped file name that Load reads, so a save followed by a load
            // of the same name round-trips.
            CryptoXml.SaveToCryptedXml(cryptedFileName, doc);
            // Uses the Changed setter with false, which clears _Changed, the property bag flag and
            // the custom-config flag of every device. Save does not call UpdateLastModified, so
            // callers that want a new ID and LastModified must call it before saving.
            Changed = false;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Get the configuration as a XML string
        /// </summary>
        //---------------------------------------------------------------------
        public string GetXml()
        {
            // Same document as Save, but unencrypted. InnerXml holds only the Config element tree,
            // with no XML declaration, since SaveConfig never adds one.
            XmlDocument doc = SaveConfig();
            return doc.InnerXml;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Update the last modification date and the ID if the configuration has changed
        /// </summary>
        //---------------------------------------------------------------------
        public void UpdateLastModified()
        {
            // Tests Changed before anything clears the flags, so it has to run before Save. After
            // Save, Changed is false and nothing is updated.
            if (Changed)
            {
                // UTC time in the "u" format, the same format Load uses for FileLastModified, so
                // the two values can be compared as text.
                _Properties.Write(PropertyNames.LastModified, DateTime.UtcNow.ToString("u"));
                // Each changed version gets a new random ID, so two saved versions with edits
                // between them never share an ID. Writing these two properties also leaves
                // Properties.Changed set.
                _Properties.Write(PropertyNames.ID, Guid.NewGuid().ToString());
            }
        }

        /// <summary>
        /// Creates a clone of this configuration via XML.
        /// </summary>
        //---------------------------------------------------------------------
        public ARCStationConfiguration Clone(ARCEngineExecutionContext context)
        {
            // create instance, clone and content
            ARCStationConfiguration config = new ARCStationConfiguration();
            // The new, still empty instance is handed to the context before LoadXml runs, so the
            // plugins created and initialized during the load find the clone through that context
            // and not the source.
            context.SetConfig(config);
            // Serializes this configuration and parses it again, so every plugin in the clone is a
            // new instance created from its assembly and type attributes. Only state that
            // SaveConfig writes reaches the copy.
            config.LoadXml(GetXml(), context);
            return config;
        }

        /// <summary>
        /// Change the name of a Device
        /// </summary>
        /// <param name="plugin">The plugin object to change</param>
        /// <param name="newName">The new name for the plugin</param>
        //---------------------------------------------------------------------
        public void ChangePluginName(ConfigurablePlugin plugin, string newName)
        {
            // Both names are captured before any SetName call. They are needed for the
            // name-changed event, for the IO binding and subscription fixups that match on the old
            // name, and for removing the plugin from _Devices under its old key.
            var oldFullName = plugin.FullName;
            var oldName = plugin.Name;
            // Marked as changed before the switch, so even a plugin type that no case handles sets
            // the flag.
            _Changed = true;
            switch (plugin.PluginType)
            {
                case PluginTypeEnum.PLModule:
                    // The plugin is removed from _Devices while it still has its old name, so it
                    // is found under the old full name. It is re-added after SetName under the new
                    // one.
                    _Devices.RemovePlugin(plugin);
                    ProductionLineBase prodLine = ((PLModuleBase) plugin).ProductionLine;
                    // Modules is keyed by name, so the entry is moved: removed under the old key
                    // and added under the new key after SetName.
                    prodLine.Modules.Remove(plugin.Name);
                    plugin.SetName(newName);
                    prodLine.Modules.Add(newName, (PLModuleBase) plugin);
                    _Devices.AddPluginRecursive(plugin);
                    FireOnPluginNameChanged(plugin, oldFullName);
                    FireOnPluginChildsChanged(plugin);

                    //update subscriptions
                    {
                        // A client that names this module as an explicit sub-item of the entry for
                        // GetReaderName(oldFullName) has that sub-item swapped for the new name.
                        // Clients that subscribe to everything, or to all of that entry, list no
                        // sub-items and are left alone.
                        string oldReaderName = ConfigurablePlugin.GetReaderName(oldFullName);
                        string oldUnitName = ConfigurablePlugin.GetUnitName(oldFullName);

                        foreach (ClientBase client in _Devices.Clients)
                        {
                            if (!client.Subscriptions.SubscribeAll)
                            {
                                if (client.Subscriptions.Contains(oldReaderName) && !client.Subscriptions[oldReaderName].SubscribeAll)
                                {
                                    if (client.Subscriptions[oldReaderName].SubItems.Contains(oldUnitName))
                                    {
                                        client.Subscriptions[oldReaderName].SubItems.Remove(oldUnitName);
                                        client.Subscriptions[oldReaderName].SubItems.Add(newName);
                                    }
                                }
                            }
                        }
                    }
                    break;
                case PluginTypeEnum.ProductionLine:
                    // A production line has no parent dictionary to update. Only the _Devices
                    // entry, the events and the client subscriptions keyed by its old full name
                    // need changing.
                    _Devices.RemovePlugin(plugin);
                    plugin.SetName(newName);
                    _Devices.AddPluginRecursive(plugin);
                    FireOnPluginNameChanged(plugin, oldFullName);
                    FireOnPluginChildsChanged(plugin);

                    //update subscriptions
                    {
                        // Only clients with explicit subscriptions can hold an entry for the old
                        // name. A client-level SubscribeAll covers the renamed line without naming
                        // it.
                        foreach (ClientBase client in _Devices.Clients)
                        {
                            if (!client.Subscriptions.SubscribeAll)
                            {
                                if (client.Subscriptions.Contains(oldFullName))
                                {
                                    // A new item is created under the new name and gets the old
                                    // item's flags and sub-items; the old entry is then removed.
                                    client.Subscriptions.AddItem(newName);
                                    client.Subscriptions[newName].SubscribeAll = client.Subscriptions[oldFullName].SubscribeAll;
                                    client.Subscriptions[newName].SubscribeItem = client.Subscriptions[oldFullName].SubscribeItem;
                                    if (!client.Subscriptions[newName].SubscribeAll)
                                    {
                                        foreach (string subItem in client.Subscriptions[oldFullName].SubItems)
                                            client.Subscriptions.AddSubItem(newName, subItem);
                                    }
                                    client.Subscriptions.RemoveItem(oldFullName);
                                }
                            }
                        }
                    }
                    break;
                case PluginTypeEnum.ReaderUnitFilter:
                    // A filter is renamed through its owning unit's FilterList.Rename and not
                    // through SetName. Filters have no children, so plain AddPlugin is used and no
                    // child-changed event is raised.
                    _Devices.RemovePlugin(plugin);
                    ((ReaderUnitBase) plugin.ParentPlugin).FilterList.Rename((ReaderUnitFilterBase) plugin, newName);
                    _Devices.AddPlugin(plugin);
                    FireOnPluginNameChanged(plugin, oldFullName);
                    break;

                case PluginTypeEnum.ReaderUnit:
                    _Devices.RemovePlugin(plugin);
                    RFIDReaderBase reader = ((ReaderUnitBase) plugin).ReaderDevice;
                    // Units is keyed by unit name, so the unit is taken out under its old name and
                    // put back under the new one after SetName, the same way as production line
                    // modules.
                    reader.Units.Remove(plugin.Name);
                    plugin.SetName(newName);
                    reader.Units.Add(newName, (ReaderUnitBase) plugin);
                    _Devices.AddPluginRecursive(plugin);
                    FireOnPluginNameChanged(plugin, oldFullName);
                    FireOnPluginChildsChanged(plugin);

                    //IO-Bindings
                    foreach (IOBinding binding in _Devices.IOBindings.Values)
                    {
                        // A unit's IO configuration object is stored under each port it uses, so
                        // it can be visited twice here. The equality test makes the second visit
                        // do nothing, because the first visit already rewrote the name.
                        foreach (ReaderIOConfiguration ioConfig in binding)
                        {
                            if (ioConfig.ReaderUnitFullName == oldFullName)
                            {
                                ioConfig.ReaderUnitFullName = plugin.FullName;
                            }
                        }
                    }

                    //update subscriptions
                    {
                        // Subscriptions list reader units as sub-items under the reader's entry,
                        // so the old full name is split into its reader part and unit part, and
                        // only the matching sub-item string is replaced.
                        string oldReaderName = ConfigurablePlugin.GetReaderName(oldFullName);
                        string oldUnitName = ConfigurablePlugin.GetUnitName(oldFullName);

                        foreach (ClientBase client in _Devices.Clients)
                        {
                            if (!client.Subscriptions.SubscribeAll)
                            {
                                if (client.Subscriptions.Contains(oldReaderName) && !client.Subscriptions[oldReaderName].SubscribeAll)
                                {
                                    if (client.Subscriptions[oldReaderName].SubItems.Contains(oldUnitName))
                                    {
                                        client.Subscriptions[oldReaderName].SubItems.Remove(oldUnitName);
                                        client.Subscriptions[oldReaderName].SubItems.Add(newName);
                                    }
                                }
                            }
                        }
                    }
                    break; //PluginTypeEnum.ReaderUnit

                case PluginTypeEnum.Reader:
                    _Devices.RemovePlugin(plugin);
                    plugin.SetName(newName);
                    _Devices.AddPluginRecursive(plugin);
                    FireOnPluginNameChanged(plugin, oldFullName);
                    FireOnPluginChildsChanged(plugin);

                    //IO-Bindings
                    foreach (IOBinding binding in _Devices.IOBindings.Values)
                    {
                        foreach (ReaderIOConfiguration ioConfig in binding)
                        {
                            // Every IO configuration whose reader part equals the old reader full
                            // name belongs to one of this reader's units. UpdateReaderName swaps
                            // only that reader part and leaves the unit part as it was.
                            if (ConfigurablePlugin.GetReaderName(ioConfig.ReaderUnitFullName) == oldFullName)
                            {
                                ioConfig.ReaderUnitFullName = ConfigurablePlugin.UpdateReaderName(ioConfig.ReaderUnitFullName, newName);
                            }
                        }
                    }

                    //update subscriptions
                    {
                        foreach (ClientBase client in _Devices.Clients)
                        {
                            if (!client.Subscriptions.SubscribeAll)
                            {
                                // Moves the client's subscription entry for the old reader name to
                                // the new name, copying SubscribeAll, SubscribeItem and, when not
                                // SubscribeAll, each sub-item, then removes the old entry.
                                if (client.Subscriptions.Contains(oldFullName))
                                {
                                    client.Subscriptions.AddItem(newName);
                                    client.Subscriptions[newName].SubscribeAll = client.Subscriptions[oldFullName].SubscribeAll;
                                    client.Subscriptions[newName].SubscribeItem = client.Subscriptions[oldFullName].SubscribeItem;
                                    if (!client.Subscriptions[newName].SubscribeAll)
                                    {
                                        foreach (string subItem in client.Subscriptions[oldFullName].SubItems)
                                            client.Subscriptions.AddSubItem(newName, subItem);
                                    }
                                    client.Subscriptions.RemoveItem(oldFullName);
                                }
                            }
                        }
                    }

                    break; //PluginTypeEnum.Reader

                case PluginTypeEnum.Client:
                    // A client's subscriptions and filters belong to the client object itself, so
                    // renaming it needs only re-registration and the events. No other plugin
                    // refers to a client by name.
                    _Devices.RemovePlugin(plugin);
                    plugin.SetName(newName);
                    _Devices.AddPluginRecursive(plugin);
                    FireOnPluginNameChanged(plugin, oldFullName);
                    FireOnPluginChildsChanged(plugin);
                    break;
                case PluginTypeEnum.ClientFilter:
                    // Same pattern as reader unit filters: the rename goes through the parent
                    // client's FilterList.Rename and the filter is registered again without
                    // recursion.
                    _Devices.RemovePlugin(plugin);
                    ((ClientBase) plugin.ParentPlugin).FilterList.Rename((ClientFilterBase) plugin, newName);
                    _Devices.AddPlugin(plugin);
                    FireOnPluginNameChanged(plugin, oldFullName);
                    break;
                case PluginTypeEnum.IODevice:
                    _Devices.RemovePlugin(plugin);
                    plugin.SetName(newName);
                    _Devices.AddPluginRecursive(plugin);
                    FireOnPluginNameChanged(plugin, oldFullName);
                    FireOnPluginChildsChanged(plugin);

                    //IO-Bindings
                    foreach (string bindingName in new System.Collections.Generic.List<string>(_Devices.IOBindings.Keys))
                    {
                        // A binding whose key belongs to this device is re-keyed with
                        // UpdateIODeviceName. It keeps the same IOBinding object, so the reader
                        // units that hold those configurations see the changes made below.
                        if (ConfigurablePlugin.GetIODeviceName(bindingName) == oldName)
                        {
                            IOBinding binding = _Devices.IOBindings[bindingName];
                            _Devices.IOBindings.Remove(bindingName);
                            string newBindingName = ConfigurablePlugin.UpdateIODeviceName(bindingName, newName);
                            _Devices.IOBindings.Add(newBindingName, binding);
                            foreach (ReaderIOConfiguration ioConfig in binding)
                            {
                                // Port names are checked for empty before parsing, because an
                                // IOStartTimer configuration stores only a start port and leaves
                                // PortFullName2 unset. Each port field is rewritten only when its
                                // device part matches the old device full name.
                                if (!String.IsNullOrEmpty(ioConfig.PortFullName) &&
                                    ConfigurablePlugin.GetIODeviceName(ioConfig.PortFullName) == oldFullName)
                                    ioConfig.PortFullName = ConfigurablePlugin.UpdateIODeviceName(ioConfig.PortFullName,
                                        newName);
                                if (!String.IsNullOrEmpty(ioConfig.PortFullName2) &&
                                    ConfigurablePlugin.GetIODeviceName(ioConfig.PortFullName2) == oldFullName)
                                    ioConfig.PortFullName2 = ConfigurablePlugin.UpdateIODeviceName(ioConfig.PortFullName2,
                                        newName);
                            }
                        }
                    }
                    break;
                case PluginTypeEnum.IOPort:
                    _Devices.RemovePlugin(plugin);
                    plugin.SetName(newName);
                    // A port has no children, so the plain AddPlugin is used. Bindings are keyed
                    // by port full name, so the entry for the old name has to move.
                    _Devices.AddPlugin(plugin);
                    FireOnPluginNameChanged(plugin, oldFullName);

                    //IO-Bindings
                    if (_Devices.IOBindings.ContainsKey(oldFullName))
                    {
                        IOBinding binding = _Devices.IOBindings[oldFullName];
                        _Devices.IOBindings.Remove(oldFullName);
                        _Devices.IOBindings.Add(plugin.FullName, binding);
                        foreach (ReaderIOConfiguration ioConfig in binding)
                        {
                            if (ioConfig.PortFullName == oldFullName)
                                ioConfig.PortFullName = plugin.FullName;
                            else if (ioConfig.PortFullName2 == oldFullName)
                                ioConfig.PortFullName2 = plugin.FullName;
                        }
                    }
                    break;
            }
        }

        //---------------------------------------------------------------------
        public void ChangePluginDisplayName(ConfigurablePlugin plugin, string displayName)
        {
            // Only the display name changes, so the full name is unchanged and is passed as the
            // "old" name, letting handlers find the plugin under its current key.
            plugin.SetDisplayName(displayName);
            _Changed = true;
            //no need to update, it will be done with reload
            FireOnPluginNameChanged(plugin, plugin.FullName);
        }

        //---------------------------------------------------------------------
        public void ChangePLModuleType(PLModuleBase module, PLModuleType newType)
        {
            // The production line's own factory builds the replacement from the new module type.
            // It keeps the old module's name, EditDisplayName and parent, so its full name, and
            // therefore its _Devices key, is the same as before.
            PLModuleBase newModule = module.ProductionLine.CreateModule(newType);
            newModule.InitializePlugin(module.Name, module.EditDisplayName, module.ProductionLine, _Devices.DeviceStateListSync);
            // Assigning through the indexer swaps the value under the same key, so the module
            // keeps its place as an entry of the line's dictionary without a remove and add.
            module.ProductionLine.Modules[module.Name] = newModule;
            // The old module must leave _Devices before the new one is added, because both have
            // the same full name. The old CustomConfig is not copied, so the new module keeps its
            // own.
            _Devices.RemovePlugin(module);
            _Devices.AddPluginRecursive(newModule);
            _Changed = true;
            FireOnPluginTypeChanged(module, newModule.GetPluginInfo());
        }

        /// <summary>
        /// Change the Type of a Device
        /// </summary>
        /// <param name="plugin">Plugin to change</param>
        /// <param name="newType">include the name of the type and assembly </param>
        /// <param name="pluginsSearchPathList">Directories where plugin assemblies are searched</param>
        //---------------------------------------------------------------------
        public void ChangePluginType(ConfigurablePlugin plugin, PluginInfo newType, string[] pluginsSearchPathList)
        {
            ConfigurablePlugin newPlugin;
            Assembly assembly;
            try
            {
                // LoadAssembly returns null when no location works. The null dereference on the
                // next line is then caught, like a null from CreateInstance for an unknown type,
                // and reported through the same exception.
                assembly = LoadAssembly(newType.Assembly, pluginsSearchPathList);
                newPlugin = (ConfigurablePlugin) assembly.CreateInstance(newType.Type);
                if (newPlugin == null)
                    throw new ArcException();
                newPlugin.SetContext(plugin.Context);
                // Reuses the old plugin's context, name, display name and parent, so the
                // replacement sits at the same full name in the tree.
                newPlugin.InitializePlugin(plugin.Name, plugin.DisplayName, plugin.ParentPlugin, _Devices.DeviceStateListSync);
            }
            catch
            {
                // A bare catch: load errors, a type that is not found, a failed cast to
                // ConfigurablePlugin and errors from initialization all become this one message,
                // without the original exception attached.
                throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Unable to load assembly {0} or type {1} (name='{2}')", newType.Assembly, newType.Type, plugin.Name));
            }

            switch (plugin.PluginType)
            {
                case PluginTypeEnum.ReaderUnitFilter:
                    ReaderUnitFilterBase oldReaderUnitFilter = plugin as ReaderUnitFilterBase;
                    ReaderUnitFilterBase newReaderUnitFilter = newPlugin as ReaderUnitFilterBase;
                    // Replace swaps the filter inside its unit's list, so filter order, which
                    // matters for MoveUp and MoveDown, is kept.
                    oldReaderUnitFilter.FilteredReaderUnit.FilterList.Replace(oldReaderUnitFilter, newReaderUnitFilter);
                    break;

                case PluginTypeEnum.ClientFilter:
                    ClientFilterBase oldClientFilter = plugin as ClientFilterBase;
                    ClientFilterBase newClientFilter = newPlugin as ClientFilterBase;
                    oldClientFilter.Client.FilterList.Replace(oldClientFilter, newClientFilter);
                    break;

                case PluginTypeEnum.Reader:   // to update units for new reader type 
                    RFIDReaderBase oldReader = plugin as RFIDReaderBase;
                    RFIDReaderBase newReader = newPlugin as RFIDReaderBase;

                    // The built-in IO of the new reader type is created from scratch and not
                    // carried over from the old reader. Its name is always the reader name
                    // followed by " Built-In IO", and one IOPort is created for each port the
                    // device describes.
                    if (newReader.HasBuiltInIO)
                    {
                        newReader.BuiltInIO.SetName(newReader.Name + " Built-In IO");
                        IODeviceBase.IOPortDescCollection ports = newReader.BuiltInIO.GetPortDescription();
                        foreach (IODeviceBase.IOPortDesc p in ports)
                        {
                            IOPort port = new IOPort();
                            port.SetContext(plugin.Context);
                            // Ports are parented to the built-in IO device and not to the reader,
                            // so their full names hang below that device.
                            port.InitializePlugin(p.Name, null, newReader.BuiltInIO, Devices.DeviceStateListSync);
                            port.IntializeInternal(newReader.BuiltInIO, p.Type);
                            newReader.BuiltInIO.Ports.Add(port);
                        }
                    }

                    foreach (ReaderUnitBase unit in oldReader.Units.Values)
                    {
                        // Each old unit is rebuilt through the new reader's CreateUnit, so unit
                        // classes follow the new reader type, while names and display names carry
                        // over. Units are added to the new reader's dictionary under the same
                        // names.
                        var newUnit = newReader.CreateUnit();
                        newUnit.SetContext(plugin.Context);
                        newUnit.InitializePlugin(unit.Name, unit.DisplayName, newReader, Devices.DeviceStateListSync);
                        // The existing FilterList and IO configuration are handed to the new unit,
                        // so filters and IO bindings carry across without being reloaded. The
                        // unit's custom config is not copied.
                        newUnit.InitializeInternal(unit.FilterList);
                        newUnit._IOConfig = unit._IOConfig;
                        // The moved filters are initialized again with the new unit as parent, so
                        // their ParentPlugin no longer points at the discarded unit.
                        foreach (ReaderUnitFilterBase filter in unit.FilterList)
                            filter.InitializePlugin(filter.Name, filter.DisplayName, newUnit, Devices.DeviceStateListSync);
                        newReader.Units.Add(newUnit.Name, newUnit);
                    }
                    break;

                case PluginTypeEnum.Client:
                    ClientBase oldClient = plugin as ClientBase;
                    ClientBase newClient = newPlugin as ClientBase;
                    // All client settings, subscriptions and filters are passed through unchanged,
                    // so only the implementation class changes; the filters take the new client as
                    // parent.
                    newClient.InitializeInternal(oldClient.Subscriptions,
                        oldClient.FilterList,
                        oldClient.IsMonitored,
                        oldClient.MaxQueueLength,
                        oldClient.Queuing,
                        oldClient.Sheduling,
                        oldClient.ShedulerSpoolingTimeCycle,
                        oldClient.ShedulerSqlConnectionString,
                        oldClient.ShedulerPlant,
                        oldClient.SQLQueryTimeOut);
                    foreach (ClientFilterBase filter in oldClient.FilterList)
                        filter.InitializePlugin(filter.Name, filter.DisplayName, newClient, Devices.DeviceStateListSync);
                    break;

                case PluginTypeEnum.IODevice:
                    // Ports are generated from the new device's own description only when the
                    // device being replaced is the drag-and-drop placeholder DummyIODevice. For
                    // any other IO device nothing is copied: old ports are not moved, and
                    // port-keyed IO bindings are left as they are.
                    if (plugin is DeviceControls.DummyIODevice)
                    {
                        IODeviceBase device = newPlugin as IODeviceBase;
                        IODeviceBase.IOPortDescCollection ports = device.GetPortDescription();
                        foreach (IODeviceBase.IOPortDesc p in ports)
                        {
                            IOPort port = new IOPort();
                            port.SetContext(plugin.Context);
                            port.InitializePlugin(p.Name, null, device, Devices.DeviceStateListSync);
                            port.IntializeInternal(device, p.Type);
                            device.Ports.Add(port);
                        }
                    }
                    break;

                default:
                    break; //Do nothing.  There must be nothing to update, yet.
            }
            // The old plugin goes first because the replacement has the same full name. The
            // type-changed event carries the old plugin together with the new plugin's type info.
            _Devices.RemovePlugin(plugin);
            _Devices.AddPluginRecursive(newPlugin);
            _Changed = true;
            FireOnPluginTypeChanged(plugin, newPlugin.GetPluginInfo());
            // Only types that contain other plugins trigger a child-changed event, so views
            // showing the subtree can rebuild it. Filters, ports and modules have no children.
            if (plugin.PluginType == PluginTypeEnum.ProductionLine
                || plugin.PluginType == PluginTypeEnum.IODevice
                || plugin.PluginType == PluginTypeEnum.Reader
                || plugin.PluginType == PluginTypeEnum.ReaderUnit
                || plugin.PluginType == PluginTypeEnum.Client)
                FireOnPluginChildsChanged(newPlugin);
        }

        public event EventHandler<PluginTypeChangedEventArgs> OnPluginTypeChanged;

        /// <summary>
        /// Raised by the editing methods after a plugin has been replaced. When no handler is
        /// subscribed the call does nothing.
        /// </summary>
        public void FireOnPluginTypeChanged(ConfigurablePlugin plugin, PluginInfo newType)
        {
            if (OnPluginTypeChanged != null)
                OnPluginTypeChanged(this, new PluginTypeChangedEventArgs(plugin, newType));
        }

        public event EventHandler<PluginNameChangedEventArgs> OnPluginNameChanged;

        /// <summary>
        /// Handlers receive the renamed plugin, whose name is already new, plus the old full name,
        /// so they can find entries keyed by the previous name.
        /// </summary>
        public void FireOnPluginNameChanged(ConfigurablePlugin plugin, string oldFullName)
        {
            if (OnPluginNameChanged != null)
                OnPluginNameChanged(this, new PluginNameChangedEventArgs(plugin, oldFullName));
        }

        public event EventHandler<PluginEventArgs> OnPluginChildsChanged;

        /// <summary>
        /// Raised with a container plugin after its children may have changed: renames, type
        /// changes and successful filter moves.
        /// </summary>
        public void FireOnPluginChildsChanged(ConfigurablePlugin plugin)
        {
            if (OnPluginChildsChanged != null)
                OnPluginChildsChanged(this, new PluginEventArgs(plugin));
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Move a filter up within a filter list 
        /// </summary>
        /// <param name="filter"></param>
        public void MoveUpFilter(FilterPlugin filter)
        {
            // The change flag is set even when the move does nothing (MoveUp returns false, for
            // example for the first filter). The child-changed event is raised only when the order
            // really changed.
            _Changed = true;
            //no need to update treeview. it will by done by item-/list changed event or dragOver event 
            if (filter.PluginType == PluginTypeEnum.ReaderUnitFilter)
            {
                // The branch is chosen by plugin type. Every filter that is not a reader unit
                // filter is treated as a client filter, and its parent is cast to ClientBase.
                if (((ReaderUnitBase) filter.ParentPlugin).FilterList.MoveUp((ReaderUnitFilterBase) filter))
                    FireOnPluginChildsChanged(filter.ParentPlugin);
            }
            else
            {
                if (((ClientBase) filter.ParentPlugin).FilterList.MoveUp((ClientFilterBase) filter))
                    FireOnPluginChildsChanged(filter.ParentPlugin);
            }
        }


        /// <summary>
        /// Move a filter down within a filter list 
        /// </summary>
        /// <param name="filter"></param>
        public void MoveDownFilter(FilterPlugin filter)
        {
            // Mirrors MoveUpFilter. A failed move, for example of the last filter, still sets
            // _Changed but raises no event.
            _Changed = true;
            //no need to update treeview. it will by done by item-/list changed event or dragOver event 
            if (filter.PluginType == PluginTypeEnum.ReaderUnitFilter)
            {
                if (((ReaderUnitBase) filter.ParentPlugin).FilterList.MoveDown((ReaderUnitFilterBase) filter))
                    FireOnPluginChildsChanged(filter.ParentPlugin);
            }
            else
            {
                if (((ClientBase) filter.ParentPlugin).FilterList.MoveDown((ClientFilterBase) filter))
                    FireOnPluginChildsChanged(filter.ParentPlugin);
            }
        }

        //---------------------------------------------------------------------
        public string ID
        {
            // Reads the same "ID" key that the constructor and UpdateLastModified write through
            // PropertyNames.ID.
            get { return _Properties.Read("ID"); }
        }

        //---------------------------------------------------------------------
        public PropertyBag Properties
        {
            // The live bag, not a copy. Edits made through it set the bag's own Changed flag,
            // which the Changed property includes.
            get { return _Properties; }
        }

        //---------------------------------------------------------------------
        public ARCDevices Devices
        {
            get { return _Devices; }
        }

        /// <summary>
        /// Check whether the one of the devices has changed
        /// </summary>
        //---------------------------------------------------------------------
        public bool Changed
        {
            get 
            {
                // True as soon as any source reports a change. The own flag and the settings flag
                // are checked first, and every device's custom config is scanned only when both
                // are false, stopping at the first changed one.
                if (_Changed || Properties.Changed)
                    return true;
                else
                {
                    foreach (ConfigurablePlugin device in _Devices)
                    {
                        if (device.CustomConfig.Changed)
                            return true;
                    }
                    return false;
                }
            }
            // Setting true affects only _Changed. Setting false also clears the settings flag and
            // every device's custom-config flag, which is how Save leaves the whole configuration
            // clean.
            set
            {
                _Changed = value;
                if (!_Changed)
                {
                    Properties.Changed = false;
                    foreach (ConfigurablePlugin device in _Devices)
                        device.CustomConfig.Changed = false;
                }
            }
        }

        /// <summary>
        /// Filled only by CheckMainConfig during a load. Later edits of the UseDbQueues property do
        /// not change it until the next load.
        /// </summary>
        private bool _UseDbQueues = false;
        public bool UseDbQueues
        {
            get { return _UseDbQueues; }
        }

        /// <summary>
        /// Assigned only in CheckMainConfig, and only while UseDbQueues parses as true.
        /// </summary>
        private string _dbQueuesCS = string.Empty;
        public string dbQueuesCS
        {
            get { return _dbQueuesCS; }
        }
  
        /// <summary>
        /// Assigned only in CheckMainConfig, and only when AuditLogEnabled parses as true.
        /// </summary>
        private string _AuditLogCS = string.Empty;
        public string AuditLogCS
        {
            get { return _AuditLogCS; }
        }

        /// <summary>
        /// Parsed from the AuditLogEnabled property at load time. A missing or unparsable value
        /// leaves it false.
        /// </summary>
        private bool _AuditLogEnabled = false;
        public bool AuditLogEnabled
        {
            get { return _AuditLogEnabled; }
        }

        /// <summary>
        /// Copied at load time from the property stored under the key "ARCStation", which is the
        /// value of PropertyNames.ARCStationName.
        /// </summary>
        private string _ARCStationName = String.Empty;
        public string ARCStationName
        {
            get { return _ARCStationName; }
        }

        /// <summary>
        /// Copied at load time from the ARCClientName property. No check is made on its value.
        /// </summary>
        private string _ARCClientName = String.Empty;
        public string ARCClientName
        {
            get { return _ARCClientName; }
        }

        //---------------------------------------------------------------------

        /// <summary>
        /// Create a new name for the plugin, derived from the base name plus an index if the base name is already used
        /// </summary>
        //---------------------------------------------------------------------
        public string CreateNewName(string baseName, ConfigurablePlugin parent)
        {
            // Candidate names are tested as full names: the parent's full name plus a backslash,
            // or just the base name for a top-level plugin. For example, with "Reader" and "Reader
            // 1" already taken under no parent, the loop stops at idx 2 and returns "Reader 2".
            string parentFullName = string.Empty;
            if (parent != null)
                parentFullName = parent.FullName + "\\";
            if (!_Devices.Contains(parentFullName + baseName))
                return baseName;
            else
            {
                int idx = 1;
                // Indices start at 1 and increase until a free full name is found. Formatting with
                // the invariant culture keeps the digits the same on every machine.
                while (_Devices.Contains(parentFullName + baseName + " " + idx.ToString(CultureInfo.InvariantCulture)))
                    idx++;
                return baseName + " " + idx.ToString(CultureInfo.InvariantCulture);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Create a new dummy plugin of the given type, used for Drag&Drop to see the right icon
        /// </summary>
        //---------------------------------------------------------------------
        public static ConfigurablePlugin CreateDummyPlugin(PluginTypeEnum type)
        {
            // Returns a lightweight placeholder for the drag types listed. Any other type,
            // including ReaderUnit, PLModule and IOPort, gets null, so callers must handle a null
            // result.
            switch (type)
            {
                case PluginTypeEnum.Reader:
                    return new DeviceControls.DummyReader();
                case PluginTypeEnum.ReaderUnitFilter:
                    return new DeviceControls.DummyUnitFilter();
                case PluginTypeEnum.IODevice:
                    return new DeviceControls.DummyIODevice();
                case PluginTypeEnum.Client:
                    return new DeviceControls.DummyClient();
                case PluginTypeEnum.ClientFilter:
                    return new DeviceControls.DummyClientFilter();
                case PluginTypeEnum.ProductionLine:
                    return new DeviceControls.DummyProductionLine();
                default:
                    return null;
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Try to find the assembly with the current directory and with directory list
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="pluginsSearchPathList"></param>
        //---------------------------------------------------------------------
        private static Assembly LoadAssembly(string fileName, string[] pluginsSearchPathList)
        {
            // Tries fileName as given first, as an absolute path or relative to the current
            // directory. Any load error is swallowed, so a failure only moves the search on to the
            // next location.
            Assembly assembly = null;
            try
            {
                if (File.Exists(fileName))
                    assembly = Assembly.LoadFrom(fileName);
            }
            catch { }
            if (assembly == null)
            {
                foreach(string path in pluginsSearchPathList)
                {
                    try
                    {
                        // Each search path is joined to fileName by plain string concatenation, so
                        // entries need a trailing directory separator. The first path that loads
                        // wins, so list order decides between copies.
                        assembly = Assembly.LoadFrom(path + fileName);
                    }
                    catch { }
                    if (assembly != null)
                        break;
                }
            }
            // Null when nothing loaded. Callers turn that into an ArcException through their
            // surrounding try blocks.
            return assembly;
        }
        
        //---------------------------------------------------------------------
        /// <summary>
        /// Saves configuration of a plugin
        /// </summary>
        //---------------------------------------------------------------------
        private static XmlNode SavePluginNode(ConfigurablePlugin plugin, string pluginNodeName, XmlDocument doc)
        {
            // Builds the common element shared by all plugin kinds: name, assembly, type and
            // displayName attributes, plus a CustomConfig child when the bag has content. The
            // caller appends it where it belongs and adds its own kind-specific attributes.
            XmlNode nodePlugin = doc.CreateElement(pluginNodeName, _ConfigNS);
            CreateAttribute("name", plugin.Name, nodePlugin);
            PluginInfo pluginInfo = plugin.GetPluginInfo();
            CreateAttribute("assembly", pluginInfo.Assembly, nodePlugin);
            CreateAttribute("type", pluginInfo.Type, nodePlugin);
            CreateAttribute("displayName", plugin.DisplayName, nodePlugin);
            SavePropertyBag(plugin.CustomConfig, nodePlugin, "CustomConfig");
            return nodePlugin;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Read a plugin configutation and creates an initialized instance of plugin
        /// (plugin can be a device or a plugin filter)
        /// </summary>
        /// <param name="nodePlugin"></param>
        /// <param name="nsmgr"></param>
        /// <param name="nsPrefix"></param>
        /// <param name="context"></param>
        /// <param name="parent"></param> //only used by Filter
        //---------------------------------------------------------------------
        private ConfigurablePlugin ReadPlugin(XmlNode nodePlugin, XmlNamespaceManager nsmgr, string nsPrefix, ARCEngineExecutionContext context, ConfigurablePlugin parent)
        {
            // Creates and initializes one plugin from its element. Callers cast the result to the
            // expected base class and finish with their own InitializeInternal and Initialize
            // calls.
            ConfigurablePlugin plugin = null;
            string pluginName = string.Empty;
            string displayName = string.Empty;
            string assembly = string.Empty;
            string type = string.Empty;

            pluginName = GetAttribute(nodePlugin, "name");
            assembly = GetAttribute(nodePlugin, "assembly");
            type = GetAttribute(nodePlugin, "type");
            // Name, assembly and type are required. GetAttribute turns a missing attribute into an
            // empty string, so missing and empty are rejected the same way. A name of exactly 64
            // characters is still accepted.
            if (string.IsNullOrEmpty(pluginName) || string.IsNullOrEmpty(assembly) || string.IsNullOrEmpty(type))
                throw new ArcException("Missing one of the following mandatory attributes: 'name', 'assembly', 'type'.");
            if (pluginName.Length > 64)
                throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Name too long : {0}.", pluginName));
            displayName = GetAttribute(nodePlugin, "displayName");
            
            try
            {
                Assembly a = LoadAssembly(assembly, context.PluginsSearchPathList);
                // CreateInstance returns null for an unknown type name. That case is turned into
                // an exception so it reaches the catch below along with load and cast errors.
                plugin = (ConfigurablePlugin) a.CreateInstance(type);
                if(plugin == null)
                    throw new ArcException();
            }
            catch
            {
                throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Unable to load assembly {0} or type {1} (name='{2}')", assembly, type, pluginName));
            }
            try
            {
                // The context is set before InitializePlugin, so the plugin already has its
                // context when it is given its name, parent and the shared device-state list.
                plugin.SetContext(context);
                plugin.InitializePlugin(pluginName, displayName, parent, _Devices.DeviceStateListSync);
            }
            catch (Exception ex)
            {
                throw new ArcException(string.Format(CultureInfo.InvariantCulture, "(name='{0}', Impossible to initialize: {1}", pluginName, ex.Message), ex);
            }
            // Custom config is read after InitializePlugin but before the callers run Initialize,
            // so Initialize sees the saved settings.
            ReadPropertyBag(nodePlugin, nsmgr, nsPrefix, plugin.CustomConfig, "CustomConfig");
            return plugin;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Deserialize a XML node in a PropertyBag
        /// </summary>
        //---------------------------------------------------------------------
        private static void ReadPropertyBag(XmlNode nodePB, XmlNamespaceManager nsmgr, string nsPrefix, PropertyBag propertyBag, string nodeName)
        {
            try
            {
                // Looks for a direct child element with the prefixed name. When it is missing or
                // has no children, the bag is left as it was. Any failure, including one inside
                // Deserialize, becomes a generic ArcException without details.
                XmlNode xmlNode = nodePB.SelectSingleNode(nsPrefix + nodeName, nsmgr);
                if (xmlNode != null && xmlNode.ChildNodes.Count > 0)
                    propertyBag.Deserialize(xmlNode, nsmgr, nsPrefix);
            }
            catch
            {
                throw new ArcException("Problem while parsing property bag");
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Serialize a PropertyBag in a XML node
        /// </summary>
        //---------------------------------------------------------------------
        private static void SavePropertyBag(PropertyBag propertyBag, XmlNode nodeParent, string nodeName)
        {
            // An empty bag writes no element at all. A non-empty one is appended only when
            // Serialize reports success, so a failed serialization leaves no partial element.
            if (propertyBag.Count > 0)
            {
                //create node
                XmlNode nodeProp = nodeParent.OwnerDocument.CreateElement(nodeName, _ConfigNS);
                //serialize property bag
                if (propertyBag.Serialize(nodeProp))
                    nodeParent.AppendChild(nodeProp);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Faster way to create an attribute
        /// </summary>
        //---------------------------------------------------------------------
        private static void CreateAttribute(string name, string value, XmlNode node)
        {
            // Null or empty values produce no attribute. GetAttribute reads a missing attribute
            // back as an empty string, so empty values round-trip as empty and null ones come back
            // as empty.
            if (!string.IsNullOrEmpty(value))
            {
                XmlAttribute att = node.OwnerDocument.CreateAttribute(name);
                att.Value = value;
                node.Attributes.Append(att);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Safely get an attribute value
        /// </summary>
        //---------------------------------------------------------------------
        private static string GetAttribute(XmlNode node, string attributeName)
        {
            try
            {
                // A missing attribute makes the indexer return null. The resulting
                // NullReferenceException is caught, so a missing attribute and an empty one both
                // yield string.Empty.
                return node.Attributes[attributeName].Value;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Keys used in the AppSettings property bag. Note that ARCStationName maps to the stored
        /// key "ARCStation", so files written by this code use that key.
        /// </summary>
        public class PropertyNames
        {
            public const string MonitoringPort = "MonitoringPort";
            public const string ID = "ID";
            public const string LastModified = "LastModified";
            public const string FileLastModified = "FileLastModified";
            public const string Comments = "Comments";
            public const string Version = "Version";
            public const string UseDbQueues = "UseDbQueues";
            public const string DbQueuesCS = "DbQueuesCS";
            public const string AuditLogCS = "AuditLogCS";
            public const string AuditLogEnabled = "AuditLogEnabled";
            //---------------------------------------------------------------------
            public const string ARCStationName = "ARCStation";
            public const string ARCClientName = "ARCClientName";
            //---------------------------------------------------------------------
        }

        /// <summary>
        /// Validates the settings just read and copies derived values into the fields behind
        /// UseDbQueues, dbQueuesCS, AuditLogEnabled, AuditLogCS, ARCStationName and ARCClientName.
        /// Called only from LoadConfig, which prefixes its errors with "AppSettings : ".
        /// </summary>
        private void CheckMainConfig()
        {
            try
            {
                // Parsed with the invariant culture and accepted only in 1..65535. For example,
                // "12499" passes, while "0", "65536" or "abc" all end in the same "valid IP port"
                // message, because the bare catch also catches the range exception.
                var port = Convert.ToInt32(_Properties.Read(PropertyNames.MonitoringPort), CultureInfo.InvariantCulture);
                if (port <= 0 || port >= 65536)
                    throw new ArcException();
            }
            catch
            {
                throw new ArcException("Monitoring port must be a valid IP port");
            }

            // The ID is required, because ID and UpdateLastModified depend on it. Unlike the
            // constructor, a load does not generate an ID when one is missing.
            if (string.IsNullOrEmpty(_Properties.Read(PropertyNames.ID)))
            {
                throw new ArcException(string.Format("{0} is not set", PropertyNames.ID));
            }

            _UseDbQueues = false;
            try
            {
                // bool.Parse accepts only "True" or "False" in any letter case, with surrounding
                // whitespace allowed. A missing or unparsable value is swallowed and DB queues
                // stay off.
                _UseDbQueues = bool.Parse(_Properties.Read(PropertyNames.UseDbQueues));
            }
            catch { }
            if (_UseDbQueues)
            {
                // The connection string is assigned and tested in one expression. It is required
                // only when DB queues are on.
                if (string.IsNullOrEmpty(_dbQueuesCS = _Properties.Read(PropertyNames.DbQueuesCS)))
                    throw new ArcException("If DB queues are used, the connection string must ne set!");
            }

            _AuditLogEnabled = false;
            try
            {
                _AuditLogEnabled = bool.Parse(_Properties.Read(PropertyNames.AuditLogEnabled));
            }
            catch { }

            // The audit connection string is read only when auditing is enabled, and unlike the DB
            // queue string an empty value is not rejected.
            if(_AuditLogEnabled)
            {
                try
                {
                    _AuditLogCS = _Properties.Read(PropertyNames.AuditLogCS);
                }
                catch { }
            }

            try
            {
                // Station and client names are copied without validation, and read errors are
                // swallowed, so these fields may be empty.
                _ARCStationName = _Properties.Read(PropertyNames.ARCStationName);
            }
            catch { }
            
            //---------------------------------------------------------------------

            try
            {
                _ARCClientName = _Properties.Read(PropertyNames.ARCClientName);
            }
            catch { }

            //---------------------------------------------------------------------
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Parse the XML configuration dtring
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="context"></param>
        //---------------------------------------------------------------------
        private void LoadConfig(XmlDocument doc, ARCEngineExecutionContext context)
        {
            // Both containers are emptied before parsing starts. If any later step throws, nothing
            // restores the previous contents, so the configuration is left partly loaded.
            _Devices.Clear();
            _Properties.Clear();

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            // Config elements live in the _ConfigNS namespace, and XPath 1.0 has no default
            // namespace, so every query must use the "ns0" prefix registered here.
            nsmgr.AddNamespace("ns0", _ConfigNS);

            // The root must be a Config element in the config namespace. A document without it
            // fails here, before any setting is read.
            XmlNode nodeConfig = doc.SelectSingleNode("ns0:Config", nsmgr);
            if (nodeConfig == null)
                throw new ArcException("Missing Config Root node in configuration file");

            //----------------------------------------
            // Main Config
            try
            {
                // Reads the settings and validates them together. Any error is rethrown with the
                // "AppSettings : " prefix and only the message, without the inner exception.
                ReadPropertyBag(nodeConfig, nsmgr, "ns0:", _Properties, "AppSettings");
                CheckMainConfig();
            }
            catch (Exception ex)
            {
                throw new ArcException("AppSettings : " + ex.Message);
            }

            XmlNodeList nodesIOs, nodeReaders, nodeProdLines;

            {
                // IO devices are loaded first, because ReadReaderUnitIOConfig checks the unit's
                // ports with IOPortExist and registers IO bindings for them.
                nodesIOs = doc.SelectNodes("/ns0:Config/ns0:IODevices/ns0:IODevice", nsmgr);
                foreach (XmlNode node in nodesIOs)
                    ReadIODevice(node, nsmgr, "ns0:", context);
            }
            //----------------------------------------
            // Reader configuration reading
            {
                // Readers come next. Each reader registers its built-in IO, units and filters in
                // _Devices, which client subscriptions are later checked against.
                nodeReaders = doc.SelectNodes("/ns0:Config/ns0:RFIDReaders/ns0:RFIDReader", nsmgr);
                foreach (XmlNode node in nodeReaders)
                    ReadReaderDevice(node, nsmgr, "ns0:", context);
            }

            //----------------------------------------
            // Production Line Devices reading
            {
                // Production lines are independent of the other sections. Each one adds its
                // modules and then itself to _Devices.
                nodeProdLines = doc.SelectNodes("/ns0:Config/ns0:ProdLines/ns0:ProdLine", nsmgr);
                foreach (XmlNode node in nodeProdLines)
                    ReadProductionLineDevice(node, nsmgr, "ns0:", context);
            }

            //----------------------------------------
            // Clients configuration reading
            {
                // Clients come last, because ReadClientSubscription rejects a sub-item
                // subscription unless the reader unit already exists in _Devices. The nodesIOs
                // variable is reused here for client elements.
                nodesIOs = doc.SelectNodes("/ns0:Config/ns0:Clients/ns0:Client", nsmgr);
                foreach (XmlNode node in nodesIOs)
                    ReadClient(node, nsmgr, "ns0:", context);
            }

            // Only the structural flag is reset here. Load also clears the property flag
            // afterwards, while LoadXml does not.
            _Changed = false;
        }

        /// <summary>
        /// Save the configuration into a new XmlDocument
        /// </summary>
        //---------------------------------------------------------------------
        private XmlDocument SaveConfig()
        {
            // Produces the same element layout LoadConfig reads: a Config root holding
            // AppSettings, IODevices, RFIDReaders, ProdLines and Clients, all in the config
            // namespace. Empty section elements are still written.
            XmlDocument doc = new XmlDocument();
            XmlNode nodeConfig = doc.CreateElement("Config", _ConfigNS);
            doc.AppendChild(nodeConfig);

            //----------------------------------------
            // Main Config
            SavePropertyBag(_Properties, nodeConfig, "AppSettings");

            //----------------------------------------
            // IOs configuration saving
            XmlNode nodeIOs = doc.CreateElement("IODevices", _ConfigNS);
            nodeConfig.AppendChild(nodeIOs);
            foreach (IODeviceBase device in _Devices.IODevices)
            {
                // Built-in IO devices are written inside their reader's BuiltInIO element, and
                // ReadReaderDevice rebuilds them there. Writing them here as well would create a
                // second device with the same name on the next load.
                if (!device.IsBuiltInIO)
                    SaveIODevice(device, nodeIOs);
            }

            //----------------------------------------
            // Reader configuration saving
            XmlNode nodeReaders = doc.CreateElement("RFIDReaders", _ConfigNS);
            nodeConfig.AppendChild(nodeReaders);
            foreach (RFIDReaderBase reader in _Devices.Readers)
                SaveReaderDevice(reader, nodeReaders);

            //----------------------------------------
            // Production Line Device Configuration Saving
            XmlNode nodeProdLines = doc.CreateElement("ProdLines", _ConfigNS);
            nodeConfig.AppendChild(nodeProdLines);
            foreach (ProductionLineBase prodLine in _Devices.ProdLines)
                SaveProductionLineDevice(prodLine, nodeProdLines);

            //----------------------------------------
            // Client Configuration Saving
            XmlNode nodeClients = doc.CreateElement("Clients", _ConfigNS);
            nodeConfig.AppendChild(nodeClients);
            foreach (ClientBase client in _Devices.Clients)
                SaveClient(client, nodeClients);

            return doc;
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Save a Client XML configuration
        /// </summary>
        /// <param name="client"></param>
        /// <param name="nodeClients"></param>
        //---------------------------------------------------------------------
        private static void SaveClient(ClientBase client, XmlNode nodeClients)
        {
            // Bool values are written with ToString as "True" or "False", which bool.Parse in
            // ReadClient reads back. The integer settings that are written with the invariant
            // culture keep a portable form.
            XmlNode nodeClient = SavePluginNode(client, "Client", nodeClients.OwnerDocument);
            CreateAttribute("monitored", client.IsMonitored.ToString(), nodeClient);
            CreateAttribute("queuing", client.Queuing.ToString(), nodeClient);
            CreateAttribute("sheduling", client.Sheduling.ToString(), nodeClient);
            CreateAttribute("shedulerSpoolingTimeCycle", client.ShedulerSpoolingTimeCycle.ToString(CultureInfo.InvariantCulture), nodeClient);
            CreateAttribute("shedulerSqlConnectionString", client.ShedulerSqlConnectionString.ToString(), nodeClient);
            CreateAttribute("shedulerPlant", client.ShedulerPlant.ToString(), nodeClient);
            CreateAttribute("SQLQueryTimeOut", client.SQLQueryTimeOut.ToString(), nodeClient);
            CreateAttribute("maxQueueLength", client.MaxQueueLength.ToString(CultureInfo.InvariantCulture), nodeClient);
            // Filters are written as ClientFilter child elements in list order. ReadClientFilter
            // restores that order, which matters for MoveUpFilter and MoveDownFilter.
            if (client.HasFilter)
            {
                foreach (ClientFilterBase filter in client.FilterList)
                    nodeClient.AppendChild(SavePluginNode(filter, "ClientFilter", nodeClients.OwnerDocument));
            }
            // A client-level subscribeAll is written only when true, and then no Subscription
            // elements follow. ReadClientSubscription ignores any elements when the attribute is
            // true.
            if (client.Subscriptions.SubscribeAll)
                CreateAttribute("subscribeAll", client.Subscriptions.SubscribeAll.ToString(), nodeClient);
            else
            {
                // Each subscription entry becomes one or more Subscription elements: one with
                // subscribeAll, or one with subscribeItem followed by one per sub-item. For
                // example, item R1 with SubscribeItem set and sub-items U1 and U2 yields three
                // elements, all with item="R1".
                foreach (ClientSubscriptionItem item in client.Subscriptions.Items)
                {
                    if (item.SubscribeAll)
                    {
                        XmlNode subscription = nodeClient.OwnerDocument.CreateElement("Subscription", _ConfigNS);
                        CreateAttribute("item", item.Name, subscription);
                        CreateAttribute("subscribeAll", item.SubscribeAll.ToString(), subscription);
                        nodeClient.AppendChild(subscription);
                    }
                    else
                    {
                        if (item.SubscribeItem)
                        {
                            XmlNode subscription = nodeClient.OwnerDocument.CreateElement("Subscription", _ConfigNS);
                            CreateAttribute("item", item.Name, subscription);
                            CreateAttribute("subscribeItem", "True", subscription);
                            nodeClient.AppendChild(subscription);
                        }
                        foreach (string subItem in item.SubItems)
                        {
                            XmlNode subscription = nodeClient.OwnerDocument.CreateElement("Subscription", _ConfigNS);
                            CreateAttribute("item", item.Name, subscription);
                            CreateAttribute("subItem", subItem, subscription);
                            nodeClient.AppendChild(subscription);
                        }
                    }
                }
            }
            nodeClients.AppendChild(nodeClient);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Read a Client configuration and instanciate it with filters and subscriptions
        /// </summary>
        /// <param name="nodeClient"></param>
        /// <param name="context"></param>
        //---------------------------------------------------------------------
        private void ReadClient(XmlNode nodeClient, XmlNamespaceManager nsmgr, string nsPrefix, ARCEngineExecutionContext context)
        {
            // Defaults used when an attribute is missing or unparsable. Note the two queue-length
            // fallbacks: a missing maxQueueLength leaves 1000, while a present value of zero or
            // less becomes 2000 below.
            bool monitored = false;
            bool queuing = true;
            bool sheduling = false;
            int shedulerSpoolingTimeCycle = 60;
            int maxQueueLength = 1000;
            string shedulerSqlConnectionString = string.Empty;
            string shedulerPlant = "0000";
            int SQLQueryTimeOut = 60;

            FilterList<ClientFilterBase> filters = null;
            ClientSubscriptions subscriptions = null;


            ConfigurablePlugin plugin;
            ClientBase client = null;
            try
            {
                // Clients are top-level plugins, so no parent is passed.
                plugin = ReadPlugin(nodeClient, nsmgr, nsPrefix, context, null);
            }
            catch (ApplicationException e)
            {
                throw new ArcException("Client Configuration : " + e.Message);
            }
            try
            {
                // A plugin of the wrong class makes the cast throw InvalidCastException, which
                // becomes a readable message naming the plugin.
                client = (ClientBase) plugin;
            }
            catch
            {
                throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Client Configuration : Plugin '{0}' is not an valid client!", plugin.Name));
            }

            // Each optional attribute is parsed in its own try block, so a missing or bad value
            // keeps its default without affecting the others.
            try { monitored = bool.Parse(nodeClient.Attributes["monitored"].Value); }
            catch { }
            try { queuing = bool.Parse(nodeClient.Attributes["queuing"].Value); }
            catch { }
            try { sheduling = bool.Parse(nodeClient.Attributes["sheduling"].Value); }
            catch { }
            try { shedulerSpoolingTimeCycle = int.Parse(nodeClient.Attributes["shedulerSpoolingTimeCycle"].Value); }
            catch { }
            // Non-positive spooling cycles and SQL timeouts fall back to 60. For example,
            // shedulerSpoolingTimeCycle="0" or "-5" both give 60.
            if (shedulerSpoolingTimeCycle <= 0)
                shedulerSpoolingTimeCycle = 60;
            try { shedulerSqlConnectionString = nodeClient.Attributes["shedulerSqlConnectionString"].Value; }
            catch { }
            try { shedulerPlant = nodeClient.Attributes["shedulerPlant"].Value; }
            catch { }
            try { SQLQueryTimeOut = int.Parse(nodeClient.Attributes["SQLQueryTimeOut"].Value); }
            catch { }
            if (SQLQueryTimeOut <= 0)
                SQLQueryTimeOut = 60;
            try { maxQueueLength = int.Parse(nodeClient.Attributes["maxQueueLength"].Value); }
            catch { }
            if (maxQueueLength <= 0)
                maxQueueLength = 2000;

            // Filters are built, initialized and registered in _Devices before the client itself
            // is added. An error here therefore leaves those filters registered.
            filters = ReadClientFilter(client, nodeClient, nsmgr, nsPrefix, context);

            // Subscriptions are checked against _Devices, which already holds every reader unit
            // because readers are loaded before clients.
            subscriptions = ReadClientSubscription(client.Name, nodeClient, nsmgr, nsPrefix);

            try
            {
                // InitializeInternal hands over all parsed settings before Initialize runs, so the
                // client sees its final subscriptions, filters and queue settings when it
                // initializes.
                client.InitializeInternal(subscriptions, filters, monitored, maxQueueLength, queuing, sheduling, shedulerSpoolingTimeCycle, shedulerSqlConnectionString, shedulerPlant, SQLQueryTimeOut);
                client.Initialize();
            }
            catch (Exception ex)
            {
                throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Client Configuration : Unable to initialize client '{0}' : {1}", client.Name, ex.Message));
            }
            try
            {
                // Adding to _Devices is the last step. A failure is reported as a probable
                // duplicate name.
                _Devices.AddPlugin(client);
            }
            catch
            {
                throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Client Configuration : Unable to add client '{0}'. Probably it has duplicate name", client.Name));
            }
        }

        //---------------------------------------------------------------------
        protected ClientSubscriptions ReadClientSubscription(string clientName, XmlNode node, XmlNamespaceManager nsmgr, string nsPrefix)
        {
            bool subscribeAll = false;
            // The client-level flag is read from the Client element itself. A missing or invalid
            // value means false, which requires explicit Subscription elements.
            try { subscribeAll = bool.Parse(node.Attributes["subscribeAll"].Value); }
            catch { }

            bool subscribeItem;

            ClientSubscriptions subscriptions = new ClientSubscriptions();
            subscriptions.SubscribeAll = subscribeAll;
            if (!subscribeAll) //prefer subscribeAll over subscriptions elements in the config
            {
                XmlNodeList nodes = node.SelectNodes(nsPrefix + "Subscription", nsmgr);
                // A client that is not subscribed to everything must list at least one
                // Subscription element. Otherwise the load fails with the client's name in the
                // message.
                if (nodes == null || nodes.Count == 0)
                    throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Client subscription : No ReaderSubscription elements defined, but subscribeAll!='true'. ({0})", clientName));
                foreach (XmlNode subscrNode in nodes)
                {
                    string itemName = string.Empty;
                    string subItem = string.Empty;
                    // The flags are reset for each element, so a value from the previous element
                    // never carries over. A missing subItem also leaves an empty string.
                    subscribeAll = false;
                    subscribeItem = false;
                    try { itemName = subscrNode.Attributes["item"].Value; }
                    catch { throw new ArcException("Client Configuration : Unable to read \"item\" attribute."); }
                    try { subItem = subscrNode.Attributes["subItem"].Value; }
                    catch { }
                    try { subscribeAll = bool.Parse(subscrNode.Attributes["subscribeAll"].Value); }
                    catch { }
                    try { subscribeItem = bool.Parse(subscrNode.Attributes["subscribeItem"].Value); }
                    catch { }
                    // Only plain sub-item entries are checked for existence. For example,
                    // item="R1" subItem="U1" requires _Devices to contain "R1\U1", while
                    // subscribeAll and subscribeItem entries are taken unchecked.
                    if (!subscribeAll && !subscribeItem && !_Devices.Contains(itemName + "\\" + subItem))
                        throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Client Configuration : reader unit {0}/{1} does not exist for client {2}", itemName, subItem, clientName));
                    // For a subscribeAll element only AddItem is called. For subscribeItem the
                    // item's SubscribeItem flag is also set. Otherwise AddSubItem records one
                    // reader unit under the item.
                    if (subscribeAll)
                        subscriptions.AddItem(itemName);
                    else if (subscribeItem)
                    {
                        subscriptions.AddItem(itemName);
                        subscriptions[itemName].SubscribeItem = true;
                    }
                    else
                        subscriptions.AddSubItem(itemName, subItem);
                }
            }
            return subscriptions;
        }

        //---------------------------------------------------------------------
        protected FilterList<ClientFilterBase> ReadClientFilter(ClientBase client, XmlNode node, XmlNamespaceManager nsmgr, string nsPrefix, ARCEngineExecutionContext context)
        {
            FilterList<ClientFilterBase> filterList = null;
            // All ClientFilter children of the client element are read in document order. A client
            // without filter elements gets an empty list here rather than null.
            XmlNodeList nodes = node.SelectNodes(nsPrefix + "ClientFilter", nsmgr);
            if (nodes != null)
            {
                filterList = new FilterList<ClientFilterBase>();
                foreach (XmlNode nodeFilter in nodes)
                {
                    ClientFilterBase clientFilter = null;
                    ConfigurablePlugin plugin;
                    try
                    {
                        // The client is passed as parent, so each filter's full name and
                        // ParentPlugin are set before the filter is registered in _Devices.
                        plugin = ReadPlugin(nodeFilter, nsmgr, nsPrefix, context, client);
                    }
                    catch (ApplicationException e)
                    {
                        throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Client Configuration '{0}' / Filter : {1}", client.Name, e.Message));
                    }
                    try
                    {
                        clientFilter = (ClientFilterBase)plugin;
                    }
                    catch
                    {
                        throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Client Configuration '{0}' / Filter '{1}' : is not an valid client filter!", client.Name, plugin.Name));
                    }
                    // Filter names must be unique within one client. A duplicate is rejected
                    // before it is initialized or registered.
                    if (filterList.ContainsName(clientFilter.Name))
                        throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Client Configuration '{0}' / Filter '{1}' : filter must have a unique name!", client.Name, plugin.Name));
                    // Each filter is initialized before it joins the list and _Devices, so a
                    // filter that fails to initialize is never registered.
                    clientFilter.Initialize();
                    filterList.Add(clientFilter);
                    _Devices.AddPlugin(clientFilter);
                }
            }
            return filterList;
        }

        //---------------------------------------------------------------------

        /// <summary>
        /// Add a productionline device from the XML configuration into the production line configuration
        /// </summary>
        /// <param name="nodePL"></param>
        /// <param name="context"></param>
        //---------------------------------------------------------------------
        protected void ReadProductionLineDevice(XmlNode nodePL, XmlNamespaceManager nsmgr, string nsPrefix, ARCEngineExecutionContext context)
        {
            ProductionLineBase prodLine;
            ConfigurablePlugin plugin;
            // Defaults to false when the isPLManageHimselfSN attribute is missing or unparsable.
            bool isProdManageHimselfSN = false;

            //----------------------------------------
            // Read Production Line definition
            try
            {
                plugin = ReadPlugin(nodePL, nsmgr, nsPrefix, context, null);
            }
            catch (ApplicationException e)
            {
                throw new ArcException("Configuration Production Line : " + e.Message);
            }
            try
            {
                prodLine = (ProductionLineBase)plugin;
            }
            catch
            {
                throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration Production Line : plugin '{0}' is not a Production Line!", plugin.Name));
            }
            try
            {
                isProdManageHimselfSN = Boolean.Parse(nodePL.Attributes["isPLManageHimselfSN"].Value);
            }
            catch { }
            try
            {
                // The production line is initialized before its modules are read, because
                // CreateModule is called on this instance.
                prodLine.InitializeInternal(isProdManageHimselfSN);
                prodLine.Initialize();
            }
            catch (Exception e)
            {
                throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration Production Line : Unable to initialize Production Line '{0}'", prodLine.Name), e);
            }

            //----------------------------------------
            // Read Modules definition
            XmlNodeList nodeModules = nodePL.SelectNodes(nsPrefix + "Module", nsmgr);
            // Module names must be 1 to 64 characters long and unique within the line. The module
            // type is a name resolved by the line's CreateModule and not an assembly and class.
            foreach (XmlNode nodeModule in nodeModules)
            {
                string name = GetAttribute(nodeModule, "name");
                if (string.IsNullOrEmpty(name) || name.Length > 64)
                    throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration Production Line {0} / Module '{1}' Name must be not empty and less than 64 characters long.", prodLine.Name, name));
                string displayName = GetAttribute(nodeModule, "displayName");
                string type = GetAttribute(nodeModule, "type");
                if (prodLine.Modules.ContainsKey(name))
                    throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration Production Line {0} / Module '{1}' already exist", prodLine.Name, name));

                try
                {
                    // The order matters: the module gets its context, name and parent, is added to
                    // the line and to _Devices, reads its custom config, and only then runs the
                    // static PLModuleBase.InitializeInternal and its own Initialize. Any failure
                    // is wrapped with the line and module names.
                    PLModuleBase module = prodLine.CreateModule(type);
                    module.SetContext(context);
                    module.InitializePlugin(name, displayName, prodLine, _Devices.DeviceStateListSync);
                    prodLine.Modules.Add(name, module);
                    _Devices.AddPlugin(module);
                    ReadPropertyBag(nodeModule, nsmgr, nsPrefix, module.CustomConfig, "CustomConfig");
                    PLModuleBase.InitializeInternal();
                    module.Initialize();
                }
                catch (Exception ex)
                {
                    throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration Production Line {0} / Module '{1}' : {2}", prodLine.Name, name, ex.Message));
                }
            }

            try
            {
                // The line is registered last, after all its modules, and a failure is reported as
                // a probable duplicate name.
                _Devices.AddPlugin(prodLine);
            }
            catch
            {
                throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration Production Line {0} : Unable to add production line device. Probably it has duplicate name", prodLine.Name));
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Save a ProductionLineBase XML Configuration
        /// </summary>
        /// <param name="prodLine"></param>
        /// <param name="nodeProdLines"></param>
        //---------------------------------------------------------------------
        private static void SaveProductionLineDevice(ProductionLineBase prodLine, XmlNode nodeProdLines)
        {
            XmlDocument doc = nodeProdLines.OwnerDocument;

            XmlNode nodeProdLine = SavePluginNode(prodLine, "ProdLine", doc);
            // The flag is written with bool ToString, which Boolean.Parse in
            // ReadProductionLineDevice accepts.
            CreateAttribute("isPLManageHimselfSN", prodLine.IsPLManageHimselfSN.ToString(), nodeProdLine);
            nodeProdLines.AppendChild(nodeProdLine);

            // Modules are written as Module elements with a type name and no assembly attribute.
            // On load they are rebuilt through the line's CreateModule from that type name.
            foreach (PLModuleBase Module in prodLine.Modules.Values)
            {
                XmlNode nodeModule = doc.CreateElement("Module", _ConfigNS);
                CreateAttribute("name", Module.Name, nodeModule);
                CreateAttribute("displayName", Module.DisplayName, nodeModule);
                CreateAttribute("type", Module.ModuleType.Name, nodeModule);
                SavePropertyBag(Module.CustomConfig, nodeModule, "CustomConfig");
                nodeProdLine.AppendChild(nodeModule);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Save a ReaderUnit XML config
        /// </summary>
        //---------------------------------------------------------------------
        private static void SaveReaderIOConfig(XmlNode nodeUnit, string nodeName, string port, string triggerState, string port1, string state1, string port2, string state2, 
            string timeout, string param1, string param2)
        {
            // Writes one IO element for a unit. Every attribute is optional and null values are
            // skipped, so each binding type sets only the attributes its reader expects.
            XmlElement e = nodeUnit.OwnerDocument.CreateElement(nodeName, _ConfigNS);
            CreateAttribute("IOPort", port, e);
            CreateAttribute("triggerState", triggerState, e);
            CreateAttribute("IOPort1", port1, e);
            CreateAttribute("state1", state1, e);
            CreateAttribute("IOPort2", port2, e);
            CreateAttribute("state2", state2, e);
            CreateAttribute("timeout", timeout, e);
            CreateAttribute("param1", param1, e);
            CreateAttribute("param2", param2, e);
            nodeUnit.AppendChild(e);
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Save a RFIDReader XML config
        /// </summary>
        //---------------------------------------------------------------------
        private static void SaveReaderDevice(RFIDReaderBase reader, XmlNode nodeReaders)
        {
            // Writes one reader with its optional built-in IO, then each unit with its IO
            // elements, filters and custom config.
            XmlDocument doc = nodeReaders.OwnerDocument;

            //Saved as: RFIDReaders->RFIDReader->ReaderUnit->IOStart | ReaderFilter | CustomConfig | IOStop
            XmlNode nodeReader = SavePluginNode(reader, "RFIDReader", doc);
            nodeReaders.AppendChild(nodeReader);

            //----------------------------------------
            // Reader Built-In IO configuration saving

            if (reader.HasBuiltInIO)
            {
                // Built-in IO ports are saved with name, displayName and direction only.
                // ReadReaderDevice likewise reads no port type for them.
                XmlNode nodeBuiltInIO = doc.CreateElement("BuiltInIO", _ConfigNS);
                CreateAttribute("name", reader.BuiltInIO.Name, nodeBuiltInIO);
                CreateAttribute("displayName", reader.BuiltInIO.DisplayName, nodeBuiltInIO);
                foreach (IOPort iop in reader.BuiltInIO.Ports)
                {
                    XmlNode nodePort = doc.CreateElement("Port", _ConfigNS);
                    CreateAttribute("name", iop.Name, nodePort);
                    CreateAttribute("displayName", iop.DisplayName, nodePort);
                    CreateAttribute("direction", iop.Direction.ToString(), nodePort);
                    nodeBuiltInIO.AppendChild(nodePort);
                }
                nodeReader.AppendChild(nodeBuiltInIO);
            }

            foreach (ReaderUnitBase unit in reader.Units.Values)
            {
                XmlNode nodeUnit = doc.CreateElement("ReaderUnit", _ConfigNS);
                CreateAttribute("name", unit.Name, nodeUnit);
                CreateAttribute("displayName", unit.DisplayName, nodeUnit);
                // The binding type is saved as the enum name in the IOType attribute, which
                // ReadReaderDevice parses back ignoring case.
                CreateAttribute("IOType", unit.IOConfig.UnitIOBindingType.ToString(), nodeUnit);

                switch (unit.IOConfig.UnitIOBindingType)
                {
                    // None and Continuous have no ports. Only the unit parameters are kept, in a
                    // NoIO element.
                    case UnitIOBindingTypeEnum.None:
                    case UnitIOBindingTypeEnum.Continuous:
                        SaveReaderIOConfig(nodeUnit, "NoIO", null, null, null, null, null, null, 
                            null, unit.IOConfig.Param1, unit.IOConfig.Param2);
                    break;
                    case UnitIOBindingTypeEnum.IOStartStop:
                        // IOStartStop writes the start port and state in IOStart, and the stop
                        // port (PortFullName2) with State2 in IOStop. The timeout is written only
                        // when positive.
                        SaveReaderIOConfig(nodeUnit, "IOStart", unit._IOConfig.PortFullName, unit._IOConfig.State.ToString(), null, null, null, null, 
                            null, unit._IOConfig.Param1, unit._IOConfig.Param2);
                        SaveReaderIOConfig(nodeUnit, "IOStop", unit._IOConfig.PortFullName2, unit._IOConfig.State2.ToString(), null, null, null, null,
                            unit._IOConfig.Timeout <= 0 ? null : unit._IOConfig.Timeout.ToString(), unit._IOConfig.StopParam1, unit._IOConfig.StopParam2);
                    break;
                    case UnitIOBindingTypeEnum.IOStartTimer:
                        // IOStartTimer has no stop port. The IOStop element carries the timeout,
                        // always written, because ReadReaderUnitIOConfig rejects a missing or
                        // non-positive timeout for this type.
                        SaveReaderIOConfig(nodeUnit, "IOStart", unit._IOConfig.PortFullName, unit._IOConfig.State.ToString(), null, null, null, null, 
                            null, unit._IOConfig.Param1, unit._IOConfig.Param2);
                        SaveReaderIOConfig(nodeUnit, "IOStop", null, null, null, null, null, null,
                            unit._IOConfig.Timeout.ToString(CultureInfo.InvariantCulture), unit._IOConfig.StopParam1, unit._IOConfig.StopParam2);
                        break;
                    case UnitIOBindingTypeEnum.IOStartStopMvt:
                        // The movement types keep both ports and their states in IOStart1.
                        // IOStart2 and IOStop carry only state pairs and parameters, which
                        // ReadIOConfig reads without ports.
                        SaveReaderIOConfig(nodeUnit, "IOStart1", null, null, unit._IOConfig.PortFullName, unit._IOConfig.State.ToString(), unit._IOConfig.PortFullName2, unit._IOConfig.State2.ToString(), 
                            null, unit._IOConfig.Param1, unit._IOConfig.Param2);
                        SaveReaderIOConfig(nodeUnit, "IOStart2", null, null, null, unit._IOConfig.Start2State1.ToString(), null, unit._IOConfig.Start2State2.ToString(),
                            null, unit._IOConfig.Start2Param1, unit._IOConfig.Start2Param2);
                        SaveReaderIOConfig(nodeUnit, "IOStop", null, null, null, unit._IOConfig.StopState1.ToString(), null, unit._IOConfig.StopState2.ToString(), 
                            unit._IOConfig.Timeout <= 0 ? null : unit._IOConfig.Timeout.ToString(), unit._IOConfig.StopParam1, unit._IOConfig.StopParam2);
                        break;
                    // Same as IOStartStopMvt except that the timeout is always written in IOStop,
                    // since the loader requires it to be positive for the timer variants.
                    case UnitIOBindingTypeEnum.IOStartTimerMvt:
                        SaveReaderIOConfig(nodeUnit, "IOStart1", null, null, unit._IOConfig.PortFullName, unit._IOConfig.State.ToString(), unit._IOConfig.PortFullName2, unit._IOConfig.State2.ToString(), 
                            null, unit._IOConfig.Param1, unit._IOConfig.Param2);
                        SaveReaderIOConfig(nodeUnit, "IOStart2", null, null, null, unit._IOConfig.Start2State1.ToString(), null, unit._IOConfig.Start2State2.ToString(),
                            null, unit._IOConfig.Start2Param1, unit._IOConfig.Start2Param2);
                        SaveReaderIOConfig(nodeUnit, "IOStop", null, null, null, null, null, null,
                            unit._IOConfig.Timeout.ToString(CultureInfo.InvariantCulture), unit._IOConfig.StopParam1, unit._IOConfig.StopParam2);
                        break;
                }

                // Filters are written as ReaderFilter elements in list order, then the unit's
                // custom config, if any.
                if (unit.HasFilter)
                {
                    foreach (ReaderUnitFilterBase filter in unit.FilterList)
                    {
                        XmlNode nodeFilter = SavePluginNode(filter, "ReaderFilter", doc);
                        nodeUnit.AppendChild(nodeFilter);
                    }
                }
                SavePropertyBag(unit.CustomConfig, nodeUnit, "CustomConfig");

                nodeReader.AppendChild(nodeUnit);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Read a RFIDReader configuration and creates an initialized instance of RFIDReader
        /// </summary>
        /// <param name="nodeReader"></param>
        /// <param name="context"></param>
        //---------------------------------------------------------------------
        protected void ReadReaderDevice(XmlNode nodeReader, XmlNamespaceManager nsmgr, string nsPrefix, ARCEngineExecutionContext context)
        {
            RFIDReaderBase readerDevice;
            ConfigurablePlugin plugin;

            //----------------------------------------
            // Read Reader definition
            try
            {
                // Readers are top-level plugins, so no parent is passed. The variable plugin is
                // reused later for each filter.
                plugin = ReadPlugin(nodeReader, nsmgr, nsPrefix, context, null);
            }
            catch (ApplicationException e)
            {
                throw new ArcException("Configuration reader : " + e.Message);
            }
            try
            {
                readerDevice = (RFIDReaderBase) plugin;
            }
            catch
            {
                throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : plugin '{0}' is not a RFID Reader!", plugin.Name));
            }

            //----------------------------------------
            // Read Built-In IO if any

            if (readerDevice.HasBuiltInIO)
            {
                IODeviceBase deviceIO = readerDevice.BuiltInIO;

                XmlNode nodeBuiltInIO = nodeReader.SelectSingleNode(nsPrefix + "BuiltInIO", nsmgr);
                if (nodeBuiltInIO == null)
                    throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : reader '{0}' is missing Built-In IO configuration!", plugin.Name));
                
                deviceIO.SetContext(context);
                string name = GetAttribute(nodeBuiltInIO, "name");
                string displayName = GetAttribute(nodeBuiltInIO, "displayName");
                // The built-in IO device is initialized with no parent plugin, like standalone IO
                // devices.
                deviceIO.InitializePlugin(name, displayName, null, _Devices.DeviceStateListSync);

                XmlNodeList nodePorts = nodeBuiltInIO.SelectNodes(nsPrefix + "Port", nsmgr);
                foreach (XmlNode nodePort in nodePorts)
                {
                    name = GetAttribute(nodePort, "name");
                    displayName = GetAttribute(nodePort, "displayName");
                    // Direction defaults to In when missing or invalid. Duplicate port names
                    // within the built-in device are rejected before the port is created.
                    IOPortDirectionEnum direction = IOPortDirectionEnum.In;
                    try
                    {
                        direction = (IOPortDirectionEnum)Enum.Parse(typeof(IOPortDirectionEnum), GetAttribute(nodePort, "direction"), true);
                    }
                    catch { }

                    if (deviceIO.Ports.ContainsKey(name))
                        throw new ArcException(
                            string.Format(CultureInfo.InvariantCulture, "Configuration reader Built-In IO : Device {0} / Port '{1}' already exist", readerDevice.Name, name));

                    IOPort port = new IOPort();
                    port.SetContext(context);
                    port.InitializePlugin(name, displayName, deviceIO, _Devices.DeviceStateListSync);
                    port.Direction = direction;

                    deviceIO.Ports.Add(port);
                    _Devices.AddPlugin(port);
                }
                // The built-in IO device is initialized and registered after all its ports, and
                // before the reader itself is initialized.
                deviceIO.Initialize();
                _Devices.AddPlugin(deviceIO);
            }

            try
            {
                // The reader is initialized after its built-in IO is ready, but before any unit is
                // created.
                readerDevice.Initialize();
            }
            catch (Exception ex)
            {
                throw new
                    ArcException(
                    string.Format(CultureInfo.InvariantCulture, "Configuration reader : Unable to initialize reader '{0}'", readerDevice.Name), ex);
            }

            //----------------------------------------
            // Read ReaderUnit definition

            XmlNodeList nodeUnits = nodeReader.SelectNodes(nsPrefix + "ReaderUnit", nsmgr);
            // Unit names must be 1 to 64 characters long and unique within the reader.
            foreach (XmlNode nodeUnit in nodeUnits)
            {
                string name = GetAttribute(nodeUnit, "name");
                if (string.IsNullOrEmpty(name) || name.Length > 64)
                    throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : Reader {0} / Unit '{1}' Name must be not empty and less than 64 characters long.", readerDevice.Name, name));
                string displayName = GetAttribute(nodeUnit, "displayName");
                if (readerDevice.Units.ContainsKey(name))
                    throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : Reader {0} / Unit '{1}' already exist", readerDevice.Name, name));

                ReaderUnitBase unit = readerDevice.CreateUnit();
                unit.SetContext(context);
                unit.InitializePlugin(name, displayName, readerDevice, _Devices.DeviceStateListSync);
                // The unit is added to the reader and to _Devices before its filters are read, so
                // it is already registered when the filters are created with it as parent.
                readerDevice.Units.Add(name, unit);
                _Devices.AddPlugin(unit);

                FilterList<ReaderUnitFilterBase> readerFilters = null;
                XmlNodeList nodeFilters = nodeUnit.SelectNodes(nsPrefix + "ReaderFilter", nsmgr);
                if (nodeFilters != null)
                {
                    readerFilters = new FilterList<ReaderUnitFilterBase>();
                    foreach (XmlNode nodeFilter in nodeFilters)
                    {
                        ReaderUnitFilterBase fd = null;
                        try
                        {
                            plugin = ReadPlugin(nodeFilter, nsmgr, nsPrefix, context, unit);
                        }
                        catch (ApplicationException e)
                        {
                            throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : Reader {0} / Unit '{1}' Filter problem: {2}", readerDevice.Name, unit.Name, e.Message));
                        }
                        try
                        {
                            fd = (ReaderUnitFilterBase) plugin;
                        }
                        catch
                        {
                            throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : Reader {0} / Unit '{1}' plugin '{2}' is not a valid filter!", readerDevice.Name, unit.Name, plugin.Name));
                        }
                        // Filter names must be unique within one unit. Each filter is initialized
                        // before it is added to the list and to _Devices.
                        if (readerFilters.ContainsName(fd.Name))
                            throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : Reader {0} / Unit '{1}' / Filter '{2}' must have a unique name", readerDevice.Name, unit.Name, fd.Name));
                        try
                        {
                            fd.Initialize();
                        }
                        catch(Exception e)
                        {
                            throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : Reader {0} / Unit '{1}' / Filter '{2}' is unable to initialize : {3}", readerDevice.Name, unit.Name, fd.Name, e.Message));
                        }
                        readerFilters.Add(fd);
                        _Devices.AddPlugin(fd);
                    }
                }

                UnitIOBindingTypeEnum type;
                try
                {
                    // IOType is required and is parsed ignoring case. A missing or unknown value
                    // stops the load with the reader and unit names.
                    type = (UnitIOBindingTypeEnum) Enum.Parse(typeof (UnitIOBindingTypeEnum), nodeUnit.Attributes["IOType"].Value, true);
                }
                catch
                {
                    throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : Unable to read \"IOType\" attribute. (for the Reader '{0}/{1}')", unit.ReaderDevice.Name, unit.Name));
                }

                try
                {
                    ReadPropertyBag(nodeUnit, nsmgr, nsPrefix, unit.CustomConfig, "CustomConfig");
                }
                catch(Exception ex)
                {
                    throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : Reader {0} / Unit '{1}' : {2}", readerDevice.Name, unit.Name, ex.Message));
                }
                try
                {
                    // The filter list is handed over before Initialize. The IO configuration is
                    // read only after the unit has been initialized.
                    unit.InitializeInternal(readerFilters);
                    unit.Initialize();
                }
                catch(Exception ex)
                {
                    throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : Unable to initialize Reader {0} / Unit '{1}' : {2}", readerDevice.Name, unit.Name, ex.Message));
                }

                // Reads the unit's IO elements and registers its ports in IOBindings. This needs
                // the IO devices loaded earlier so that IOPortExist can succeed.
                ReadReaderUnitIOConfig(nodeUnit, nsmgr, nsPrefix, type, unit);
            }
            try
            {
                // The reader is registered last, after its built-in IO, units and filters.
                _Devices.AddPlugin(readerDevice);
            }
            catch
            {
                throw new ArcException("Configuration reader : Unable to add RFID reader device. Probably it has duplicate name");
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Read a ReaderUnit's IO configuration for a given Unit
        /// </summary>
        //---------------------------------------------------------------------
        private void ReadReaderUnitIOConfig(XmlNode unitNode, XmlNamespaceManager nsmgr, string nsPrefix, UnitIOBindingTypeEnum IOType, ReaderUnitBase unit)
        {
            // Builds the unit's ReaderIOConfiguration for its binding type, checks that the ports
            // it names exist, and registers the configuration in IOBindings under each port. A
            // port that drives two units therefore shares one binding key.
            XmlNode node;
            ReaderIOConfiguration IOstop;
            //Read IO Configuration
            switch (IOType)
            {
                case UnitIOBindingTypeEnum.None:
                case UnitIOBindingTypeEnum.Continuous:
                    // The NoIO element is optional. When it is missing, _IOConfig is not replaced
                    // here.
                    node = unitNode.SelectSingleNode(nsPrefix + "NoIO", nsmgr);
                    if (node != null)
                    {
                        unit._IOConfig = new ReaderIOConfiguration();
                        unit._IOConfig.UnitIOBindingType = IOType;
                        unit.IOConfig.ReaderUnitFullName = unit.FullName;

                        try { if (node.Attributes["param1"] != null) unit._IOConfig.Param1 = node.Attributes["param1"].Value; }
                        catch { }

                        try { if (node.Attributes["param2"] != null) unit.IOConfig.Param2 = node.Attributes["param2"].Value; }
                        catch { }
                    }

                    break;


                case UnitIOBindingTypeEnum.IOStartStop:
                    // The start element provides the port and trigger state. The stop element is
                    // read as a separate object, and its port, state, timeout and parameters are
                    // copied into the second-port and stop fields of the same configuration.
                    unit._IOConfig = ReadIOConfig(PortTypeEnum.Start, "IOStart", unitNode, nsmgr, nsPrefix);
                    unit._IOConfig.UnitIOBindingType = UnitIOBindingTypeEnum.IOStartStop;
                    unit._IOConfig.ReaderUnitFullName = unit.FullName;
                    IOstop = ReadIOConfig(PortTypeEnum.Stop, "IOStop", unitNode, nsmgr, nsPrefix);
                    unit._IOConfig.PortFullName2 = IOstop.PortFullName;
                    unit._IOConfig.State2 = IOstop.State;
                    unit._IOConfig.Timeout = IOstop.Timeout;
                    unit._IOConfig.StopParam1 = IOstop.Param1;
                    unit._IOConfig.StopParam2 = IOstop.Param2;
                    if (unit._IOConfig == null)
                    {
                        throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : bad IOStart/IOStop configuation for reader '{0}/{1}'", unit.ReaderDevice.Name, unit.Name));
                    }
                    // Both ports must already exist among the loaded IO devices, or the load fails
                    // with the missing port's name.
                    if (!_Devices.IODevices.IOPortExist(unit._IOConfig.PortFullName))
                        throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : port ({0}) does not exist for reader '{1}/{2}'", unit._IOConfig.PortFullName, unit.ReaderDevice.Name, unit.Name));
                    if (!_Devices.IODevices.IOPortExist(unit._IOConfig.PortFullName2))
                        throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : port ({0}) does not exist for reader '{1}/{2}'", unit._IOConfig.PortFullName2, unit.ReaderDevice.Name, unit.Name));
                    //update the map from IO to readerunit
                    _Devices.IOBindings.Add(unit._IOConfig.PortFullName, unit._IOConfig);
                    // The same configuration object is stored under both port names, which is why
                    // rename code can reach it twice.
                    _Devices.IOBindings.Add(unit._IOConfig.PortFullName2, unit._IOConfig);
                    break;


                case UnitIOBindingTypeEnum.IOStartTimer:
                    unit._IOConfig = ReadIOConfig(PortTypeEnum.Start, "IOStart", unitNode, nsmgr, nsPrefix);
                    unit._IOConfig.UnitIOBindingType = UnitIOBindingTypeEnum.IOStartTimer;
                    unit._IOConfig.ReaderUnitFullName = unit.FullName;
                    // Timer mode has no stop port. IOStop supplies only the timeout and stop
                    // parameters, each parsed separately so a bad value keeps the previous one.
                    node = unitNode.SelectSingleNode(nsPrefix + "IOStop", nsmgr);
                    if (node != null)
                    {
                        try { unit._IOConfig.Timeout = int.Parse(node.Attributes["timeout"].Value); }
                        catch { }
                        try { unit._IOConfig.StopParam1 = node.Attributes["param1"].Value; }
                        catch { }
                        try { unit._IOConfig.StopParam2 = node.Attributes["param2"].Value; }
                        catch { }
                    }
                    // A timer needs a positive timeout. For example, timeout="0", or a missing
                    // IOStop element, is rejected.
                    if (unit._IOConfig == null || unit._IOConfig.Timeout <= 0)
                    {
                        throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : bad IOStart/IOStop configuation for reader '{0}/{1}'", unit.ReaderDevice.Name, unit.Name));
                    }
                    if (!_Devices.IODevices.IOPortExist(unit._IOConfig.PortFullName))
                        throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : port ({0}) does not exist for reader '{1}/{2}'", unit._IOConfig.PortFullName, unit.ReaderDevice.Name, unit.Name));
                    // Only the start port is registered, since this binding type has no second
                    // port.
                    _Devices.IOBindings.Add(unit._IOConfig.PortFullName, unit._IOConfig);
                    break;


                case UnitIOBindingTypeEnum.IOStartStopMvt:
                    // IOStart1 supplies both ports and their states. IOStart2 supplies the second
                    // state pair and parameters, and IOStop supplies the stop states, parameters
                    // and timeout. A missing or invalid element at any step turns the whole
                    // configuration into the "bad IOStart/IOStop" error.
                    unit._IOConfig = ReadIOConfig(PortTypeEnum.Movement1, "IOStart1", unitNode, nsmgr, nsPrefix);
                    unit._IOConfig.UnitIOBindingType = UnitIOBindingTypeEnum.IOStartStopMvt;
                    unit._IOConfig.ReaderUnitFullName = unit.FullName;
                    IOstop = ReadIOConfig(PortTypeEnum.Movement2, "IOStart2", unitNode, nsmgr, nsPrefix);
                    if (IOstop == null)
                        unit._IOConfig = null;
                    else
                    {
                        unit._IOConfig.Start2State1 = IOstop.State;
                        unit._IOConfig.Start2State2 = IOstop.State2;
                        unit._IOConfig.Start2Param1 = IOstop.Param1;
                        unit._IOConfig.Start2Param2 = IOstop.Param2;
                        IOstop = ReadIOConfig(PortTypeEnum.MovementStop, "IOStop", unitNode, nsmgr, nsPrefix);
                        if (IOstop == null)
                            unit._IOConfig = null;
                        else
                        {
                            unit._IOConfig.StopState1 = IOstop.State;
                            unit._IOConfig.StopState2 = IOstop.State2;
                            unit._IOConfig.StopParam1 = IOstop.Param1;
                            unit._IOConfig.StopParam2 = IOstop.Param2;
                            unit._IOConfig.Timeout = IOstop.Timeout;
                        }

                    }
                    if (unit._IOConfig == null)
                        throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : bad IOStart/IOStop configuation for reader '{0}/{1}'", unit.ReaderDevice.Name, unit.Name));
                    if (!_Devices.IODevices.IOPortExist(unit._IOConfig.PortFullName))
                        throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : port ({0}) does not exist for reader '{1}/{2}'", unit._IOConfig.PortFullName, unit.ReaderDevice.Name, unit.Name));
                    if (!_Devices.IODevices.IOPortExist(unit._IOConfig.PortFullName2))
                        throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : port ({0}) does not exist for reader '{1}/{2}'", unit._IOConfig.PortFullName2, unit.ReaderDevice.Name, unit.Name));
                    //update the map from IO to readerunit
                    _Devices.IOBindings.Add(unit._IOConfig.PortFullName, unit._IOConfig);
                    _Devices.IOBindings.Add(unit._IOConfig.PortFullName2, unit._IOConfig);
                    break;

                case UnitIOBindingTypeEnum.IOStartTimerMvt:
                    // Like IOStartStopMvt, but IOStop is read as a timer element: only timeout and
                    // parameters, with the timeout required to be positive.
                    unit._IOConfig = ReadIOConfig(PortTypeEnum.Movement1, "IOStart1", unitNode, nsmgr, nsPrefix);
                    unit._IOConfig.UnitIOBindingType = UnitIOBindingTypeEnum.IOStartTimerMvt;
                    unit._IOConfig.ReaderUnitFullName = unit.FullName;
                    IOstop = ReadIOConfig(PortTypeEnum.Movement2, "IOStart2", unitNode, nsmgr, nsPrefix);
                    if (IOstop == null)
                        unit._IOConfig = null;
                    else
                    {
                        unit._IOConfig.Start2State1 = IOstop.State;
                        unit._IOConfig.Start2State2 = IOstop.State2;
                        unit._IOConfig.Start2Param1 = IOstop.Param1;
                        unit._IOConfig.Start2Param2 = IOstop.Param2;
                    }
                    node = unitNode.SelectSingleNode(nsPrefix + "IOStop", nsmgr);
                    if (node != null)
                    {
                        try { unit._IOConfig.Timeout = int.Parse(node.Attributes["timeout"].Value); }
                        catch { }
                        try { unit._IOConfig.StopParam1 = node.Attributes["param1"].Value; }
                        catch { }
                        try { unit._IOConfig.StopParam2 = node.Attributes["param2"].Value; }
                        catch { }
                    }
                    if (unit._IOConfig == null || unit._IOConfig.Timeout <= 0)
                    {
                        throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : bad IOStart/IOStop configuation for reader '{0}/{1}'", unit.ReaderDevice.Name, unit.Name));
                    }
                    if (!_Devices.IODevices.IOPortExist(unit._IOConfig.PortFullName))
                        throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : port ({0}) does not exist for reader '{1}/{2}'", unit._IOConfig.PortFullName, unit.ReaderDevice.Name, unit.Name));
                    if (!_Devices.IODevices.IOPortExist(unit._IOConfig.PortFullName2))
                        throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration reader : port ({0}) does not exist for reader '{1}/{2}'", unit._IOConfig.PortFullName2, unit.ReaderDevice.Name, unit.Name));
                    //update the map from IO to readerunit
                    _Devices.IOBindings.Add(unit._IOConfig.PortFullName, unit._IOConfig);
                    _Devices.IOBindings.Add(unit._IOConfig.PortFullName2, unit._IOConfig);
                    break;

                default:
                    break;
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Read a IOStart/IOStop xml configuration and build a ReaderIOConfiguration instance
        /// </summary>
        /// <param name="portType"></param>
        /// <param name="tagName"></param>
        /// <param name="nodeReader"></param>
        //---------------------------------------------------------------------
        private static ReaderIOConfiguration ReadIOConfig(PortTypeEnum portType, string tagName, XmlNode nodeReader, XmlNamespaceManager nsmgr, string nsPrefix)
        {
            // Returns null when the element is missing, or when a required attribute is missing or
            // invalid. The missing-attribute NullReferenceException and any Enum.Parse error are
            // both caught by the outer catch.
            ReaderIOConfiguration io = null;
            XmlNode nodeConfig = nodeReader.SelectSingleNode(nsPrefix + tagName, nsmgr);
            if (nodeConfig != null)
            {
                io = new ReaderIOConfiguration();
                try
                {
                    switch (portType)
                    {
                        case PortTypeEnum.Start:
                        case PortTypeEnum.Stop:
                            // Start and Stop elements need IOPort and triggerState. The state is
                            // parsed ignoring case and may not be None. The timeout is optional.
                            io.PortFullName = nodeConfig.Attributes["IOPort"].Value;
                            io.State = (IOPortStateEnum)Enum.Parse(typeof(IOPortStateEnum), nodeConfig.Attributes["triggerState"].Value, true);
                            if (io.State == IOPortStateEnum.None)
                                throw new ArcException("triggerState can not be 'None'");
                            try { io.Timeout = int.Parse(nodeConfig.Attributes["timeout"].Value); }
                            catch { }
                            break;
                        case PortTypeEnum.Movement1:
                        case PortTypeEnum.Movement2:
                        case PortTypeEnum.MovementStop:
                            // Only Movement1 carries the two port names. Movement2 and
                            // MovementStop contain state pairs only, and both states are required
                            // for all three.
                            if (portType == PortTypeEnum.Movement1)
                            {
                                io.PortFullName = nodeConfig.Attributes["IOPort1"].Value;
                                io.PortFullName2 = nodeConfig.Attributes["IOPort2"].Value;
                            }
                            io.State = (IOPortStateEnum)Enum.Parse(typeof(IOPortStateEnum), nodeConfig.Attributes["state1"].Value, true);
                            io.State2 = (IOPortStateEnum)Enum.Parse(typeof(IOPortStateEnum), nodeConfig.Attributes["state2"].Value, true);
                            try { io.Timeout = int.Parse(nodeConfig.Attributes["timeout"].Value); }
                            catch { }
                            break;
                    }
                    // Parameters are optional. A missing one leaves the property as the new
                    // configuration object set it.
                    try { io.Param1 = nodeConfig.Attributes["param1"].Value; }
                    catch { }
                    try { io.Param2 = nodeConfig.Attributes["param2"].Value; }
                    catch { }
                }
                catch
                {
                    io = null;
                }
            }
            return io;
        }

        //---------------------------------------------------------------------
        private static void SaveIODevice(IODeviceBase device, XmlNode nodeIOs)
        {
            //Saved as: IODevices->IODevice->Port
            XmlNode nodeIO = nodeIOs.AppendChild(SavePluginNode(device, "IODevice", nodeIOs.OwnerDocument));
            // Each port is written with name, displayName, type and direction. ReadIODevice
            // restores type and direction and falls back to FixedIn and In when they are missing.
            foreach (IOPort port in device.Ports)
            {
                XmlNode nodePort = nodeIOs.OwnerDocument.CreateElement("Port", _ConfigNS);
                CreateAttribute("name", port.Name, nodePort);
                CreateAttribute("displayName", port.DisplayName, nodePort);
                CreateAttribute("type", port.Type.ToString(), nodePort);
                CreateAttribute("direction", port.Direction.ToString(), nodePort);
                nodeIO.AppendChild(nodePort);
            }
        }

        //---------------------------------------------------------------------
        /// <summary>
        /// Read a IODevice configuration and instanciate it with ports
        /// </summary>
        /// <param name="nodeIO"></param>
        /// <param name="context"></param>
        //---------------------------------------------------------------------
        private void ReadIODevice(XmlNode nodeIO, XmlNamespaceManager nsmgr, string nsPrefix, ARCEngineExecutionContext context)
        {
            IODeviceBase device = null;
            ConfigurablePlugin plugin;
            try
            {
                // IO devices are top-level plugins, so no parent is passed.
                plugin = ReadPlugin(nodeIO, nsmgr, nsPrefix, context, null);
            }
            catch (ApplicationException e)
            {
                throw new ArcException("Configuration IO : " + e.Message);
            }
            try
            {
                device = (IODeviceBase) plugin;
            }
            catch
            {
                throw new ArcException(string.Format(CultureInfo.InvariantCulture, "IO Configuration : Plugin '{0}' is not a valid IO plugin!", plugin.Name));
            }
            XmlNodeList nodePorts = nodeIO.SelectNodes(nsPrefix + "Port", nsmgr);
            foreach (XmlNode nodePort in nodePorts)
            {
                string name = GetAttribute(nodePort, "name");
                string displayName = GetAttribute(nodePort, "displayName");
                // Type defaults to FixedIn and direction to In. Unparsable values are silently
                // replaced by these defaults rather than rejected.
                IOPortTypeEnum type = IOPortTypeEnum.FixedIn;
                try
                {
                    type = (IOPortTypeEnum) Enum.Parse(typeof (IOPortTypeEnum), GetAttribute(nodePort, "type"), true);
                }
                catch{}
                IOPortDirectionEnum direction = IOPortDirectionEnum.In;
                try
                {
                    direction = (IOPortDirectionEnum)Enum.Parse(typeof(IOPortDirectionEnum), GetAttribute(nodePort, "direction"), true);
                }
                catch { }
                // Port names must be unique within the device. A duplicate stops the load before a
                // second port is created.
                if(device.Ports.ContainsKey(name))
                    throw new ArcException(string.Format(CultureInfo.InvariantCulture, "Configuration IO : Device {0} / Port '{1}' already exist", device.Name, name));
                // Each port gets its context, name and parent, then its device and type through
                // IntializeInternal, then its direction, and is registered in _Devices before the
                // device itself.
                IOPort port = new IOPort();
                port.SetContext(context);
                port.InitializePlugin(name, displayName, device, _Devices.DeviceStateListSync);
                port.IntializeInternal(device, type);
                port.Direction = direction;
                device.Ports.Add(port);
                _Devices.AddPlugin(port);
            }
            try
            {
                // The device is initialized only after all its ports have been added, so
                // Initialize sees the complete port set.
                device.Initialize();
            }
            catch (Exception ex)
            {
                throw new ArcException(string.Format(CultureInfo.InvariantCulture, "IO Configuration : Unable to initialize plugin '{0}'", device.Name), ex);
            }
            try
            {
                // The device is registered last, after its ports, and a failure is reported as a
                // probable duplicate name.
                _Devices.AddPlugin(device);
            }
            catch
            {
                throw new ArcException("IO Configuration : Unable to add IO device. Probably IO has duplicate name:" + device.Name);
            }
        }
    }
}
