/*
 * Bundles the objects a configuration control needs, namely the station configuration, an error
 * provider, the plugin enumerator and the plugin search paths, into one value handed to each
 * control. The constructor stores all four references as given, and afterwards only the
 * configuration can be replaced.
 */
using System.Windows.Forms;

namespace EVTAVAN.ARC.Engine.Configuration.DeviceControls
{
    public class ConfigurationContext
    {
        private ErrorProvider _ErrorProvider;
        private PluginEnumerator _PluginEnumerator;
        private ARCStationConfiguration _Configuration;
        private string[] _PluginsSearchPathList;

        public ErrorProvider ErrorProvider { get { return _ErrorProvider; } }
        public PluginEnumerator PluginEnumerator { get { return _PluginEnumerator; } }
        public ARCStationConfiguration Configuration { get { return _Configuration; } set { _Configuration= value;} }
        /// <summary>
        /// This is the caller's own array instance, so later changes made to it elsewhere show up
        /// here too.
        /// </summary>
        public string[] PluginsSearchPathList { get { return _PluginsSearchPathList; } }

        public ConfigurationContext(ARCStationConfiguration config, ErrorProvider errorProvider, PluginEnumerator pluginEnumerator, string[] pluginSearchPathList)
        {
            this._ErrorProvider = errorProvider;
            this._PluginEnumerator = pluginEnumerator;
            this._Configuration = config;
            this._PluginsSearchPathList = pluginSearchPathList;
        }

    }
}
