/*
 * Abstract base for admin messages that holds only the AdminMsgEnum type, which subclasses assign
 * in their constructors; unlike AdminCmdBase's command, it has a public setter.
 */
using System;

namespace EVTAVAN.ARC.Engine.Admin
{
    [Serializable]
    public abstract class AdminMsgBase
    {
        #region ATTRIBUTES
        protected AdminMsgEnum _AdminMsgType;

        public AdminMsgEnum AdminMsgType
        {
            get { return _AdminMsgType; }
            set { _AdminMsgType = value;  }
        }

        #endregion

        #region CONSTRUCTOR
        protected AdminMsgBase() { }

        #endregion

    }
}
