using System;
using EVTAVAN.ARC.Engine.Admin;


namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Base of all messages put on a reader's queue. Subscriptions match on reader name, plus unit
    /// name for unit messages.
    /// </summary>
    [Serializable]
    public abstract class RFIDReaderMsgBase : SubscribaleDeviceMsg, IGetMonitoringMessage
    {
        protected RFIDReaderMsgTypeEnum _MessageType;
        public string RFIDReaderName;

        public RFIDReaderMsgTypeEnum MessageType
        {
            get { return _MessageType; }
        }

        public sealed override string SubscribaleDeviceName
        {
            get { return RFIDReaderName; }
        }

        /// <summary>
        /// Reader-level messages have an empty sub-item; unit messages override this with the
        /// unit name.
        /// </summary>
        public override string SubscribaleSubItemName
        {
            get { return string.Empty; }
        }

        #region Properties
        /// <summary>General purpose string.</summary>
        public string Param1 = string.Empty;
        /// <summary>General purpose string.</summary>
        public string Param2 = string.Empty;
        public ARC.Engine.Configuration.PropertyBag Parameters = new EVTAVAN.ARC.Engine.Configuration.PropertyBag();
        #endregion

        #region Constructors
        public RFIDReaderMsgBase()
        {
            _SubscribaleDeviceMsgType = SubscribaleDeviceMsg.TypeEnum.Reader;
        }

        public RFIDReaderMsgBase(string readerName)
            : this()
        {
            RFIDReaderName = readerName;
        }

        public RFIDReaderMsgBase(string readerName, string param1, string param2)
            : this(readerName)
        {
            this.Param1 = param1;
            this.Param2 = param2;
        }
        #endregion

        /// <summary>
        /// The time stamp uses day-month-year with microseconds, e.g. "05-03-2024 14:07:09.123456".
        /// </summary>
        public override string GetMonitoringMessage()
        {
            return "RFIDReaderName: " + RFIDReaderName
                + " Timestamp: " + TimeStamp.ToString("dd-MM-yyyy HH:mm:ss.ffffff");
        }
    }

    /// <summary>
    /// Unit message. It goes through the unit's filter chain before reaching the reader's queue.
    /// </summary>
    [Serializable]
    public class ReaderUnitMsgBase : RFIDReaderMsgBase
    {
        protected ReaderUnitMsgTypeEnum _UnitMsgType;
        protected string _UnitName;

        public ReaderUnitMsgTypeEnum UnitMsgType
        {
            get { return _UnitMsgType; }
        }

        public string UnitName
        {
            get { return _UnitName; }
        }

        public sealed override string SubscribaleSubItemName
        {
            get { return this._UnitName; }
        }

        public ReaderUnitMsgBase()
            : base()
        {
        }

        /// <summary>
        /// Every unit message reports ReaderUnitMsg as its reader message type. Used as is for the
        /// unit messages that carry nothing more than their type (StartRead, EndWrite, Message).
        /// </summary>
        public ReaderUnitMsgBase(ReaderUnitMsgTypeEnum unitMsgType, string readerName, string unitName, string param1, string param2)
            : base(readerName, param1, param2)
        {
            _MessageType = RFIDReaderMsgTypeEnum.ReaderUnitMsg;
            _UnitMsgType = unitMsgType;
            _UnitName = unitName;
        }

        public override string GetMonitoringMessage()
        {
            return "UnitMsg: " + _UnitMsgType.ToString() + " UnitName: " + _UnitName + "  " + base.GetMonitoringMessage();
        }
    }
}
