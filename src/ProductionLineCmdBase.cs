/*
 * Serializable command objects sent to a production line or to one of its modules. Each command
 * carries the target line name, creation time and user names. CommandType tells
 * ProductionLineBase.ExecuteCommand whether to route it to a module (PLModuleCmd, using
 * PLModuleName and PLModuleCmdType) or to the line's ExecuteDeviceCommand. The typed constructors
 * set these type fields, while most parameterless ones leave them at their defaults. Clone
 * supplies the copy that lines and modules log as input monitoring events.
 */
using System;
using EVTAVAN.ARC.Engine.Utilities;
using EVTAVAN.ARC.Engine.Admin;
using EVTAVAN.ARC.Engine.Configuration;

namespace EVTAVAN.ARC.Engine
{
    [Serializable]
    public abstract class ProductionLineCmdBase : IGetMonitoringMessage
    {
        /// <summary>
        /// Account name of the process that created the command, taken from
        /// System.Environment.UserName in both constructors.
        /// </summary>
        protected string _Username;

        /// <summary>
        /// Username sent by the client who emitted the cmd.
        /// Applys only when cmd is emitted with remote client.
        /// </summary>
        protected string _UsernameClient;

        /// <summary>
        /// General purpose parameter.
        /// </summary>
        protected string _Param1;

        /// <summary>
        /// General purpose parameter.
        /// </summary>
        protected string _Param2;

        /// <summary>
        /// Assigned only by subclass constructors; ProductionLineBase.ExecuteCommand branches on
        /// it.
        /// </summary>
        protected ProductionLineCmdTypeEnum _CommandType;
        protected string _ProductionLineName;
        protected DateTime _TimeStamp;

        public string Username
        {
            get { return _Username; }
            set { _Username = value; }
        }
        public string UsernameClient
        {
            get { return _UsernameClient; }
            set { _UsernameClient = value; }
        }
        public string Param1
        {
            get { return _Param1; }
            set { _Param1 = value; }
        }
        public string Param2
        {
            get { return _Param2; }
            set { _Param2 = value; }
        }

        public ProductionLineCmdTypeEnum CommandType
        {
            get { return _CommandType; }
        }

        public string ProductionLineName
        {
            get { return _ProductionLineName; }
        }

        public DateTime TimeStamp
        {
            get { return _TimeStamp; }
        }

        /// <summary>
        /// Leaves ProductionLineName null, TimeStamp at DateTime.MinValue and CommandType at the
        /// enum's default value; only Username is filled.
        /// </summary>
        public ProductionLineCmdBase()
        {
            _Username = System.Environment.UserName;
        }

        /// <summary>
        /// TimeStamp is the local time the command was created, not the time it is executed.
        /// </summary>
        public ProductionLineCmdBase(string PLName)
        {
            _TimeStamp = DateTime.Now;
            _ProductionLineName = PLName;
            _Username = System.Environment.UserName;
        }

        /// <summary>
        /// Returns the result of ObjectCloner.Clone cast back.
        /// ProductionLineBase.ExecuteDeviceCommand and PLModuleBase.ExecuteCommand log this clone
        /// rather than cmd itself.
        /// </summary>
        public ProductionLineCmdBase Clone()
        {
            return (ProductionLineCmdBase)ObjectCloner.Clone(this);
        }

        /// <summary>
        /// Every override in this file returns this same text, so monitoring shows only the line
        /// name for every command type.
        /// </summary>
        public virtual string GetMonitoringMessage()
        {
            return "ProductionLineName: " + _ProductionLineName;
        }
    }

    #region PL cmds
    /// <summary>
    /// Adds the target module. ProductionLineBase.ExecuteCommand treats any command whose
    /// CommandType is PLModuleCmd as this type.
    /// </summary>
    [Serializable]
    public class PLModuleCmdBase : ProductionLineCmdBase
    {
        protected PLModuleCmdTypeEnum _PLModuleCmdType;
        protected string _PLModuleName;

        public PLModuleCmdTypeEnum PLModuleCmdType
        {
            get { return _PLModuleCmdType; }
        }

        public string PLModuleName
        {
            get { return _PLModuleName; }
        }

        /// <summary>
        /// Does not set CommandType to PLModuleCmd, so an instance built only this way is not
        /// routed to a module.
        /// </summary>
        public PLModuleCmdBase() : base() { }

