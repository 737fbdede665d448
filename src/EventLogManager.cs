/*
 * One event log, set through SetEventLog, is shared by all callers. WriteEntry does nothing until
 * a log is set and swallows any exception from writing, so logging never fails the caller.
 */
using System.Diagnostics;
using System.Xml.Serialization;
using EVTAVAN.ARC.Engine;
using System.Dynamic;


namespace EVTAVAN.ARC.Engine
{
    public static class EventLogManager
    {
        static System.Diagnostics.EventLog _eventLog;

        public static void SetEventLog(System.Diagnostics.EventLog eventLog)
        {
            _eventLog = eventLog;
        }
        public static void WriteEntry(string message, System.Diagnostics.EventLogEntryType entryType)
        {
            if (_eventLog != null)
            {
                try
                {
                    _eventLog.WriteEntry(message, entryType);
                }
#pragma warning disable 168
                catch
#pragma warning restore 168
                {
                }
            }
        }
    }
}
