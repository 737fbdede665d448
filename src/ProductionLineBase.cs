/*
 * Base class for production lines. A line owns its modules, a message queue and a dedicated thread
 * that drains the queue and raises OnProductionLineMsg for each message. StartDevice creates the
 * queue in runtime context and starts the thread; StopDevice signals _StopEvent and waits up to a
 * second. Commands enter through ExecuteCommand, directly or through AsyncExecuteCommand on a pool
 * thread: module commands are routed by module name, and all others go to the overridable
 * ExecuteDeviceCommand. A Start device command draws a new StartStopBatchID, which then tags the
 * state messages of the line and its modules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Net.Sockets;
using System.Xml;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Globalization;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Base clas for production lines. Used when implementing a new production line.
    /// </summary>
    public abstract class ProductionLineBase:Configuration.ConfigurablePlugin
    {
        public enum ProductionLineKOCounterEnum
        {
            StartKO,
            StopKO
        }

        /// <summary>
        /// Static, so this lock and the counter below are shared by every production line in the
        /// process; no two lines draw the same counter value.
        /// </summary>
        private static object _StartStopBatchIDLock = new object();
        private static int _StartStopBatchIDCounter = 1;

        protected DeviceStateEnum _DeviceState = DeviceStateEnum.Off;
        protected ProductionLineStateEnum _State = ProductionLineStateEnum.Stopped;
        protected DateTime _StartTimeStamp;

        /// <summary>
        /// Exposed through SyncRoot but never locked inside this class.
        /// </summary>
        protected object _SyncRoot = new object();

        /// <summary>
        /// Null until the first Start device command. It is replaced on each Start and kept
        /// unchanged through Stop.
        /// </summary>
        private string _StartStopBatchID;

        /// <summary>
        /// Set by StartDevice and cleared by StopDevice; StopDevice only signals and joins while it
        /// is non-null.
        /// </summary>
        protected Thread _MessageThread;

        //Message Queue
        protected SafeObjectQueue<ProductionLineMsgBase> _MsgQueue;

        //Module Collection
        protected PLModuleCollection _Modules = new PLModuleCollection();

        //Thread Stop Event
        protected AutoResetEvent _StopEvent = new AutoResetEvent(false);

        /// <summary>
        /// Holds only this line's counters; each module keeps its own, and ClearCounters resets
        /// both.
        /// </summary>
        private EVTAVAN.ARC.Engine.Admin.ARCDeviceStateProdLine _MonitoredDeviceState = new Admin.ARCDeviceStateProdLine();

        //Is true when the PL uses a mechanism to manage itself
        private bool _IsPLManageHimselfSN;

        #region Properties

        public ProductionLineBase()
        {
            _PluginType = Configuration.PluginTypeEnum.ProductionLine;
        }

        public DeviceStateEnum DeviceState
        {
            get { return _DeviceState; }
        }

        public ProductionLineStateEnum State
        {
            get { return _State; }
        }

        public object SyncRoot
        {
            get { return _SyncRoot; }
        }

        /// <summary>
        /// Collection of modules for the production line.
        /// </summary>
        public PLModuleCollection Modules
        {
            get { return _Modules; }
        }

        /// <summary>
        /// Returns whichever entry the dictionary enumerates first, or null when the line has no
        /// modules.
        /// </summary>
        public PLModuleBase FirstModule
        {
            get
            {
                Dictionary<string, PLModuleBase>.Enumerator enMod = _Modules.GetEnumerator();
                if (enMod.MoveNext())
                    return enMod.Current.Value;
                else
                    return null;
            }
        }

        public DateTime StartTimeStamp
        {
            get { return _StartTimeStamp; }
        }

        public string StartStopBatchID
        {
            get { return _StartStopBatchID; }
        }

        //Message Queue
        public SafeObjectQueue<ProductionLineMsgBase> MsgQueue
        {
            get { return _MsgQueue; }
        }

        public event EventHandler<ProductionLineMsgEventArgs> OnProductionLineMsg;

        public bool IsPLManageHimselfSN
        {
            get { return _IsPLManageHimselfSN; }
        }

        internal sealed override Admin.ARCDeviceState MonitoredDeviceState
        {
            get { return _MonitoredDeviceState; }
        }
        #endregion

        /// <summary>
        /// The only place that sets IsPLManageHimselfSN; the value stays false until this is
        /// called.
        /// </summary>
        public void InitializeInternal(bool isPLManageHimselfSN)
        {
            _IsPLManageHimselfSN = isPLManageHimselfSN;
        }

        public abstract void Initialize();

        /// <summary>
        /// Runs ExecuteCommand on a thread-pool thread. The callback calls EndInvoke so the
        /// delegate's resources are released; an exception thrown by the command is caught and
        /// logged there on the pool thread.
        /// </summary>
        public void AsyncExecuteCommand(ProductionLineCmdBase cmd)
        {
            // The delegate itself is passed as the async state, so the static callback can call
            // EndInvoke on this same instance.
            ProductionLineAsyncExecuteCommand d = new ProductionLineAsyncExecuteCommand(ExecuteCommand);
            d.BeginInvoke(cmd, new AsyncCallback(AsyncExecuteCommandCallback), d);            
        }

        /// <summary>
        /// Only enqueues, so OnProductionLineMsg handlers later run on the message thread, not on
        /// the caller's thread. Needs the queue that StartDevice creates.
        /// </summary>
        public void FireProductionLineMsg(ProductionLineMsgBase msg)
        {
            _MsgQueue.Enqueue(msg);
        }

        #region module handling

        /// <summary>
        /// An unknown module name is ignored, with no error and no message.
        /// </summary>
        public void StartModule(string moduleName)
        {
            if (_Modules.ContainsKey(moduleName))
            {
                _Modules[moduleName].StartModule();
            }
        }

        public void StopModule(string moduleName)
        {
            if (_Modules.ContainsKey(moduleName))
            {
                _Modules[moduleName].StopModule();
            }
        }

        /// <summary>
        /// Commands whose CommandType is PLModuleCmd are treated as PLModuleCmdBase and looked up
        /// by PLModuleName. Everything else goes to ExecuteDeviceCommand.
        /// </summary>
        public void ExecuteCommand(ProductionLineCmdBase cmd)
        {
            if (cmd.CommandType == ProductionLineCmdTypeEnum.PLModuleCmd)
            {
                if (_Modules.ContainsKey(((PLModuleCmdBase)cmd).PLModuleName))
                {
                    PLModuleBase module = _Modules[((PLModuleCmdBase)cmd).PLModuleName];
                    module.ExecuteCommand((PLModuleCmdBase)cmd);
                }
                else
                {
                    // Only a client RPC request addressed to a module missing from _Modules gets a
                    // reply; any other command for a missing module is dropped silently.
                    if (((PLModuleCmdBase)cmd).PLModuleCmdType == PLModuleCmdTypeEnum.ClientRPCModuleCmd)
                    {
                        PLModuleClientRPCRequestCmd clientRpccmd = (PLModuleClientRPCRequestCmd)cmd;
                        XmlDocument doc = new XmlDocument();
                        // Built from the enum member names, the text reads <RPCResponse><Response
                        // Status="OK" Rtype="MESSAGE" TypeM="STATUS"><Messages><Message
                        // Label="ERROR"/></Messages></Response></RPCResponse>. The RPC status is
                        // OK, and the failure is carried as a single message labelled ERROR.
                        string errorResp = "<" + RPCXML.RPCResponseTagElementEnum.RPCResponse.ToString() + "><" +
                                                                RPCXML.RPCResponseTagElementEnum.Response.ToString() + " " +
                                                                RPCXML.RPCResponseTagAttributEnum.Status.ToString() + "=\"" +
                                                                RPCXML.RPCStatusLabelEnum.OK.ToString() + "\" " +
                                                                RPCXML.RPCResponseTagAttributEnum.Rtype.ToString() + "=\"" +
                                                                RPCXML.RPCRTypeLabelEnum.MESSAGE.ToString() + "\" " +
                                                                RPCXML.RPCResponseTagAttributEnum.TypeM.ToString() + "=\"" +
                                                                RPCXML.RPCTypeMLabelEnum.STATUS.ToString() + "\"><" +
                                                                RPCXML.RPCResponseTagElementEnum.Messages.ToString() + "><" +
                                                                RPCXML.RPCResponseTagElementEnum.Message.ToString() + " " +
                                                                RPCXML.RPCResponseTagAttributEnum.Label.ToString() + "=\"ERROR\"/></" +
                                                                RPCXML.RPCResponseTagElementEnum.Messages.ToString() + "></" +
                                                                RPCXML.RPCResponseTagElementEnum.Response.ToString() + "></" +
                                                                RPCXML.RPCResponseTagElementEnum.RPCResponse.ToString() + ">";
                        doc.LoadXml(errorResp);

                        // The reply keeps the request's line and module names, client name,
                        // ClientID and RequestID. It is queued like any other message and leaves
                        // through OnProductionLineMsg.
                        this.FireProductionLineMsg(new ProductionLineClientRPCResponseMsg(new RPCXmlTCPClientToPLMsg(RPCTypeEnum.Reply,
                                                                        clientRpccmd.RPCMsg.PLName,
                                                                        clientRpccmd.RPCMsg.ModuleName,
                                                                        doc),
                                                                        clientRpccmd.ClientName,
                                                                        clientRpccmd.ClientID,
                                                                        clientRpccmd.RequestID));
                    }
                }
            }
            else
            {
                // Line-level commands such as Start and Stop; subclasses override
                // ExecuteDeviceCommand to act on them.
                this.ExecuteDeviceCommand(cmd);
            }
        }
        #endregion

        #region State Management
        /// <summary>
        /// Queues a state-changed message carrying the current StartStopBatchID; _State itself is
        /// not changed here.
        /// </summary>
        public void GenerateStateMessage(ProductionLineStateEnum state)
        {
            FireProductionLineMsg(new ProductionLineMsgStateChanged(state, _Name, StartStopBatchID));
        }
        #endregion

        /// <summary>
        /// Static because everything it needs comes from ar.AsyncState. EndInvoke rethrows any
        /// exception ExecuteCommand raised, which is how such errors reach this catch; nothing is
        /// reported back to the caller of AsyncExecuteCommand.
        /// </summary>
        private static void AsyncExecuteCommandCallback(IAsyncResult ar)
        {
            ProductionLineAsyncExecuteCommand d = (ProductionLineAsyncExecuteCommand)ar.AsyncState;
            try
            {
                d.EndInvoke(ar);
            }
            catch (Exception excep)
            {
                EventLogManager.WriteEntry("ProductionLineBase AsyncExecuteCommand Source : " + excep.Source
                    + " Message :" + excep.Message
                    + " Type :" + excep.GetType()
                    + " Trace :" + excep.StackTrace, EventLogEntryType.Error);
            }
        }

        #region Thread

        /// <summary>
        /// Runs on the thread StartDevice creates. It waits for either stop or new items, drains
        /// the whole queue on each wake, and routes module messages through their module before
        /// publishing.
        /// </summary>
        private void MessageProcessor()
        {
            try
            {
                // WaitAny returns the lowest signalled index. If both events are set, the stop
                // event at index 0 wins and the loop ends, even while messages are still queued.
                WaitHandle[] waitHandles = new WaitHandle[2] { _StopEvent, _MsgQueue.ItemQueuedEvent };
                while (WaitHandle.WaitAny(waitHandles) != 0)
                {
                    try
                    {
                        //forward the PLModuleMsgBase to the associated module then forwards it to the PL
                        while (_MsgQueue.Count > 0)
                        {
                            ProductionLineMsgBase msg = _MsgQueue.Dequeue();
                            // Module messages are first shown to their module for output
                            // monitoring, then published like line messages.
                            if (msg.MessageType == ProductionLineMsgTypeEnum.PLModuleMsg)
                            {
                                //let the module monitor the message so the module can track its statistics
                                PLModuleMsgBase plModuleMsg = (PLModuleMsgBase)msg;

                                //message type "Message" shouldn't cause a quantity increment action
                                if (plModuleMsg.ModuleMsgType != PLModuleMsgTypeEnum.Message)
                                {
                                    // The indexer throws for a module name that is not in
                                    // _Modules. The inner catch then logs the error and sleeps a
                                    // second; the message is already dequeued, so it is never
                                    // propagated.
                                    PLModuleBase module = _Modules[plModuleMsg.ModuleName];
                                    module.MonitorMessage(plModuleMsg);
                                }

                                //propagate the msg to the upper layers
                                PropagateMessage(msg);
                            }
                            else
                            {

                                // Plain Message-type line messages are published without an output
                                // monitoring event, matching the Message-type check for module
                                // messages above.
                                if (msg.MessageType != ProductionLineMsgTypeEnum.Message)
                                {
                                    FireDeviceCmdMsgProcessedEvent(Admin.EventMode.Output, msg.Clone());
                                }
                                PropagateMessage(msg);
                            }
                        }
                        // The event is reset only after the queue is empty. An item enqueued
                        // between the last Count check and this reset signals the event again
                        // through the check below.
                        _MsgQueue.ItemQueuedEvent.Reset();
                        if (_MsgQueue.Count > 0)
                            _MsgQueue.ItemQueuedEvent.Set();
                    }
                    catch (Exception excep)
                    {
                        // An error during a drain pass is written to the event log and as a
                        // critical monitoring message, and then the thread waits again.
                        string log = "ProductionLineBase MessageProcessor name : " + Name
                            + " Source : " + excep.Source
                            + " Message :" + excep.Message
                            + " Type :" + excep.GetType()
                            + " Trace :" + excep.StackTrace;
                        EventLogManager.WriteEntry(log, EventLogEntryType.Error);
                        AddMonitoringMessage(Admin.MonitoringMsgTypeEnum.CriticalError, log);
                        //Critical error processing messages, delay a second before continuing to process. (This prevent cpu saturation)
                        Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception excep)
            {
                // Reached when the wait setup itself fails, for example when _MsgQueue is null.
                // The thread then ends and the line is marked disconnected.
                string log = string.Empty;
                log += "ProductionLineBase MessageProcessor name : " + Name
                    + " Source : " + excep.Source
                    + " Message :" + excep.Message
                    + " Type :" + excep.GetType()
                    + " Trace :" + excep.StackTrace;
                EventLogManager.WriteEntry(log, EventLogEntryType.Error);
                AddMonitoringMessage(Admin.MonitoringMsgTypeEnum.CriticalError, log);
                Connected = false;
            }
        }
        #endregion
        #region StartStopBatchID
        /// <summary>
        /// Handlers run synchronously on the calling thread, which is the message thread when
        /// called from MessageProcessor. With no subscribers the message is discarded.
        /// </summary>
        internal void PropagateMessage(ProductionLineMsgBase msg)
        {
            if (OnProductionLineMsg != null)
                OnProductionLineMsg(this, new ProductionLineMsgEventArgs(msg));
        }

        /// <summary>
        /// Example: the 42nd ID drawn in the process is the local yyyyMMddHHmm time followed by
        /// 00000042, 20 characters in all. D8 is only a minimum width, so counts past 99,999,999
        /// make the ID longer. The counter starts at 1 and is incremented after use.
        /// </summary>
        private void GenerateNewStartStopBatchID()
        {
            lock (_StartStopBatchIDLock)
            {
                _StartStopBatchID = DateTime.Now.ToString("yyyyMMddHHmm")
                    + string.Format(CultureInfo.InvariantCulture, "{0:D8}", _StartStopBatchIDCounter++);
            }
        }
        #endregion

        /// <summary>
        /// Keyed by type name; CreateModule(string) looks types up in a fresh result on every call.
        /// </summary>
        public abstract PLModuleTypes GetModuleTypes();

        public abstract PLModuleBase CreateModule(PLModuleType type);
        public PLModuleBase CreateModule(string type)
        {
            // The Dictionary indexer throws KeyNotFoundException for a name that GetModuleTypes
            // does not list.
            return CreateModule(GetModuleTypes()[type]);
        }

        #region Device Control
        public virtual void StartDevice()
        {
            // The queue is created once, and only in runtime context; a later StartDevice reuses
            // it with whatever it still holds. UseDbQueues and dbQueuesCS from Context.Config are
            // passed to the factory.
            if (_MsgQueue == null && Context.IsRuntime)
                _MsgQueue = SafeObjectQueueFactory.CreateQueue<ProductionLineMsgBase>(Context.Config.UseDbQueues, Context.ARCId, FullName, Context.Config.dbQueuesCS);
            // A Thread is a foreground thread by default, so it keeps running until StopDevice's
            // signal ends MessageProcessor.
            _MessageThread = new Thread(new ThreadStart(MessageProcessor));
            _MessageThread.Name = "Production Line Message processor thread. \"" + _Name + "\"";
            _MessageThread.Start();
        }

        public virtual void StopDevice()
        {
            if (_MessageThread != null)
            {
                // The AutoResetEvent stays set until the thread's WaitAny consumes it, so a stop
                // requested mid-drain is seen at the next wait.
                _StopEvent.Set();
                // Waits at most one second. The field is cleared whether or not the thread has
                // ended.
                _MessageThread.Join(1000);
                _MessageThread = null;
            }
        }

        /// <summary>
        /// Logs the input, then handles Start and Stop; other command types, such as Restore and
        /// Info, reach only the input event here.
        /// </summary>
        protected virtual void ExecuteDeviceCommand(ProductionLineCmdBase cmd)
        {
            FireDeviceCmdMsgProcessedEvent(Admin.EventMode.Input, cmd.Clone());
            switch (cmd.CommandType)
            {
                case ProductionLineCmdTypeEnum.Start:
                    _StartTimeStamp = DateTime.Now;
                    // Every Start gets a new batch ID, and Stop keeps the old one, so messages
                    // queued after a Stop still carry the ID of the last Start.
                    GenerateNewStartStopBatchID();
                    lock (_DeviceStateListSync)
                    {
                        _MonitoredDeviceState.EventQuantityStart.Value++;
                    }
                    break;
                case ProductionLineCmdTypeEnum.Stop:
                    lock (_DeviceStateListSync)
                    {
                        _MonitoredDeviceState.EventQuantityStop.Value++;
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Clears the line's own counters first, then each module's counters.
        /// </summary>
        public override void ClearCounters()
        {
            base.ClearCounters();
            foreach (PLModuleBase plMod in _Modules.Values)
                plMod.ClearCounters();
        }

        /// <summary>
        /// Uses the same lock as the Start and Stop increments; enum values outside the two cases
        /// change nothing.
        /// </summary>
        public void IncrementModuleKOCounter(ProductionLineKOCounterEnum counter)
        {
            lock (_DeviceStateListSync)
            {
                switch (counter)
                {
                    case ProductionLineKOCounterEnum.StartKO:
                        _MonitoredDeviceState.EventQuantityStartKO.Value++;
                        break;
                    case ProductionLineKOCounterEnum.StopKO:
                        _MonitoredDeviceState.EventQuantityStopKO.Value++;
                        break;
                }
            }
        }
    }
}
