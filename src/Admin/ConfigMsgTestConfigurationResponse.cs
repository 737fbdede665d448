/*
 * Admin reply that says whether a test-configuration command succeeded, with an error text
 * alongside.
 */
using System;


namespace EVTAVAN.ARC.Engine.Admin
{
    [Serializable]
    public class ConfigMsgTestConfigurationResponse : AdminMsgBase
    {
        #region ATTRIBUTES
        public bool Success = false;
        public string ErrorMessage;

        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Leaves Success false and AdminMsgType at its default, ARCDevicesState; only the
        /// two-argument constructor tags the reply TestConfigurationResponse.
        /// </summary>
        public ConfigMsgTestConfigurationResponse() { }

        public ConfigMsgTestConfigurationResponse(bool success, string errorMessage)
        {
            this.AdminMsgType          = AdminMsgEnum.TestConfigurationResponse;
            this.Success               = success;
            this.ErrorMessage          = errorMessage;
        }
        #endregion
    }

}
