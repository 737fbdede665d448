namespace EVTAVAN.ARC.Engine.Configuration.DeviceControls
{
    /// <summary>
    /// This is a dummy ClientFilter driver for debugging purpose
    /// </summary>
    public class DummyClientFilter : ClientFilterBase
    {
        public override string PluginName
        {
            get { return "Dummy Client Filter."; }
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
