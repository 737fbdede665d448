/*
 * Client filter that forwards traffic unchanged: each message and each command first goes through
 * the base class handling and is then republished as the same object.
 */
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

        public override void ProcessMessage(SubscribaleDeviceMsg msg)
        {
            // The base handling runs before the republish, so anything it does happens first.
            base.ProcessMessage(msg);
            PublishMessage(msg);
        }

        public override void ProcessCommand(ClientCmdBase cmd)
        {
            base.ProcessCommand(cmd);
            PublishCommand(cmd);
        }
    }
}
