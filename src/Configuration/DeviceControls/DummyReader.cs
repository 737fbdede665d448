namespace EVTAVAN.ARC.Engine.Configuration.DeviceControls
{
    /// <summary>
    /// This is a dummy RFIDReader driver for debugging purpose.
    /// </summary>
    public class DummyReader : RFIDReaderBase
    {
        public override string PluginName
        {
            get
            {
                return "Dummy Reader";
            }
        }

        public override string PluginVersion
        {
            get
            {
                return "2.0";
            }
        }

        public override void Initialize()
        {
          
        }
        /// <summary>
        /// Each call returns a new unit, and none is kept here.
        /// </summary>
        public override  ReaderUnitBase CreateUnit()
        {
            return new DummyReaderUnit(this);
        }
        protected override  void ExecuteDeviceCommand(RFIDReaderCmdBase cmd)
        {
            
        }
    }
}
