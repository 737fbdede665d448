/*
 * Admin command that carries configuration text to test; both constructors fix its code to
 * TestConfiguration.
 */
using System;

namespace EVTAVAN.ARC.Engine.Admin
{
    [Serializable]
    public class ConfigCmdTestConfiguration : AdminCmdBase
    {
        #region ATTRIBUTES
        /// <summary>
        /// Set only by the two-argument constructor; after the parameterless one it stays null, as
        /// does the user name.
        /// </summary>
        private string _Configuration;
        public string Configuration
        {
            get { return _Configuration; }
        }
        #endregion

        #region CONSTRUCTOR
        public ConfigCmdTestConfiguration()
        {
            _AdminCommand = AdminCmdEnum.TestConfiguration;
        }

        public ConfigCmdTestConfiguration(string userName, string configuration)
            : base(userName)
        {
            _AdminCommand = AdminCmdEnum.TestConfiguration;
            this._Configuration = configuration;
        }
        #endregion
    }
}
