/*
 * Finds plugin types in DLL files in a set of folders and keeps their descriptions grouped by
 * plugin kind. The constructor stores the folder list and creates an empty list for each kind.
 * Scan rebuilds those lists: it loads each DLL and creates an instance of each exported
 * ConfigurablePlugin type that has a public parameterless constructor, then files the plugin's
 * PluginInfo under its PluginType. The list properties and FillComboBox read these lists, so they
 * stay empty until Scan has run.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace EVTAVAN.ARC.Engine.Configuration
{
    public class PluginEnumerator
    {
        public List<PluginInfo> Readers
        {
            get { return _PluginInfoByType[PluginTypeEnum.Reader]; }
        }

        public List<PluginInfo> ReaderUnits
        {
            get { return _PluginInfoByType[PluginTypeEnum.ReaderUnit]; }
        }

        public List<PluginInfo> ReaderUnitFilter
        {
          get { return _PluginInfoByType[PluginTypeEnum.ReaderUnitFilter]; }
        }

        public List<PluginInfo> ProductionLines
        {
            get { return _PluginInfoByType[PluginTypeEnum.ProductionLine]; }
        }

        public List<PluginInfo> PLModules
        {
            get { return _PluginInfoByType[PluginTypeEnum.PLModule]; }
        }

        public List<PluginInfo> IOs
        {
            get { return _PluginInfoByType[PluginTypeEnum.IODevice]; }
        }

        public List<PluginInfo> Clients
        {
            get { return _PluginInfoByType[PluginTypeEnum.Client]; }
        }

        public List<PluginInfo> ClientFilters
        {
            get { return _PluginInfoByType[PluginTypeEnum.ClientFilter]; }
        }


        private string[] _PluginsSearchPathList;

        /// <summary>
        /// InitList always adds all eight keys, so the getters and FillComboBox always find their
        /// key. Scan replaces the lists instead of emptying them, so a list taken from a property
        /// before a later Scan keeps its old contents.
        /// </summary>
        private Dictionary<PluginTypeEnum, List<PluginInfo>> _PluginInfoByType = new Dictionary<PluginTypeEnum,List<PluginInfo>>();

        public PluginEnumerator(string[] pluginsSearchPathList)
        {
            InitList();

            // The array is stored as given. A null array makes Scan throw at its foreach, which
            // sits outside every catch.
            _PluginsSearchPathList = pluginsSearchPathList;
        }

        private void InitList()
        {
            _PluginInfoByType.Clear();

            _PluginInfoByType.Add(PluginTypeEnum.Client, new List<PluginInfo>());
            _PluginInfoByType.Add(PluginTypeEnum.ClientFilter, new List<PluginInfo>());
            _PluginInfoByType.Add(PluginTypeEnum.IODevice, new List<PluginInfo>());
            _PluginInfoByType.Add(PluginTypeEnum.Reader, new List<PluginInfo>());
            _PluginInfoByType.Add(PluginTypeEnum.ReaderUnit, new List<PluginInfo>());
            _PluginInfoByType.Add(PluginTypeEnum.ReaderUnitFilter, new List<PluginInfo>());
            _PluginInfoByType.Add(PluginTypeEnum.ProductionLine, new List<PluginInfo>());
            _PluginInfoByType.Add(PluginTypeEnum.PLModule, new List<PluginInfo>());
        }

        public void Scan()
        {            
            // Fresh lists stop repeated scans from piling up entries. Within one scan, a plugin
            // found in two folders is still added twice, because Add does no duplicate check.
            InitList();

            foreach (String path in _PluginsSearchPathList)
            {
                try
                {
                    // Only the folder's top level is searched. A missing or unreadable folder
                    // throws here, and the outer catch skips it; the other folders are still
                    // scanned.
                    string[] fileNames = Directory.GetFiles(path, "*.dll");
                    foreach (string fn in fileNames)
                    {
                        // first exclude all dlls which will cause an exception or load ever for all
                        if (fn.IndexOf("zlib32.") == -1 && fn.IndexOf("zlib64.") == -1 && fn.IndexOf("zlibnet.") == -1 && fn.IndexOf("Seagull.BarTender.Print.") == -1 && fn.IndexOf("sapnco_utils.") == -1 && fn.IndexOf("sapnco.") == -1 && fn.IndexOf("DevExpress.") == -1 && fn.IndexOf("Interop.") == -1 
                            && fn.IndexOf("BBDPrintServiceClient35.dll") == -1 && fn.IndexOf("Rebex.") == -1 && fn.IndexOf("StxNG.dll") == -1  && fn.IndexOf("StxNG-dotnet.dll") == -1 && fn.IndexOf("MultiMedioStx.dll") == -1 && fn.IndexOf("opcrcw.da.dll") == -1 && fn.IndexOf("MultiStxe.dll") == -1 && fn.IndexOf("FeCom.dll") == -1 && fn.IndexOf("FeIsc.dll") == -1 && fn.IndexOf("fetcp.dll") == -1 && fn.IndexOf("Apostrophe.EPC.dll") == -1 && fn.IndexOf("opcrcw.da.dll") == -1)

                        try
                        {
                            // The exclusion test above guards this whole try block. IndexOf
                            // matches each name as a substring anywhere in the full path, so a
                            // folder whose name contains one of them also excludes the file. A
                            // file that can't be loaded, or whose types can't be listed, ends in
                            // the per-file catch.
                            Assembly assembly = Assembly.LoadFrom(fn);
                            Type[] exportedTypes = assembly.GetExportedTypes();
                            foreach (Type t in exportedTypes)
                            {
                                try
                                {
                                    // only include classes which have a default constructor
                                    if (t.GetConstructor(Type.EmptyTypes) != null)
                                    {
                                        ConfigurablePlugin plugin = null;

                                        // The as-cast yields null for any type not derived from
                                        // ConfigurablePlugin, so that type is dropped.
                                        if ((plugin = assembly.CreateInstance(t.FullName) as ConfigurablePlugin) != null)
                                        {
                                            // The plugin is initialized with empty strings and
                                            // nulls before its PluginType and PluginInfo are read.
                                            // An exception here, or a PluginType with no list in
                                            // the dictionary, is caught per type, so the
                                            // assembly's other types are still processed.
                                            plugin.InitializePlugin("", "", null, null);

                                            _PluginInfoByType[plugin.PluginType].Add(plugin.GetPluginInfo());
                                        }
                                    }
                                }
                                catch
                                {
                                    // don't impact other plugins by exception
                                }
                            }
                        }
                        catch 
                        {
                            // don't impact other plugins by exception
                        }
                    }
                }
                catch
                {
                    // ignore exceptions, can contain invalid filename characters
                }
            }
        }

        public void FillComboBox(ComboBox cb, PluginTypeEnum type)
        {
            // Clearing first means the box shows only the given kind from the latest Scan. Its
            // items are the PluginInfo objects themselves, displayed through their ToString.
            cb.Items.Clear();
            
            foreach (PluginInfo pi in _PluginInfoByType[type])
                cb.Items.Add(pi);
        }
    }
}
