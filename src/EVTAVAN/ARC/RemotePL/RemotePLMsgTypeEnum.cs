/*
 * Nine message kinds for a remote production line, numbered 0 to 8 in declaration order.
 */
namespace EVTAVAN.ARC.RemotePL
{
    public enum RemotePLMsgTypeEnum
    {
        SendTagReadMsg,
        ReaderStateChanged,
        ModuleStateChanged,
        GenerateModuleMsg,
        SendMonitoringMsg,
        SendReadMsg,
        ModuleDeviceStateChanged,
        RPCResponse,
        CheckModule
    }
}
