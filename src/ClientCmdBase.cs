/*
 * Base for serializable commands sent from a server to its client. Each command records its local
 * creation time in the constructor and exposes a type that subclasses set through the protected
 * field. Clone copies through ObjectCloner, and subclasses supply the monitoring text.
 */
using EVTAVAN.ARC.Engine.Admin;
using System;
using System.Linq;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Abstract class to request commands to Arc Client from his Arc Server
    /// </summary>
    [Serializable]
    public abstract class ClientCmdBase : IGetMonitoringMessage
    {
        protected ClientCmdTypeEnum _CommandType;
        public ClientCmdTypeEnum CommandType
        {
            get { return _CommandType; }
        }
        protected DateTime _TimeStamp;
        public DateTime TimeStamp
        {
            get { return _TimeStamp; }
        }

        public ClientCmdBase()
        {
            _TimeStamp = DateTime.Now;
        }


        public ClientCmdBase Clone()
        {
            return (ClientCmdBase)EVTAVAN.ARC.Engine.Utilities.ObjectCloner.Clone(this);
        }




        public abstract string GetMonitoringMessage();
    }
}
