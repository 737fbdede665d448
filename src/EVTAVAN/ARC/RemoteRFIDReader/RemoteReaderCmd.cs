/*
 * Defines the serializable command and message objects exchanged with a remote RFID reader,
 * mirroring the production line types but keyed by unit name. Commands carry a
 * RemoteReaderCmdTypeEnum tag. Messages carry a RemoteReaderMsgTypeEnum tag plus a creation
 * timestamp. Each concrete class sets its tag only in its argument-taking constructor, and a
 * receiver switches on the tag to pick the concrete type and read its public fields. A separate UI
 * state object, outside the message hierarchy, bundles connection flags and per-unit states into
 * one snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using EVTAVAN.ARC.RemoteRFIDReader;
using EVTAVAN.ARC.Engine;

namespace EVTAVAN.ARC.RemoteRFIDReader
{
    //==================================================================
    //====================RemoteReader Commands=========================
    //==================================================================
    [Serializable]
    public abstract class RemoteReaderCmdBase
    {
        /// <summary>
        /// Assigned only by the derived constructor, which is the sole public way to build the one
        /// concrete command.
        /// </summary>
        protected RemoteReaderCmdTypeEnum _CmdType;
        public RemoteReaderCmdTypeEnum CmdType { get { return _CmdType; } }
    }

    [Serializable]
    public class RemoteReaderCmdExecuteReaderCmd : RemoteReaderCmdBase
    {
        protected RFIDReaderCmdBase _ReaderCmd;

        /// <summary>
        /// Because the only other constructor demands a command, every instance built from outside
        /// the class has its tag and ReaderCmd set.
        /// </summary>
        private RemoteReaderCmdExecuteReaderCmd() { } //protect from being instantiate
        public RFIDReaderCmdBase ReaderCmd { get { return _ReaderCmd; } }
        public RemoteReaderCmdExecuteReaderCmd(RFIDReaderCmdBase cmd)
        {
            _CmdType = RemoteReaderCmdTypeEnum.ExecuteReaderCmd;
            _ReaderCmd = cmd;            
        }
    }

    //==================================================================
    //====================RemoteReader Messages=========================
    //==================================================================
    [Serializable]
    public abstract class RemoteReaderMsgBase
    {
        protected RemoteReaderMsgTypeEnum _MsgType;
        public RemoteReaderMsgTypeEnum MsgType { get { return _MsgType; } }
        /// <summary>
        /// Captured from the local clock at construction, through either constructor. As a public
        /// field it can be overwritten afterwards.
        /// </summary>
        public DateTime TimeStamp = DateTime.Now;
    }

    [Serializable]
    public class RemoteReaderMsgSendTagReadMsg : RemoteReaderMsgBase
    {
        public string UnitName;
        public string Data;
        public RemoteReaderMsgSendTagReadMsg()
        {
        }
        /// <summary>
        /// Data is kept as a raw string; nothing here parses or checks it.
        /// </summary>
        public RemoteReaderMsgSendTagReadMsg(string unitName, string data)
        {
            _MsgType = RemoteReaderMsgTypeEnum.SendTagReadMsg;
            UnitName = unitName;
            Data = data;
        }
    }

    [Serializable]
    public class RemoteReaderMsgReaderStateChanged : RemoteReaderMsgBase
    {
        public bool Connected;
        public RemoteReaderMsgReaderStateChanged()
        {
        }
        public RemoteReaderMsgReaderStateChanged(bool connected)
        {
            _MsgType = RemoteReaderMsgTypeEnum.ReaderStateChanged;
            Connected = connected;
        }
    }

    [Serializable]
    public class RemoteReaderMsgUnitStateChanged : RemoteReaderMsgBase
    {
        public ReaderUnitStateEnum UnitState;
        public string UnitName;
        public RemoteReaderMsgUnitStateChanged()
        {
        }
        /// <summary>
        /// Reports one unit's new ReaderUnitStateEnum value together with its name.
        /// </summary>
        public RemoteReaderMsgUnitStateChanged(string unitName, ReaderUnitStateEnum unitState)
        {
            _MsgType = RemoteReaderMsgTypeEnum.UnitStateChanged;
            UnitName = unitName;
            UnitState = unitState;
        }
    }

    [Serializable]
    public class RemoteReaderMsgGenerateUnitMsg : RemoteReaderMsgBase
    {
        public string UnitName;
        public ReaderUnitMsgTypeEnum UnitMsgType;
        public RemoteReaderMsgGenerateUnitMsg()
        {
        }
        /// <summary>
        /// Names which unit message type to generate for the named unit; no further payload is
        /// carried.
        /// </summary>
        public RemoteReaderMsgGenerateUnitMsg(string unitName, ReaderUnitMsgTypeEnum unitMsgType)
        {
            _MsgType = RemoteReaderMsgTypeEnum.GenerateUnitMsg;
            UnitName = unitName;
            UnitMsgType = unitMsgType;
        }
    }

    [Serializable]
    public class RemoteReaderMsgSendMonitoringMsg : RemoteReaderMsgBase
    {
        public string UnitName;
        public Engine.Admin.MonitoringMsgTypeEnum MonitoringMsgType;
        public string Message;
        public RemoteReaderMsgSendMonitoringMsg()
        {
        }
        public RemoteReaderMsgSendMonitoringMsg(string unitName, Engine.Admin.MonitoringMsgTypeEnum monitoringMsgType, string message)
        {
            _MsgType = RemoteReaderMsgTypeEnum.SendMonitoringMsg;
            UnitName = unitName;
            MonitoringMsgType = monitoringMsgType;
            Message = message;
        }
    }

    /// <summary>
    /// Does not derive from RemoteReaderMsgBase, so it has no tag or timestamp and must be
    /// recognized by its type alone.
    /// </summary>
    [Serializable]
    public class RemoteReaderUIStateMsg
    {
        public bool ARCConnected;
        public bool DeviceConnected;
        public Dictionary<string, ReaderUnitStateEnum> Units;
        public RemoteReaderUIStateMsg() { }
        /// <summary>
        /// The units dictionary is stored by reference, so later changes the caller makes to it
        /// show in this object until it is serialized.
        /// </summary>
        public RemoteReaderUIStateMsg(bool arcConnected, bool deviceConnected, Dictionary<string, ReaderUnitStateEnum> units) {
            ARCConnected = arcConnected;
            DeviceConnected = deviceConnected;
            Units = units;
        }
    }
   
}
