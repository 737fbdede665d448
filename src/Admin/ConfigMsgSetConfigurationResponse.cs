/*
 * Admin reply that says whether a set-configuration command succeeded, with an error text
 * alongside.
 */
using System;


namespace EVTAVAN.ARC.Engine.Admin
{
    [Serializable]
    public class ConfigMsgSetConfigurationResponse : AdminMsgBase
    {
        #region ATTRIBUTES
        public bool Success = false;
        public string ErrorMessage;

        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Leaves Success false and AdminMsgType at its default, ARCDevicesState; only the
        /// two-argument constructor tags the reply SetConfigurationResponse.
        /// </summary>
        public ConfigMsgSetConfigurationResponse() { }

        public ConfigMsgSetConfigurationResponse(bool success, string errorMessage)
        {
            this.AdminMsgType          = AdminMsgEnum.SetConfigurationResponse;
            this.Success               = success;
            this.ErrorMessage          = errorMessage;
        }
        #endregion
    }

}
