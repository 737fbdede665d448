namespace EVTAVAN.ARC.Engine.Configuration.DeviceControls
{
    /// <summary>
    /// Dummy Production Line Driver for debugging purpose
    /// </summary>
    public class DummyProductionLine : ProductionLineBase
    {
        public override string PluginName
        {
            get { return "Dummy Production Line"; }
        }

        public override string PluginVersion
        {
            get { return "2.0"; }
        }

        public override void Initialize()
        { 
        }

        public override PLModuleBase CreateModule(PLModuleType type)
        {
            // The requested type is passed through without being checked against the list from
            // GetModuleTypes.
            return new DummyPLModule(this, type);
        }

        public override PLModuleTypes GetModuleTypes()
        {
            PLModuleTypes result = new PLModuleTypes();
            result.Add("DummyModule", "Dummy Module");
            return result;
        }
    }
}
