/*
 * Production-line module whose initialization does nothing and whose start and stop calls only set
 * the device state to On or Off, with no other action.
 */
namespace EVTAVAN.ARC.Engine.Configuration.DeviceControls
{
    public class DummyPLModule : PLModuleBase
    {
        public DummyPLModule(ProductionLineBase line, PLModuleType type) : base(line, type)
        {
        }

        public override void Initialize()
        {
            
        }
        public override void StartModule()
        {
            _DeviceState = DeviceStateEnum.On;
        }

        public override void StopModule()
        {
            _DeviceState = DeviceStateEnum.Off;
        }
    }
}
