namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Names of the elements, attributes and labels of an XML RPC response. The member names are
    /// written as is (ToString) into the XML, so they must not be renamed.
    /// </summary>
    public static class RPCXML
    {
        public enum RPCResponseTagElementEnum
        {
            RPCResponse,
            Response,
            Messages,
            Message
        }

        public enum RPCResponseTagAttributEnum
        {
            Status,
            Rtype,
            TypeM,
            Label
        }

        public enum RPCStatusLabelEnum
        {
            OK
        }

        public enum RPCRTypeLabelEnum
        {
            MESSAGE
        }

        public enum RPCTypeMLabelEnum
        {
            STATUS
        }
    }
}
