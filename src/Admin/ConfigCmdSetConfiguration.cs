/*
 * Admin command that carries configuration text to apply; both constructors fix its code to
 * SetConfiguration.
 */
using System;

namespace EVTAVAN.ARC.Engine.Admin
{
    [Serializable]
    public class ConfigCmdSetConfiguration : AdminCmdBase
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
        public ConfigCmdSetConfiguration()
        {
            _AdminCommand = AdminCmdEnum.SetConfiguration;
        }

        public ConfigCmdSetConfiguration(string userName, string configuration)
            : base(userName)
        {
            _AdminCommand = AdminCmdEnum.SetConfiguration;
            this._Configuration = configuration;
        }
        #endregion
    }
}
