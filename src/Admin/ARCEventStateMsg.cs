/*
 * Serializable event record that names the plugin which raised an event by type and name, says
 * whether the event is input or output, and carries the monitoring message.
 */
using System;
using EVTAVAN.ARC.Engine.Configuration;

namespace EVTAVAN.ARC.Engine.Admin
{
    #region ARCEventStateMsg
    [Serializable]
    public class ARCEventStateMsg
    {

        #region ATTRIBUTES
        public PluginTypeEnum Type;
        public string         Name;
        public EventMode      Mode;
        /// <summary>
        /// Msg is typed by interface, so binary serialization needs the concrete object behind it
        /// to be serializable too.
        /// </summary>
        public IGetMonitoringMessage Msg;
        #endregion



        #region CONSTRUCTOR
        public ARCEventStateMsg() { }
        public ARCEventStateMsg(PluginTypeEnum type, string name, EventMode mode, IGetMonitoringMessage msg)
        {
            this.Type = type;
            this.Name = name;
            this.Mode = mode;
            this.Msg = msg;
        }
        #endregion
    }
    #endregion
}