        /// <summary>
        /// PLModuleCmdType stays at the enum default here; the subclasses below set it.
        /// </summary>
        public PLModuleCmdBase(string productionLineName, string PLModuleName):base(productionLineName)
        {
            _CommandType = ProductionLineCmdTypeEnum.PLModuleCmd;
            _PLModuleName = PLModuleName;
        }
    }

    /// <summary>
    /// ProductionLineBase.ExecuteDeviceCommand stamps the line's start time, draws a new
    /// StartStopBatchID and raises the Start counter for this command.
    /// </summary>
    [Serializable]
    public class ProductionLineCmdStart : ProductionLineCmdBase
    {
        public ProductionLineCmdStart() : base() { }

        public ProductionLineCmdStart(string productionLineName) : base(productionLineName)
        {
            _CommandType = ProductionLineCmdTypeEnum.Start;
        }

        /// <summary>
        /// Only this overload sets Param1, Param2 and UsernameClient; the one-argument overload
        /// leaves them null.
        /// </summary>
        public ProductionLineCmdStart(string productionLineName, string usernameClient, string param1, string param2) : base(productionLineName)
        {
            _CommandType = ProductionLineCmdTypeEnum.Start;

            _Param1 = param1;
            _Param2 = param2;
            _UsernameClient = usernameClient;
        }

        public override string GetMonitoringMessage()
        {
            return base.GetMonitoringMessage();
        }
    }

    /// <summary>
    /// Raises the line's Stop counter in ExecuteDeviceCommand; the current batch ID is kept.
    /// </summary>
    [Serializable]
    public class ProductionLineCmdStop : ProductionLineCmdBase
    {
        public ProductionLineCmdStop() : base() { }

        public ProductionLineCmdStop(string productionLineName) : base(productionLineName)
        {
            _CommandType = ProductionLineCmdTypeEnum.Stop;
        }

        public override string GetMonitoringMessage()
        {
            return base.GetMonitoringMessage();
        }
    }

    /// <summary>
    /// ProductionLineBase.ExecuteDeviceCommand has no Restore case, so only the input event is
    /// raised unless a subclass override acts on it.
    /// </summary>
    [Serializable]
    public class ProductionLineCmdRestore : ProductionLineCmdBase
    {
        public ProductionLineCmdRestore() : base() { }

        public ProductionLineCmdRestore(string productionLineName) : base(productionLineName)
        {
            _CommandType = ProductionLineCmdTypeEnum.Restore;
        }
        public ProductionLineCmdRestore(string productionLineName, string usernameClient, string param1, string param2)
            : base(productionLineName)
        {
            _CommandType = ProductionLineCmdTypeEnum.Restore;

            _Param1 = param1;
            _Param2 = param2;
            _UsernameClient = usernameClient;
        }

        public override string GetMonitoringMessage()
        {
            return base.GetMonitoringMessage();
        }
    }

    /// <summary>
    /// Like Restore, Info reaches only the input event in the base ExecuteDeviceCommand.
    /// </summary>
    [Serializable]
    public class ProductionLineCmdInfo : ProductionLineCmdBase
    {
        public ProductionLineCmdInfo()
            : base()
        {
        }

        public ProductionLineCmdInfo(string productionLineName)
            : base(productionLineName)
        {
            _CommandType = ProductionLineCmdTypeEnum.Info;
        }

        public ProductionLineCmdInfo(string productionLineName, string usernameClient, string param1, string param2)
            : base(productionLineName)
        {
            _CommandType = ProductionLineCmdTypeEnum.Info;

            _Param1 = param1;
            _Param2 = param2;
            _UsernameClient = usernameClient;
        }

        public override string GetMonitoringMessage()
        {
            return base.GetMonitoringMessage();
        }
    }

    /// <summary>
    /// Line-level client RPC request. The line name is read from rpcMsg.PLName, so rpcMsg must not
    /// be null; ClientName, ClientID and RequestID identify the requesting client.
    /// </summary>
    [Serializable]
    public class ProductionLineClientRPCRequestCmd : ProductionLineCmdBase
    {
        protected RPCXmlTCPClientToPLMsg _RPCMsg;
        protected string _ClientName;
        protected uint _ClientID;
        protected int _RequestID;

        public RPCXmlTCPClientToPLMsg RPCMsg
        {
            get { return _RPCMsg; }
        }

