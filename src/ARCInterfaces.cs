/*
 * Delegate types for running a command asynchronously on an IO device, a production line or an
 * RFID reader; each takes the matching command base type and returns nothing.
 */
using EVTAVAN.ARC.Engine.Configuration;


namespace EVTAVAN.ARC.Engine
{
    #region IODeviceAsyncExecuteCommand
    public delegate void IODeviceAsyncExecuteCommand(IODeviceCmdBase cmd);
    #endregion

    #region ProductionLineAsyncExecuteCommand
    public delegate void ProductionLineAsyncExecuteCommand(ProductionLineCmdBase cmd);
    #endregion

    #region RFIDReaderAsyncExecuteCommand
    public delegate void RFIDReaderAsyncExecuteCommand(RFIDReaderCmdBase cmd);
    #endregion

}
