/*
 * Defines serializable messages passed back from a remote production line, each stamped with its
 * creation time and tagged with a RemotePLMsgTypeEnum value. Every concrete class sets its tag
 * only in its argument-taking constructor. The parameterless constructors leave the tag at its
 * default and the payload fields empty. Payload travels in public fields keyed by module name, so
 * a receiver switches on MsgType and then reads the matching class's fields.
 */
using System;

using EVTAVAN.ARC.RemotePL;
using EVTAVAN.ARC.Engine;
using EVTAVAN.ARC.Engine.Admin;

namespace EVTAVAN.ARC.RemotePL
{
    //==================================================================
    //====================Production Line Messages======================
    //==================================================================
    [Serializable]
    public abstract class RemotePLMsgBase
    {
        /// <summary>
        /// Read-only to consumers; only the derived constructors assign it.
        /// </summary>
        protected RemotePLMsgTypeEnum _MsgType;
        public RemotePLMsgTypeEnum MsgType { get { return _MsgType; } }        
        /// <summary>
        /// Records when the object was constructed, in local time, through either constructor.
        /// Being a public field, it can be overwritten later.
        /// </summary>
        public DateTime TimeStamp = DateTime.Now;
    }

    [Serializable]
    public class RemotePLMsgSendTagReadMsg : RemotePLMsgBase
    {
        public string ModuleName;
        public string Data;
        public RemotePLMsgSendTagReadMsg()
        {
        }
        /// <summary>
        /// The unitName argument is stored as ModuleName, and Data is passed through as a raw
        /// string with no parsing.
        /// </summary>
        public RemotePLMsgSendTagReadMsg(string unitName, string data)
        {
            _MsgType = RemotePLMsgTypeEnum.SendTagReadMsg;
            ModuleName = unitName;
            Data = data;
        }
    }

    [Serializable]
    public class RemotePLMsgSendReadMsg : RemotePLMsgBase
    {
        public string ModuleName;
        public PLModuleMsgBase Msg;
        public RemotePLMsgSendReadMsg()
        {
        }
        /// <summary>
        /// Unlike the tag read message, the payload here is a typed module message object rather
        /// than a string.
        /// </summary>
        public RemotePLMsgSendReadMsg(string unitName, PLModuleMsgBase msg)
        {
            _MsgType = RemotePLMsgTypeEnum.SendReadMsg;
            ModuleName = unitName;
            Msg = msg;
        }
    }



    [Serializable]
    public class RemotePLMsgReaderStateChanged : RemotePLMsgBase
    {
        public bool Connected;
        public RemotePLMsgReaderStateChanged()
        {
        }
        /// <summary>
        /// Carries no module name, unlike the module device state message, so it reports one
        /// connection flag for the sender as a whole.
        /// </summary>
        public RemotePLMsgReaderStateChanged(bool connected)
        {
            _MsgType = RemotePLMsgTypeEnum.ReaderStateChanged;
            Connected = connected;
        }
    }

    [Serializable]
    public class RemotePLMsgModuleDeviceStateChanged : RemotePLMsgBase
    {
        public bool Connected;
        public string ModuleName;
        public RemotePLMsgModuleDeviceStateChanged()
        {
        }
        public RemotePLMsgModuleDeviceStateChanged( string moduleName, bool connected)
        {
            _MsgType = RemotePLMsgTypeEnum.ModuleDeviceStateChanged;
            Connected = connected;
            ModuleName = moduleName;
        }
    }

    [Serializable]
    public class RemotePLMsgModuleStateChanged : RemotePLMsgBase
    {
        public PLModuleStateEnum ModuleState;
        public string ModuleName;
        public RemotePLMsgModuleStateChanged()
        {
        }
        /// <summary>
        /// Pairs a module name with its new PLModuleStateEnum value; unitName maps to ModuleName.
        /// </summary>
        public RemotePLMsgModuleStateChanged(string unitName, PLModuleStateEnum unitState)
        {
            _MsgType = RemotePLMsgTypeEnum.ModuleStateChanged;
            ModuleName = unitName;
            ModuleState = unitState;
        }
    }

    [Serializable]
    public class RemotePLMsgGenerateModuleMsg : RemotePLMsgBase
    {
        public string ModuleName;
        public PLModuleMsgTypeEnum ModuleMsgType;
        public RemotePLMsgGenerateModuleMsg()
        {
        }
        public RemotePLMsgGenerateModuleMsg(string unitName, PLModuleMsgTypeEnum unitMsgType)
        {
            _MsgType = RemotePLMsgTypeEnum.GenerateModuleMsg;
            ModuleName = unitName;
            ModuleMsgType = unitMsgType;
        }
    }

    [Serializable]
    public class RemotePLMsgSendMonitoringMsg : RemotePLMsgBase
    {
        public string ModuleName;
        public MonitoringMsgTypeEnum MonitoringMsgType;
        public string Message;
        public RemotePLMsgSendMonitoringMsg()
        {
        }
        /// <summary>
        /// Forwards a text message with a monitoring category for one module.
        /// </summary>
        public RemotePLMsgSendMonitoringMsg(string unitName, MonitoringMsgTypeEnum monitoringMsgType, string message)
        {
            _MsgType = RemotePLMsgTypeEnum.SendMonitoringMsg;
            ModuleName = unitName;
            MonitoringMsgType = monitoringMsgType;
            Message = message;
        }
    }

    [Serializable]
    public class RemotePLFireProductionLineMsg : RemotePLMsgBase
    {
        public string ModuleName;
        public PLModuleMsgTypeEnum ModuleMsgType;
        public ProductionLineClientRPCResponseMsg ResponseMsg;
        public RemotePLFireProductionLineMsg() { }
        /// <summary>
        /// Tagged as RPCResponse. This constructor fills ModuleName and ResponseMsg and leaves
        /// ModuleMsgType at its default value.
        /// </summary>
        public RemotePLFireProductionLineMsg(string unitName, ProductionLineClientRPCResponseMsg responseMsg)
        {
            _MsgType = RemotePLMsgTypeEnum.RPCResponse;
            ModuleName = unitName;
            ResponseMsg = responseMsg;
        }
    }

    [Serializable]
    public class RemotePLMsgCheckModule : RemotePLMsgBase
    {
        string _ModuleName;

        public RemotePLMsgCheckModule() { }
        public string ModuleName { get { return _ModuleName; } }

        /// <summary>
        /// The module name is settable only here, so a check-module message cannot be retargeted
        /// after construction.
        /// </summary>
        public RemotePLMsgCheckModule(string moduleName) {
            _MsgType = RemotePLMsgTypeEnum.CheckModule;
            _ModuleName = moduleName;
        }
    }
}
