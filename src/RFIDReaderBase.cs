using System;
using System.Threading;
using System.Diagnostics;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Base class for RFID readers. Used when implementing a new reader; its units come from
    /// CreateUnit and the driver carries out every command in ExecuteDeviceCommand.
    /// </summary>
    public abstract class RFIDReaderBase : Configuration.ConfigurablePlugin
    {
        protected DeviceStateEnum _DeviceState = DeviceStateEnum.Off;

        //Unit Collection
        protected ReaderUnitCollection _Units = new ReaderUnitCollection();

        /// <summary>
        /// A reader with built-in IO (RFIDReaderBultinIOBase) creates it in its constructor, since
        /// the configuration uses it right after the reader is created.
        /// </summary>
        protected BuiltInIOBase _BuiltInIO;

        protected Thread _MessageThread;

        //Message Queue
        protected SafeObjectQueue<RFIDReaderMsgBase> _MsgQueue;

        //Thread Stop Event
        protected AutoResetEvent _StopEvent = new AutoResetEvent(false);

        private Admin.ARCDeviceState _MonitoredDeviceState = new Admin.ARCDeviceState();

        #region Properties

        public RFIDReaderBase()
        {
            _PluginType = Configuration.PluginTypeEnum.Reader;
        }

        public DeviceStateEnum DeviceState
        {
            get { return _DeviceState; }
        }

        /// <summary>
        /// Collection of units of the reader, keyed by unit name.
        /// </summary>
        public ReaderUnitCollection Units
        {
            get { return _Units; }
        }

        public virtual bool HasBuiltInIO
        {
            get { return false; }
        }

        public BuiltInIOBase BuiltInIO
        {
            get { return _BuiltInIO; }
        }

        //Message Queue
        public SafeObjectQueue<RFIDReaderMsgBase> MsgQueue
        {
            get { return _MsgQueue; }
        }

        public event EventHandler<RFIDReaderMsgEventArgs> OnRFIDReaderMsg;

        internal sealed override Admin.ARCDeviceState MonitoredDeviceState
        {
            get { return _MonitoredDeviceState; }
        }
        #endregion

        public abstract void Initialize();

        public abstract ReaderUnitBase CreateUnit();

        /// <summary>
        /// Runs ExecuteCommand on a thread-pool thread; the callback calls EndInvoke so the
        /// delegate's resources are released, and logs an exception thrown by the command.
        /// </summary>
        public void AsyncExecuteCommand(RFIDReaderCmdBase cmd)
        {
            RFIDReaderAsyncExecuteCommand d = new RFIDReaderAsyncExecuteCommand(ExecuteCommand);
            d.BeginInvoke(cmd, new AsyncCallback(AsyncExecuteCommandCallback), d);
        }

        private static void AsyncExecuteCommandCallback(IAsyncResult ar)
        {
            RFIDReaderAsyncExecuteCommand d = (RFIDReaderAsyncExecuteCommand)ar.AsyncState;
            try
            {
                d.EndInvoke(ar);
            }
            catch (Exception excep)
            {
                EventLogManager.WriteEntry("RFIDReaderBase AsyncExecuteCommand Source : " + excep.Source
                    + " Message :" + excep.Message
                    + " Type :" + excep.GetType()
                    + " Trace :" + excep.StackTrace, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// All reader and unit messages go through the queue and are delivered by the message
        /// thread. Throws if the queue was never created by StartDevice.
        /// </summary>
        public void FireRFIDReaderMsg(RFIDReaderMsgBase msg)
        {
            _MsgQueue.Enqueue(msg);
        }

        /// <summary>
        /// Unit commands are recorded and counted on the named unit, then carried out by the
        /// driver; a driver failure counts as KO and is reported as a critical error of the unit.
        /// Commands for unknown units are dropped. Other commands go to the driver as they are.
        /// </summary>
        public void ExecuteCommand(RFIDReaderCmdBase cmd)
        {
            if (cmd.CommandType == RFIDReaderCmdTypeEnum.ReaderUnitCmd)
            {
                ReaderUnitCmdBase unitCmd = (ReaderUnitCmdBase)cmd;
                ReaderUnitBase unit;
                if (_Units.TryGetValue(unitCmd.UnitName, out unit))
                {
                    unit.MonitorCommand(unitCmd);
                    try
                    {
                        this.ExecuteDeviceCommand(cmd);
                        unit.CountCommand(unitCmd.UnitCmdType, true);
                    }
                    catch (Exception ex)
                    {
                        unit.CountCommand(unitCmd.UnitCmdType, false);
                        unit.AddMonitoringMessage(Admin.MonitoringMsgTypeEnum.CriticalError,
                            unitCmd.UnitCmdType.ToString() + " failed : " + ex.Message);
                    }
                }
            }
            else
            {
                FireDeviceCmdMsgProcessedEvent(Admin.EventMode.Input, cmd.Clone());
                this.ExecuteDeviceCommand(cmd);
            }
        }

        /// <summary>
        /// Carries out a command on the reader hardware.
        /// </summary>
        protected abstract void ExecuteDeviceCommand(RFIDReaderCmdBase cmd);

        #region Thread

        /// <summary>
        /// Worker loop. WaitAny returns 0 for the stop event, which ends the loop; index 1 means
        /// items were queued.
        /// </summary>
        private void MessageProcessor()
        {
            try
            {
                WaitHandle[] waitHandles = new WaitHandle[2] { _StopEvent, _MsgQueue.ItemQueuedEvent };
                while (WaitHandle.WaitAny(waitHandles) != 0)
                {
                    try
                    {
                        while (_MsgQueue.Count > 0)
                        {
                            RFIDReaderMsgBase msg = _MsgQueue.Dequeue();
                            if (msg.MessageType == RFIDReaderMsgTypeEnum.ReaderUnitMsg)
                            {
                                //let the unit monitor the message so the unit can track its statistics
                                ReaderUnitMsgBase unitMsg = (ReaderUnitMsgBase)msg;
                                ReaderUnitBase unit;
                                if (unitMsg.UnitMsgType != ReaderUnitMsgTypeEnum.Message && _Units.TryGetValue(unitMsg.UnitName, out unit))
                                    unit.MonitorMessage(unitMsg);
                            }
                            else if (msg.MessageType != RFIDReaderMsgTypeEnum.Message)
                            {
                                FireDeviceCmdMsgProcessedEvent(Admin.EventMode.Output, msg.Clone());
                            }
                            //propagate the msg to the upper layers
                            PropagateMessage(msg);
                        }
                        _MsgQueue.ItemQueuedEvent.Reset();
                        if (_MsgQueue.Count > 0)
                            _MsgQueue.ItemQueuedEvent.Set();
                    }
                    catch (Exception excep)
                    {
                        string log = "RFIDReaderBase MessageProcessor name : " + Name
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
                string log = "RFIDReaderBase MessageProcessor name : " + Name
                    + " Source : " + excep.Source
                    + " Message :" + excep.Message
                    + " Type :" + excep.GetType()
                    + " Trace :" + excep.StackTrace;
                EventLogManager.WriteEntry(log, EventLogEntryType.Error);
                AddMonitoringMessage(Admin.MonitoringMsgTypeEnum.CriticalError, log);
                Connected = false;
            }
        }

        /// <summary>
        /// Raises OnRFIDReaderMsg on the message thread; handlers run synchronously.
        /// </summary>
        internal void PropagateMessage(RFIDReaderMsgBase msg)
        {
            if (OnRFIDReaderMsg != null)
                OnRFIDReaderMsg(this, new RFIDReaderMsgEventArgs(msg));
        }
        #endregion

        #region Device Control
        /// <summary>
        /// The queue is created only once and only at runtime. The units are started once the
        /// message thread runs, so their first messages are delivered.
        /// </summary>
        public virtual void StartDevice()
        {
            if (_MsgQueue == null && Context.IsRuntime)
                _MsgQueue = SafeObjectQueueFactory.CreateQueue<RFIDReaderMsgBase>(Context.Config.UseDbQueues, Context.ARCId, FullName, Context.Config.dbQueuesCS);
            _MessageThread = new Thread(new ThreadStart(MessageProcessor));
            _MessageThread.Name = "RFID Reader Message processor thread. \"" + _Name + "\"";
            _MessageThread.Start();
            _DeviceState = DeviceStateEnum.On;
            foreach (ReaderUnitBase unit in _Units.Values)
                unit.StartUnit();
        }

        /// <summary>
        /// Stops the units, then signals the thread to stop and waits at most one second.
        /// </summary>
        public virtual void StopDevice()
        {
            foreach (ReaderUnitBase unit in _Units.Values)
                unit.StopUnit();
            if (_MessageThread != null)
            {
                _StopEvent.Set();
                _MessageThread.Join(1000);
                _MessageThread = null;
            }
            _DeviceState = DeviceStateEnum.Off;
        }
        #endregion

        /// <summary>
        /// Clears the reader counters, then each unit's, so one call resets the whole reader.
        /// </summary>
        public override void ClearCounters()
        {
            base.ClearCounters();
            foreach (ReaderUnitBase unit in _Units.Values)
                unit.ClearCounters();
        }
    }
}
