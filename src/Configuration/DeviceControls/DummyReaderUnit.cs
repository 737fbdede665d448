namespace EVTAVAN.ARC.Engine.Configuration.DeviceControls
{
    /// <summary>
    /// This is dummy ReaderUnit used for debugging.
    /// </summary>
    public class DummyReaderUnit : ReaderUnitBase
    {

        /// <summary>
        /// The overrides below are empty, so the unit only passes its reader to the base.
        /// </summary>
        public DummyReaderUnit(RFIDReaderBase readerDevice) : base(readerDevice) { }

        public override void Initialize()
        {
        }

        public override void StartUnit()
        {
        }

        public override void StopUnit()
        {
        }
    }
}
