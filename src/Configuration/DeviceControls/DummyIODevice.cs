namespace EVTAVAN.ARC.Engine.Configuration.DeviceControls
{
    /// <summary>
    /// This is a driver for a dummy IO device (for debugging purpose).
    /// </summary>
    public class DummyIODevice : IODeviceBase
    {

        public override string PluginName
        {
            get { return "Dummy IO Device"; }
        }

        public override string PluginVersion
        {
            get { return "2.0"; }
        }

        public override void Initialize()
        {}

        /// <summary>
        /// A new, empty collection is returned on each call, so this device reports no ports.
        /// </summary>
        public override IODeviceBase.IOPortDescCollection GetPortDescription()
        {
            return new IODeviceBase.IOPortDescCollection();
        }

    }
}
