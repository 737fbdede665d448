/*
 * Defines the messages that a production line and its modules queue with FireProductionLineMsg and
 * publish through OnProductionLineMsg. Each message names its line, which becomes
 * SubscribaleDeviceName. Module messages also name a module, which becomes SubscribaleSubItemName
 * and lets the line's message thread find that module. StartStopBatchID is set only by
 * constructors that take it, and four general strings plus a PropertyBag carry the payload.
 */
using System;
using EVTAVAN.ARC.Engine.Admin;


namespace EVTAVAN.ARC.Engine
{
    [Serializable]
    public abstract class ProductionLineMsgBase : SubscribaleDeviceMsg, IGetMonitoringMessage
    {
        /// <summary>
        /// Assigned by subclasses; the line's MessageProcessor handles the PLModuleMsg and Message
        /// values specially.
        /// </summary>
        protected ProductionLineMsgTypeEnum _MessageType;
        public string ProductionLineName;

        public string StartStopBatchID;

        public ProductionLineMsgTypeEnum MessageType
        {
            get { return _MessageType; }
        }

        /// <summary>
        /// Sealed, so every message, including module messages, is subscribed under its line name.
        /// </summary>
        public sealed override string SubscribaleDeviceName
        {
            get { return ProductionLineName; }
        }

        /// <summary>
        /// Empty for line messages; PLModuleMsgBase replaces it with the module name.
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
        /// <summary>General purpose string.</summary>
        public string Param3 = string.Empty;
        /// <summary>General purpose string.</summary>
        public string Param4 = string.Empty;
        public ARC.Engine.Configuration.PropertyBag Parameters = new EVTAVAN.ARC.Engine.Configuration.PropertyBag();
        #endregion

        #region Constructors
        /// <summary>
        /// Every other constructor chains here, so all these messages are typed as ProductionLine
        /// for subscription.
        /// </summary>
        public ProductionLineMsgBase()
        {
            _SubscribaleDeviceMsgType = SubscribaleDeviceMsg.TypeEnum.ProductionLine;
        }

        /// <summary>
        /// Chains through the one-name constructor; the constructors that don't take a batch ID
        /// leave StartStopBatchID null.
        /// </summary>
        public ProductionLineMsgBase(string productionLineName, string startStopBatchID)
            : this(productionLineName)
        {
            this.StartStopBatchID = startStopBatchID;
        }
        public ProductionLineMsgBase(string productionLineName)
            : this()
        {
            ProductionLineName = productionLineName;
        }

        public ProductionLineMsgBase(string productionLineName, string param1, string param2, string param3, string param4)
            : this(productionLineName)
        {
            this.Param1 = param1;
            this.Param2 = param2;
            this.Param3 = param3;
            this.Param4 = param4;

            this.ProductionLineName = productionLineName;
        }
        #endregion

        /// <summary>
        /// TimeStamp comes from SubscribaleDeviceMsg and is formatted as day-month-year with six
        /// fractional-second digits.
        /// </summary>
        public override string GetMonitoringMessage()
        {
            return "ProductionLineName: " + ProductionLineName
                + " StartStopBatchId: " + this.StartStopBatchID
                + " Timestamp: " + TimeStamp.ToString("dd-MM-yyyy HH:mm:ss.ffffff");
        }
    }

    /// <summary>
    /// For every module message not of type Message, the line's MessageProcessor looks up
    /// ModuleName in its modules, so the name must match an existing module or that lookup throws.
    /// </summary>
    [Serializable]
    public class PLModuleMsgBase : ProductionLineMsgBase
    {
        protected PLModuleMsgTypeEnum _ModuleMsgType;
        protected string _ModuleName;

        public PLModuleMsgTypeEnum ModuleMsgType
        {
            get { return _ModuleMsgType; }
        }

        public string ModuleName
        {
            get { return _ModuleName; }
        }

        public sealed override string SubscribaleSubItemName
        {
            get { return this._ModuleName; }
        }

        /// <summary>
        /// Leaves ModuleName null.
        /// </summary>
        public PLModuleMsgBase()
            : base()
        {
        }

        public PLModuleMsgBase(string productionLineName, string moduleName)
            : base(productionLineName)
        {
            _ModuleName = moduleName;
        }

        public PLModuleMsgBase(string productionLineName, string moduleName, string startStopBatchID)
            : base(productionLineName, startStopBatchID)
        {
            _ModuleName = moduleName;
        }

        /// <summary>
        /// Param3 and Param4 keep their empty-string defaults here, and StartStopBatchID stays
        /// null.
        /// </summary>
        public PLModuleMsgBase(string productionLineName, string moduleName, string param1, string param2)
            : base(productionLineName)
        {
            this.Param1 = param1;
            this.Param2 = param2;

            _ModuleName = moduleName;
        }

        public PLModuleMsgBase(string productionLineName, string moduleName, string param1, string param2, string param3, string param4)
            : base(productionLineName)
        {
            this.Param1 = param1;
            this.Param2 = param2;
            this.Param3 = param3;
            this.Param4 = param4;

            _ModuleName = moduleName;
        }

        /// <summary>
        /// The only module-message constructor that sets both the batch ID and all four parameters.
        /// </summary>
        public PLModuleMsgBase(string productionLineName, string moduleName, string startStopBatchID, string param1, string param2, string param3, string param4)
            : 
            base(productionLineName, startStopBatchID)
        {
            this.Param1 = param1;
            this.Param2 = param2;
            this.Param3 = param3;
            this.Param4 = param4;

            _ModuleName = moduleName;
        }
    }
}
