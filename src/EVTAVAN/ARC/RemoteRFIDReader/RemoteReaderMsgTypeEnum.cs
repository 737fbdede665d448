namespace EVTAVAN.ARC.RemoteRFIDReader
{
    /// <summary>
    /// Defines the enesemble RemoteReaderMsgType.
    /// </summary>
    public enum RemoteReaderMsgTypeEnum
    {
        /// <summary>
        /// Messages a remote reader sends back; the order sets the numbers.
        /// </summary>
        SendTagReadMsg,
        ReaderStateChanged,
        UnitStateChanged,
        GenerateUnitMsg,
        SendMonitoringMsg
    };

}
