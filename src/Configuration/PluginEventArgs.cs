/*
 * Event argument types that carry the ConfigurablePlugin an event concerns. For a type change they
 * also carry the new type's PluginInfo; for a rename, the full name the plugin had before. Each
 * value is set in the constructor and exposed read-only.
 */
using System;

namespace EVTAVAN.ARC.Engine.Configuration
{
    public class PluginEventArgs : EventArgs
    {
        private ConfigurablePlugin _Plugin;

        public ConfigurablePlugin Plugin
        {
            get { return _Plugin; }
        }

        public PluginEventArgs(ConfigurablePlugin plugin)
        {
            _Plugin = plugin;
        }
    }

    public class PluginTypeChangedEventArgs : EventArgs
    {
        private ConfigurablePlugin _Plugin;
        private PluginInfo _NewType;

        public PluginTypeChangedEventArgs(ConfigurablePlugin plugin, PluginInfo newType)
        {
            _NewType = newType;
            _Plugin = plugin;
        }

        public ConfigurablePlugin Plugin
        {
            get { return _Plugin; }
        }

        public PluginInfo NewType
        {
            get { return _NewType; }
        }
    }

    public class PluginNameChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Stored exactly as passed, with no check for null or empty.
        /// </summary>
        private string _OldFullName;
        private ConfigurablePlugin _Plugin;

        public PluginNameChangedEventArgs(ConfigurablePlugin plugin, string oldFullName)
        {
            _OldFullName = oldFullName;
            _Plugin = plugin;
        }

        public string OldFullName
        {
            get { return _OldFullName; }
        }

        public ConfigurablePlugin Plugin
        {
            get { return _Plugin; }
        }
    }
}
