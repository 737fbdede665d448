namespace EVTAVAN.ARC.Engine.Configuration.DeviceControls
{
    /// <summary>
    /// This is a dummy ClientDevice driver for debugging purpose.
    /// </summary>
    public class DummyClient : ClientBase
    {
        /// <summary>
        /// Name and version are fixed strings, and the empty Initialize means this client needs no
        /// setup.
        /// </summary>
        public override string PluginName
        {
            get { return "Dummy Client"; }
        }

        public override string PluginVersion
        {
            get { return "2.0"; }
        }

        public override void Initialize()
        {
        }
    }
}
