using System.Windows.Forms;

namespace EVTAVAN.ARC.Engine.Configuration.DeviceControls
{
    /// <summary>
    /// This is the base class for UserControls having the configuration for a ConfigurablePlugin
    /// </summary>
    public class PluginControlConfigBase : UserControl
    {
        private ConfigurablePlugin _Plugin;
        private ConfigurationContext _Context;

        /// <summary>
        /// Gets the plugin
        /// </summary>
        public ConfigurablePlugin Plugin
        {
            get { return _Plugin; }
            // Only code in this assembly can assign the plugin, so derived controls receive it and
            // never set it themselves.
            internal set { _Plugin = value; }
        }

        /// <summary>
        /// Gets the configuration context.
        /// </summary>
        public ConfigurationContext Context
        {
            get { return _Context; }
            internal set { _Context = value; }
        }

        /// <summary>
        /// CTOR from designer
        /// </summary>
        public PluginControlConfigBase() { }

        /// <summary>
        /// Default ctor.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <param name="context">The configuration context.</param>
        public PluginControlConfigBase(ConfigurablePlugin plugin, ConfigurationContext context)
        {
            // No null checks here. A null context only makes SetError do nothing.
            this._Plugin = plugin;
            this._Context = context;
        }

        /// <summary>
        /// Set the error text in the ErrorProvider of the UI
        /// </summary>
        /// <param name="control">The control where the error is placed.</param>
        /// <param name="text">The error text.</param>
        public void SetError(Control control, string text)
        {
            // Without a context or error provider the error is dropped without notice, as for a
            // control made by the designer constructor and never given a context.
            if (_Context != null && _Context.ErrorProvider != null)
                _Context.ErrorProvider.SetError(control, text);
        }

        /// <summary>
        /// This method is called by the configurator when the configuration is ready to be saved.
        /// The control should verify if all given data are conform.
        /// </summary>
        /// <returns>True if the data are valid.</returns>
        public virtual bool ValidateData()
        {
            // By default every input is accepted. Override this to block saving on bad input.
            return true;
        }


        /// <summary>
        /// This method is called by the configurator to apply the changes made in the configuration UI
        /// </summary>
        public virtual void ApplyChange()
        { }
    }
}