        public string ClientName
        {
            get { return _ClientName; }
        }

        public uint ClientID
        {
            get { return _ClientID; }
        }

        public int RequestID
        {
            get { return _RequestID; }
        }

        /// <summary>
        /// Unlike most parameterless constructors, this one sets CommandType, but RPCMsg stays
        /// null.
        /// </summary>
        public ProductionLineClientRPCRequestCmd()
            : base()
        {
            _CommandType = ProductionLineCmdTypeEnum.ClientRPCCmd;
        }

        public ProductionLineClientRPCRequestCmd(RPCXmlTCPClientToPLMsg rpcMsg, string clientName, uint clientID, int requestID)
            : base(rpcMsg.PLName)
        {
            _RPCMsg = rpcMsg;
            _ClientName = clientName;
            _CommandType = ProductionLineCmdTypeEnum.ClientRPCCmd;
            _ClientID = clientID;
            _RequestID = requestID;
        }
    }

    /// <summary>
    /// Carries an RPC answer from the line to a client, identified by ClientID and RequestID; the
    /// line name is read from rpcMsg.PLName.
    /// </summary>
    [Serializable]
    public class ProductionLineRPCClientResponseCmd : ProductionLineCmdBase
    {
        protected RPCXmlPLToClientMsg _RPCMsg;
        protected uint _ClientID;
        protected int _RequestID;

        public RPCXmlPLToClientMsg RPCMsg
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

        public ProductionLineRPCClientResponseCmd()
            : base()
        {
            _CommandType = ProductionLineCmdTypeEnum.RPCClientResponseCmd;
        }

        public ProductionLineRPCClientResponseCmd(RPCXmlPLToClientMsg rpcMsg, uint clientID, int requestID)
            : base(rpcMsg.PLName)
        {
            _RPCMsg = rpcMsg;
            _CommandType = ProductionLineCmdTypeEnum.RPCClientResponseCmd;
            _ClientID = clientID;
            _RequestID = requestID;
        }
    }

    #endregion

    #region module cmds
    /// <summary>
    /// PLModuleBase.ExecuteCommand copies all four parameters into the module. Param3 and Param4
    /// default to empty strings while the inherited Param1 and Param2 default to null, so the
    /// two-argument constructor gives the module null, null, empty and empty.
    /// </summary>
    [Serializable]
    public class PLModuleCmdStart : PLModuleCmdBase
    {
        private string _Param3 = string.Empty;
        private string _Param4 = string.Empty;
        public string Param3
        {
            get { return _Param3; }
        }

        public string Param4
        {
            get { return _Param4; }
        }

        public PLModuleCmdStart() : base() { }

        public PLModuleCmdStart(string productionLineName, string PLModuleName) : base(productionLineName, PLModuleName)
        {
            _CommandType = ProductionLineCmdTypeEnum.PLModuleCmd;
            _PLModuleCmdType = PLModuleCmdTypeEnum.Start;
        }

        public PLModuleCmdStart(string productionLineName, string PLModuleName, string param1, string param2, string param3, string param4)
            : base(productionLineName, PLModuleName)
        {
            _CommandType = ProductionLineCmdTypeEnum.PLModuleCmd;
            _PLModuleCmdType = PLModuleCmdTypeEnum.Start;

            _Param1 = param1;
            _Param2 = param2;
            _Param3 = param3;
            _Param4 = param4;
        }

        public override string GetMonitoringMessage()
        {
            return base.GetMonitoringMessage();
        }
    }

    [Serializable]
    public class PLModuleCmdStop : PLModuleCmdBase
    {
        public PLModuleCmdStop() : base() { }

        public PLModuleCmdStop(string productionLineName, string PLModuleName) : base(productionLineName, PLModuleName)
        {
            _CommandType = ProductionLineCmdTypeEnum.PLModuleCmd;
            _PLModuleCmdType = PLModuleCmdTypeEnum.Stop;
        }

        public override string GetMonitoringMessage()
        {
            return base.GetMonitoringMessage();
        }
    }

    /// <summary>
    /// Holds four parameters like PLModuleCmdStart, but PLModuleBase.ExecuteCommand has no Restore
    /// case, so the base class does not copy them into the module.
    /// </summary>
    [Serializable]
    public class PLModuleCmdRestore : PLModuleCmdBase
    {
        private string _Param3 = string.Empty;
        private string _Param4 = string.Empty;
        public string Param3
        {
            get { return _Param3; }
        }

