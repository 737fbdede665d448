/*
 * Kinds of plugin that an event can come from; ARCEventStateMsg.Type holds one of them.
 */
namespace EVTAVAN.ARC.Engine.Configuration
{
    public enum PluginTypeEnum
    {
        Reader,
        ReaderUnit,
        ReaderUnitFilter,
        IODevice,
        IOPort,
        Client,
        ClientFilter,
        ProductionLine,
        PLModule
    }
}
