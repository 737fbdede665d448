/*
 * Base for RFID readers whose HasBuiltInIO is fixed true, sealed against override.
 */
namespace EVTAVAN.ARC.Engine
{
    public abstract class RFIDReaderBultinIOBase : RFIDReaderBase
    {
        public sealed override bool HasBuiltInIO
        {
            get { return true; }
        }
    }
}
