/*
 * Three command kinds for a remote production line, numbered 0 to 2.
 */
namespace EVTAVAN.ARC.RemotePL
{
    public enum RemotePLCmdTypeEnum
    { 
        ExecuteReaderCmd,
        ExecutePLModuleCmd,
        RegisterModuleResponse
    }
}
