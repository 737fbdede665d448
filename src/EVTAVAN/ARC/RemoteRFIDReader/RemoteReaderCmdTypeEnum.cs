namespace EVTAVAN.ARC.RemoteRFIDReader
{
    /// <summary>
    /// Defines the enesemble RemoteReaderCmd.
    /// </summary>
    public enum RemoteReaderCmdTypeEnum
    { 
        /// <summary>
        /// The only command accepted by a remote reader.
        /// </summary>
        ExecuteReaderCmd
    };

}