        public string Param4
        {
            get { return _Param4; }
        }

        public PLModuleCmdRestore() : base() { }

        public PLModuleCmdRestore(string productionLineName, string PLModuleName) : base(productionLineName, PLModuleName)
        {
            _CommandType = ProductionLineCmdTypeEnum.PLModuleCmd;
            _PLModuleCmdType = PLModuleCmdTypeEnum.Restore;
        }

        public PLModuleCmdRestore(string productionLineName, string PLModuleName, string param1, string param2, string param3, string param4)
            : base(productionLineName, PLModuleName)
        {
            _CommandType = ProductionLineCmdTypeEnum.PLModuleCmd;
            _PLModuleCmdType = PLModuleCmdTypeEnum.Restore;

            _Param1 = param1;
            _Param2 = param2;
            _Param3 = param3;
            _Param4 = param4;
        }

        public override string GetMonitoringMessage()
        {
            return base.GetMonitoringMessage();
        }
    }

    /// <summary>
    /// PLModuleBase.ExecuteCommand only logs Info commands; its parameters are for subclass
    /// overrides to read.
    /// </summary>
    [Serializable]
    public class PLModuleCmdInfo : PLModuleCmdBase
    {
        private string _Param3 = string.Empty;
        private string _Param4 = string.Empty;
        public string Param3
        {
            get { return _Param3; }
        }

        public string Param4
        {
            get { return _Param4; }
        }

        public PLModuleCmdInfo()
            : base()
        {
        }

        public PLModuleCmdInfo(string productionLineName, string PLModuleName)
            : base(productionLineName, PLModuleName)
        {
            _CommandType = ProductionLineCmdTypeEnum.PLModuleCmd;
            _PLModuleCmdType = PLModuleCmdTypeEnum.Info;
        }

        public PLModuleCmdInfo(string productionLineName, string PLModuleName, string param1, string param2, string param3, string param4)
            : base(productionLineName, PLModuleName)
        {
            _CommandType = ProductionLineCmdTypeEnum.PLModuleCmd;
            _PLModuleCmdType = PLModuleCmdTypeEnum.Info;

            _Param1 = param1;
            _Param2 = param2;
            _Param3 = param3;
            _Param4 = param4;
        }

        public override string GetMonitoringMessage()
        {
            return base.GetMonitoringMessage();
        }
    }

    /// <summary>
    /// Module-level client RPC request addressed to rpcMsg.ModuleName. When that module is missing
    /// from the line, ProductionLineBase.ExecuteCommand answers with an ERROR response built from
    /// ClientName, ClientID and RequestID.
    /// </summary>
    [Serializable]
    public class PLModuleClientRPCRequestCmd : PLModuleCmdBase
    {
        protected RPCXmlTCPClientToPLMsg _RPCMsg;
        protected string _ClientName;
        protected uint _ClientID;
        protected int _RequestID;

        public RPCXmlTCPClientToPLMsg RPCMsg
        {
            get { return _RPCMsg; }
        }

        public string ClientName
        {
            get { return _ClientName; }
        }

        public uint ClientID
        {
            get { return _ClientID; }
        }

        public int RequestID
        {
            get { return _RequestID; }
        }

        /// <summary>
        /// Sets CommandType but not PLModuleCmdType, so an instance built this way never takes the
        /// ERROR-reply path in ProductionLineBase.ExecuteCommand.
        /// </summary>
        public PLModuleClientRPCRequestCmd()
            : base()
        {
            _CommandType = ProductionLineCmdTypeEnum.PLModuleCmd;
        }

        public PLModuleClientRPCRequestCmd(RPCXmlTCPClientToPLMsg rpcMsg, string clientName, uint clientID, int requestID)
            : base(rpcMsg.PLName, rpcMsg.ModuleName)
        {
            _RPCMsg = rpcMsg;
            _ClientName = clientName;
            _CommandType = ProductionLineCmdTypeEnum.PLModuleCmd;
            // Only this constructor sets ClientRPCModuleCmd, the value
            // ProductionLineBase.ExecuteCommand checks before treating the command as this class.
            _PLModuleCmdType = PLModuleCmdTypeEnum.ClientRPCModuleCmd;
            _ClientID = clientID;
            _RequestID = requestID;
        }
    }

    #endregion
}
