/*
 * Abstract base for admin commands. It holds the requesting user name and the AdminCmdEnum code,
 * both read-only to callers and assigned only by subclass constructors.
 */
using System;

namespace EVTAVAN.ARC.Engine.Admin
{
    [Serializable]
    public abstract class AdminCmdBase
    {
        #region ATTRIBUTES
        /// <summary>
        /// Stays null when a subclass uses the parameterless constructor.
        /// </summary>
        protected string        _userName;
        protected AdminCmdEnum _AdminCommand;

        public string UserName
        {
            get { return _userName; }
        }

        public AdminCmdEnum AdminCommand
        {
            get { return _AdminCommand; }
        }
        #endregion

        #region CONSTRUCTOR
        protected AdminCmdBase() { }

        protected AdminCmdBase(string userName)
        {
            this._userName = userName;
        }
        #endregion

    }
}
