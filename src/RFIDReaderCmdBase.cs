using System;
using EVTAVAN.ARC.Engine.Utilities;
using EVTAVAN.ARC.Engine.Admin;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Base of the commands sent to a reader. Serializable so Clone can make deep copies through
    /// ObjectCloner and commands can cross process boundaries.
    /// </summary>
    [Serializable]
    public abstract class RFIDReaderCmdBase : IGetMonitoringMessage
    {
        protected string _Username;
        protected RFIDReaderCmdTypeEnum _CommandType;
        protected string _ReaderName;
        protected DateTime _TimeStamp;

        public string Username
        {
            get { return _Username; }
            set { _Username = value; }
        }

        public RFIDReaderCmdTypeEnum CommandType
        {
            get { return _CommandType; }
        }

        public string ReaderName
        {
            get { return _ReaderName; }
        }

        public DateTime TimeStamp
        {
            get { return _TimeStamp; }
        }

        /// <summary>
        /// Leaves command type at its default value and time stamp unset; serves deserialization
        /// and subclasses.
        /// </summary>
        public RFIDReaderCmdBase()
        {
            _Username = System.Environment.UserName;
        }

        public RFIDReaderCmdBase(string readerName)
        {
            _TimeStamp = DateTime.Now;
            _ReaderName = readerName;
            _Username = System.Environment.UserName;
        }

        /// <summary>
        /// Deep copy through ObjectCloner; every subclass and field must stay serializable or Clone
        /// fails.
        /// </summary>
        public RFIDReaderCmdBase Clone()
        {
            return (RFIDReaderCmdBase)ObjectCloner.Clone(this);
        }

        public virtual string GetMonitoringMessage()
        {
            return "ReaderName: " + _ReaderName;
        }
    }

    #region reader unit cmds
    /// <summary>
    /// Every unit command reports ReaderUnitCmd as its reader command type, which is what routes
    /// it to the named unit in RFIDReaderBase.ExecuteCommand.
    /// </summary>
    [Serializable]
    public class ReaderUnitCmdBase : RFIDReaderCmdBase
    {
        protected ReaderUnitCmdTypeEnum _UnitCmdType;
        protected string _UnitName;

        /// <summary>
        /// General purpose parameter (Param1/StopParam1 of the unit's IO configuration when the
        /// command comes from an IO trigger).
        /// </summary>
        protected string _Param1 = string.Empty;

        /// <summary>
        /// General purpose parameter.
        /// </summary>
        protected string _Param2 = string.Empty;

        public ReaderUnitCmdTypeEnum UnitCmdType
        {
            get { return _UnitCmdType; }
        }

        public string UnitName
        {
            get { return _UnitName; }
        }

        public string Param1
        {
            get { return _Param1; }
        }

        public string Param2
        {
            get { return _Param2; }
        }

        public ReaderUnitCmdBase() : base() { }

        public ReaderUnitCmdBase(string readerName, string unitName)
            : base(readerName)
        {
            _CommandType = RFIDReaderCmdTypeEnum.ReaderUnitCmd;
            _UnitName = unitName;
        }

        public override string GetMonitoringMessage()
        {
            return "UnitCmd: " + _UnitCmdType.ToString() + " UnitName: " + _UnitName + "  " + base.GetMonitoringMessage();
        }
    }

    [Serializable]
    public class ReaderUnitCmdStartRead : ReaderUnitCmdBase
    {
        protected ReaderUnitStartType _StartType;

        public ReaderUnitStartType StartType
        {
            get { return _StartType; }
        }

        public ReaderUnitCmdStartRead() : base() { }

        public ReaderUnitCmdStartRead(ReaderUnitStartType startType, string readerName, string unitName, string param1, string param2)
            : base(readerName, unitName)
        {
            _UnitCmdType = ReaderUnitCmdTypeEnum.StartRead;
            _StartType = startType;
            _Param1 = param1;
            _Param2 = param2;
        }

        public override string GetMonitoringMessage()
        {
            return "StartType: " + _StartType.ToString() + "  " + base.GetMonitoringMessage();
        }
    }

    [Serializable]
    public class ReaderUnitCmdStopRead : ReaderUnitCmdBase
    {
        public ReaderUnitCmdStopRead() : base() { }

        public ReaderUnitCmdStopRead(string readerName, string unitName, string param1, string param2)
            : base(readerName, unitName)
        {
            _UnitCmdType = ReaderUnitCmdTypeEnum.StopRead;
            _Param1 = param1;
            _Param2 = param2;
        }
    }

    /// <summary>
    /// Write adds three more general purpose parameters, the data to write and its length (as
    /// text, as the TCP character protocol sends it).
    /// </summary>
    [Serializable]
    public class ReaderUnitCmdStartWrite : ReaderUnitCmdBase
    {
        private string _Param3 = string.Empty;
        private string _Param4 = string.Empty;
        private string _Param5 = string.Empty;
        private string _Data = string.Empty;
        private string _DataLength = string.Empty;

        public string Param3
        {
            get { return _Param3; }
        }

        public string Param4
        {
            get { return _Param4; }
        }

        public string Param5
        {
            get { return _Param5; }
        }

        public string Data
        {
            get { return _Data; }
        }

        public string DataLength
        {
            get { return _DataLength; }
        }

        public ReaderUnitCmdStartWrite() : base() { }

        public ReaderUnitCmdStartWrite(string readerName, string unitName, string param1, string param2, string param3, string param4,
            string param5, string data, string dataLength)
            : base(readerName, unitName)
        {
            _UnitCmdType = ReaderUnitCmdTypeEnum.StartWrite;
            _Param1 = param1;
            _Param2 = param2;
            _Param3 = param3;
            _Param4 = param4;
            _Param5 = param5;
            _Data = data;
            _DataLength = dataLength;
        }

        public override string GetMonitoringMessage()
        {
            return "Data: " + _Data + "  " + base.GetMonitoringMessage();
        }
    }
    #endregion

    #region reader cmds
    /// <summary>
    /// Reply from a client to an RPC request the reader sent it, keyed by the client ID and
    /// request ID of that request.
    /// </summary>
    [Serializable]
    public class RFIDReaderClientRPCResponseCmd : RFIDReaderCmdBase
    {
        protected RPCXmlReaderToClientMsg _RPCMsg;
        protected uint _ClientID;
        protected int _RequestID;

        public RPCXmlReaderToClientMsg RPCMsg
        {
            get { return _RPCMsg; }
        }

        public uint ClientID
        {
            get { return _ClientID; }
        }

        public int RequestID
        {
            get { return _RequestID; }
        }

        public RFIDReaderClientRPCResponseCmd()
            : base()
        {
            _CommandType = RFIDReaderCmdTypeEnum.ClientRPCResponseCmd;
        }

        /// <summary>
        /// The reader name is taken from the RPC message; rpcMsg must not be null.
        /// </summary>
        public RFIDReaderClientRPCResponseCmd(RPCXmlReaderToClientMsg rpcMsg, uint clientID, int requestID)
            : base(rpcMsg.ReaderName)
        {
            _RPCMsg = rpcMsg;
            _CommandType = RFIDReaderCmdTypeEnum.ClientRPCResponseCmd;
            _ClientID = clientID;
            _RequestID = requestID;
        }
    }
    #endregion
}
