/*
 * Reader unit filter that changes nothing: every unit message goes to the base class handling and
 * is then republished as the same object, in that order.
 */
namespace EVTAVAN.ARC.Engine.Configuration.DeviceControls
{
    /// <summary>
    /// This is a dummy UnitFilter driver for debugging purpose.
    /// </summary>
    public class DummyUnitFilter : ReaderUnitFilterBase
    {

        public override string PluginName
        {
            get
            {
                return "Dummy Unit Filter.";
            }
        }

        public override string PluginVersion
        {
            get
            {
                return "2.0";
            }
        }

        /// <summary>
        /// Holds no state, so there is nothing to set up.
        /// </summary>
        public override void Initialize()
        {
        }

        public override void ProcessMessage(ReaderUnitMsgBase msg)
        {
            base.ProcessMessage(msg);
            PublishMessage(msg);
        }

    }
}
