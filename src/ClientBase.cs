/*
 * Client plugins take in device messages, keep those meant for them in a queue, and send commands
 * back out through an event. Messages enter at ProcessDeviceMessage or ProcessRPCMessage. Client
 * RPC requests and replies that match the client name are queued directly. Subscribed device
 * messages pass backwards through the filter chain, or go straight to PropagateMessage when there
 * are no filters. Commands travel the other way: FireClientCmdReceived hands them to the first
 * filter, and they end at PropagateCmd, which raises OnClientCmdReceived. InitializeInternal must
 * run with a runtime Context before messages arrive, because the queue is only created there and
 * every enqueue path uses it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Globalization;                           // CultureInfo
using System.ComponentModel;                          // IComponent


namespace EVTAVAN.ARC.Engine
{
    public abstract class ClientBase : FilteredPlugin<ClientFilterBase>
    {
        public abstract void Initialize();

        public ClientSubscriptions Subscriptions
        {
            get { return _Subscriptions; }
        }
        public SafeObjectQueue<SubscribaleDeviceMsg> Queue
        {
            get { return _Queue; }
        }
        public bool Started
        {
            get { return _Started; }
        }
        public bool IsMonitored
        {
            get { return _IsMonitored; }
        }
        public bool Queuing
        {
            get { return _Queuing; }
        }
        public bool Sheduling
        {
            get { return _Sheduling; }
        }
        public int ShedulerSpoolingTimeCycle
        {
            get { return _ShedulerSpoolingTimeCycle; }
        }
        public string ShedulerSqlConnectionString
        {
            get { return _ShedulerSqlConnectionString; }
        }
        public string ShedulerPlant
        {
            get { return _ShedulerPlant; }
        }
        public int SQLQueryTimeOut
        {
            get { return _SQLQueryTimeOut; }
        }
        public int MaxQueueLength
        {
            get { return _MaxQueueLength; }
        }
        internal sealed override EVTAVAN.ARC.Engine.Admin.ARCDeviceState MonitoredDeviceState
        {
            get { return _MonitoredDeviceState; }
        }

        /// <summary>
        /// Holds the messages waiting for the client; it stays null until InitializeInternal runs
        /// with a runtime Context, unless a subclass assigns it.
        /// </summary>
        protected SafeObjectQueue<SubscribaleDeviceMsg> _Queue;
        protected ClientSubscriptions _Subscriptions = new ClientSubscriptions();

        protected bool _Started;
        protected bool _IsMonitored;
        /// <summary>
        /// While true, messages are queued even when the client is not Connected; when false, each
        /// entry path queues only while Connected.
        /// </summary>
        protected bool _Queuing = true;
        protected bool _Sheduling = false;
        /// <summary>
        /// This default, like the query timeout and queue length below, holds only until
        /// InitializeInternal overwrites it with the configured value.
        /// </summary>
        protected int _ShedulerSpoolingTimeCycle = 300;
        protected string _ShedulerSqlConnectionString;
        protected string _ShedulerPlant;
        protected int _SQLQueryTimeOut = 60;
        protected int _MaxQueueLength = 2000;

        private EVTAVAN.ARC.Engine.Admin.ARCDeviceState _MonitoredDeviceState = new EVTAVAN.ARC.Engine.Admin.ARCDeviceState();

        public ClientBase()
        {
            _PluginType = EVTAVAN.ARC.Engine.Configuration.PluginTypeEnum.Client;
        }
        /// <summary>
        /// Replaces the default subscriptions and filter list with the configured ones, then copies
        /// each setting into its field; the queue length goes both to the field and to the queue
        /// factory.
        /// </summary>
        public void InitializeInternal(ClientSubscriptions subscriptions, FilterList<ClientFilterBase> filters, bool isMonitored, int maxQueueLength,
                bool queuing, bool sheduling, int shedulerSpoolingTimeCycle, string shedulerSqlConnectionString, string shedulerPlant, int sqlQueryTimeOut)
        {
            _Subscriptions = subscriptions;
            _FilterList = filters;

            _IsMonitored = isMonitored;
            _Queuing = queuing;
            _MaxQueueLength = maxQueueLength;
            _Sheduling = sheduling;
            _ShedulerSpoolingTimeCycle = shedulerSpoolingTimeCycle;
            _ShedulerSqlConnectionString = shedulerSqlConnectionString;
            _ShedulerPlant = shedulerPlant;
            _SQLQueryTimeOut = sqlQueryTimeOut;

            // At runtime the factory gets the Context's UseDbQueues flag and dbQueuesCS, the ARC
            // id and this plugin's FullName; without a runtime Context no queue is built.
            if (Context != null && Context.IsRuntime)
                _Queue = SafeObjectQueueFactory.CreateQueue<SubscribaleDeviceMsg>(Context.Config.UseDbQueues, Context.ARCId, FullName, maxQueueLength, Context.Config.dbQueuesCS);
        }

        /// <summary>
        /// The four client RPC message types are matched only on client name against _Name and go
        /// straight into the queue, skipping subscriptions, filters and the processed event. Every
        /// other message must match a subscription on its device name and sub-item name. Because
        /// the type tests come first, an RPC message for another client is dropped even if that
        /// device is subscribed.
        /// </summary>
        public void ProcessDeviceMessage(SubscribaleDeviceMsg msg)
        {
            if (msg is ProductionLineClientRPCResponseMsg)
            {
                if ((msg as ProductionLineClientRPCResponseMsg).ClientName == _Name)
                {
                    if (_Queuing || Connected)
                        _Queue.Enqueue(msg);
                }
            }
            else if (msg is ProductionLineClientRPCRequestMsg)
            {
                if ((msg as ProductionLineClientRPCRequestMsg).RPCMsg.ClientName == _Name)
                {
                    if (_Queuing || Connected)
                        _Queue.Enqueue(msg);
                }
            }
            else if (msg is RFIDReaderClientRPCResponseMsg)
            {
                if ((msg as RFIDReaderClientRPCResponseMsg).ClientName == _Name)
                {
                    if (_Queuing || Connected)
                        _Queue.Enqueue(msg);
                }
            }
            else if (msg is RFIDReaderClientRPCRequestMsg)
            {
                if ((msg as RFIDReaderClientRPCRequestMsg).RPCMsg.ClientName == _Name)
                {
                    if (_Queuing || Connected)
                        _Queue.Enqueue(msg);
                }
            }
            else if (Subscriptions.Exist(msg.SubscribaleDeviceName, msg.SubscribaleSubItemName))
            {
                if (_Queuing || Connected)
                {
                    // The filter chain gets a clone and starts at its last filter;
                    // ClientFilterBase.PublishMessage walks back through PrevFilter, and the first
                    // filter hands the message to PropagateMessage.
                    if (HasFilter)
                    {
                        _FilterList.Last.ProcessMessage(msg.Clone());
                    }
                    else
                    {
                        PropagateMessage(msg);
                    }
                }
            }
        }
        /// <summary>
        /// End of the path for a subscribed message, reached directly or from the head of the
        /// filter chain: the message is queued, then reported as Input for monitoring.
        /// </summary>
        internal void PropagateMessage(SubscribaleDeviceMsg msg)
        {
            _Queue.Enqueue(msg);
            FireDeviceCmdMsgProcessedEvent(EVTAVAN.ARC.Engine.Admin.EventMode.Input, msg);
        }
        /// <summary>
        /// called when ClientBase starts receiving messages
        /// </summary>
        public virtual void Start()
        {
            _Started = true;
        }
        /// <summary>
        /// called when ClientBase stops receiving messages
        /// </summary>
        public virtual void Stop()
        {
            _Started = false;
        }

        /// <summary>
        /// The reply goes straight to PropagateCmd without filters, addressed to the reader and
        /// module named in the request and carrying the request's ClientID and RequestID.
        /// </summary>
        public void XmlRPCReplyToReader(RFIDReaderClientRPCRequestMsg request, System.Xml.XmlDocument response)
        {
            PropagateCmd(new ClientCmdReader(
                new RFIDReaderClientRPCResponseCmd(new RPCXmlReaderToClientMsg(RPCTypeEnum.Reply, _Name,
                response, request.RPCMsg.ReaderName, request.RPCMsg.ModuleName), request.ClientID, request.RequestID)));
        }
        public void XmlRPCReplyToPL(ProductionLineClientRPCRequestMsg request, System.Xml.XmlDocument response)
        {
            PropagateCmd(new ClientCmdProdLine(
                new ProductionLineRPCClientResponseCmd(new RPCXmlPLToClientMsg(RPCTypeEnum.Reply, _Name,
                response, request.RPCMsg.PLName, request.RPCMsg.ModuleName), request.ClientID, request.RequestID)));
        }

        /// <summary>
        /// The reply passes, in this order, the request's destination name, source ID, request ID
        /// and source name, together with the Reply type and the response document.
        /// </summary>
        public void XmlRPCReplyToClient(RPCXmlTCPClientToClientMsg request, System.Xml.XmlDocument response)
        {
            PropagateCmd(new ClientCmdRPCClient(new RPCXmlTCPClientToClientMsg(RPCTypeEnum.Reply, request.ClientDestinationName, request.ClientSourceID,
                request.RequestID, request.ClientSourceName, response)));
        }

        public void ProcessRPCMessage(RPCXmlTCPClientToClientMsg msg)
        {
            if (_Queuing || Connected)
                _Queue.Enqueue(new ClientMsgRPCClient(msg));
        }

        public event EventHandler<ClientCmdReceivedEventArgs> OnClientCmdReceived;
        /// <summary>
        /// called when a plugin sends a command to a ClientBase plugin
        /// route to filter or to the parent ClientBase
        /// </summary>
        /// <param name="cmd"></param>
        protected virtual void FireClientCmdReceived(ClientCmdBase cmd)
        {
            // RPC traffic skips the filters and the Output event and goes straight to
            // PropagateCmd. That covers production-line client RPC and RPC client response
            // commands, production-line module client RPC commands, reader client RPC requests and
            // responses, and RPC client requests. The as-casts are dereferenced, so a command's
            // CommandType must agree with its runtime type.
            if (cmd.CommandType == ClientCmdTypeEnum.ProdLineCmd && ((cmd as ClientCmdProdLine).Cmd.CommandType == ProductionLineCmdTypeEnum.ClientRPCCmd ||
                (cmd as ClientCmdProdLine).Cmd.CommandType == ProductionLineCmdTypeEnum.RPCClientResponseCmd ||
                ((cmd as ClientCmdProdLine).Cmd.CommandType == ProductionLineCmdTypeEnum.PLModuleCmd && ((cmd as ClientCmdProdLine).Cmd as PLModuleCmdBase).PLModuleCmdType == PLModuleCmdTypeEnum.ClientRPCModuleCmd))
                 ||
                (cmd.CommandType == ClientCmdTypeEnum.RFIDReaderCmd && ((cmd as ClientCmdReader).Cmd.CommandType == RFIDReaderCmdTypeEnum.ClientRPCRequestCmd ||
                (cmd as ClientCmdReader).Cmd.CommandType == RFIDReaderCmdTypeEnum.ClientRPCResponseCmd))
                 ||
                (cmd.CommandType == ClientCmdTypeEnum.RFIDReaderCmd && ((cmd as ClientCmdReader).Cmd.CommandType == RFIDReaderCmdTypeEnum.ClientRPCRequestCmd ||
                (cmd as ClientCmdReader).Cmd.CommandType == RFIDReaderCmdTypeEnum.ClientRPCResponseCmd))
                 ||
                (cmd.CommandType == ClientCmdTypeEnum.RPCClientCmd && (cmd as ClientCmdRPCClient).Cmd.RPCType == RPCTypeEnum.Request))
                PropagateCmd(cmd);
            else
            {
                // Any other command is reported as Output, then runs forward through the filters
                // via NextFilter, and the last filter's PublishCommand calls PropagateCmd.
                FireDeviceCmdMsgProcessedEvent(EVTAVAN.ARC.Engine.Admin.EventMode.Output, cmd);
                if (HasFilter)
                {
                    _FilterList.First.ProcessCommand(cmd);
                }
                else
                {
                    PropagateCmd(cmd);
                }
            }
        }
        /// <summary>
        /// With no handler attached, the command is dropped. A handler's exception is caught and
        /// only written to debug output with the time, so it never reaches the sender; handlers
        /// later in the invocation list are then not called.
        /// </summary>
        internal void PropagateCmd(ClientCmdBase cmd)
        {
            if (OnClientCmdReceived != null)
            {
                try
                {
                    OnClientCmdReceived(this, new ClientCmdReceivedEventArgs(cmd));
                }
                catch (Exception e)
                {
                    System.Diagnostics.Debug.WriteLine(DateTime.Now.ToLongTimeString() + " : ClientBase.PropagateCmd exception : " + e.Message);
                }
            }
        }
    }
}
