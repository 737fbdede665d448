/*
 * Admin message that carries configuration text as a string. The one-argument constructor tags it
 * Configuration; the parameterless one leaves its type at the default.
 */
using System;


namespace EVTAVAN.ARC.Engine.Admin
{
    [Serializable]
    public class ARCStationConfigurationMsg : AdminMsgBase
    {
        #region ATTRIBUTES
        public string Configuration;

        #endregion

        #region CONSTRUCTOR
        public ARCStationConfigurationMsg() { }

        public ARCStationConfigurationMsg(string config)
        {
            this.AdminMsgType = AdminMsgEnum.Configuration;
            this.Configuration = config;
        }

        #endregion


 
    }

}
