/*
 * Event arguments that wrap one ARCEventStateMsg, set once in the constructor and exposed
 * read-only.
 */
using System;

namespace EVTAVAN.ARC.Engine.Admin
{
    public class DeviceCmdMsgProcessedEventArgs : EventArgs
    {
        private ARCEventStateMsg _Message;
        public ARCEventStateMsg Message
        {
            get { return _Message; }
        }

        public DeviceCmdMsgProcessedEventArgs(ARCEventStateMsg message)
        {
            this._Message = message;
        }
    }
}
