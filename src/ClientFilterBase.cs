/*
 * Filters sit between a client and its traffic, and commands and messages move through them in
 * opposite directions. A command enters at ProcessCommand and moves forward through PublishCommand
 * to the next filter; the last filter calls Client.PropagateCmd. A device message enters at
 * ProcessMessage and moves backward through PublishMessage to the previous filter; the first
 * filter calls Client.PropagateMessage. The base ProcessCommand and ProcessMessage only record
 * monitoring data, so an override must call the matching Publish method for anything to move on.
 */
namespace EVTAVAN.ARC.Engine
{
    public abstract class ClientFilterBase : FilterPlugin
    {
        public abstract void Initialize();

        public ClientBase Client
        {
            // The parent plugin must be a ClientBase, otherwise this cast throws
            // InvalidCastException.
            get { return (ClientBase)_ParentPlugin; }
        }

        public virtual void ProcessCommand(ClientCmdBase cmd)
        {
            FireDeviceCmdMsgProcessedEvent(EVTAVAN.ARC.Engine.Admin.EventMode.Input, cmd.Clone());
        }
        protected void PublishCommand(ClientCmdBase cmd)
        {
            FireDeviceCmdMsgProcessedEvent(EVTAVAN.ARC.Engine.Admin.EventMode.Output, cmd.Clone());
            if (NextFilter != null)
            {
                (NextFilter as ClientFilterBase).ProcessCommand(cmd);
            }
            else
            {
                Client.PropagateCmd(cmd);
            }
        }

        public virtual void ProcessMessage(SubscribaleDeviceMsg msg)
        {
            FireDeviceCmdMsgProcessedEvent(EVTAVAN.ARC.Engine.Admin.EventMode.Input, msg.Clone());
            if (msg is ReaderUnitMsgTagRead)
            {
                lock (_DeviceStateListSync)
                {
                    // Only tag-read messages are counted, and the lock serialises each update of
                    // the shared counter.
                    _MonitoredDeviceState.EventQuantityDataIn.Value++;
                }
            }
        }
        protected void PublishMessage(SubscribaleDeviceMsg msg)
        {
            FireDeviceCmdMsgProcessedEvent(EVTAVAN.ARC.Engine.Admin.EventMode.Output, msg.Clone());
            if (msg is ReaderUnitMsgTagRead)
            {
                lock (_DeviceStateListSync)
                {
                    _MonitoredDeviceState.EventQuantityDataOut.Value++;
                }
            }
            if (PrevFilter != null)
            {
                (PrevFilter as ClientFilterBase).ProcessMessage(msg);
            }
            else
            {
                Client.PropagateMessage(msg);
            }
        }

        private Admin.ARCDeviceStateFilter _MonitoredDeviceState = new Admin.ARCDeviceStateFilter();
        internal sealed override Admin.ARCDeviceState MonitoredDeviceState
        {
            get { return _MonitoredDeviceState; }
        }

        public ClientFilterBase()
        {
            _PluginType = EVTAVAN.ARC.Engine.Configuration.PluginTypeEnum.ClientFilter;
        }
    }
}
