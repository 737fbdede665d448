using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    /// <summary>
    /// EventLogManager on Mono's local event log: MONO_EVENTLOG_TYPE=local:&lt;folder&gt; keeps the
    /// log in files under that folder. Mono reads the variable when an EventLog is used, so the
    /// test sets it for its own run.
    /// </summary>
    public class EventLogTests
    {
        [Fact]
        public void WriteEntryLandsInTheEventLogGivenBySetEventLog()
        {
            string folder = Path.Combine(Path.GetTempPath(), "arc-log-" + Guid.NewGuid().ToString("N"));
            string previous = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE");
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + folder);
            string message = "Camera 2d Workerthread test " + Guid.NewGuid();
            try
            {
                using (EventLog log = new EventLog("ARCEngine", ".", "ARCEngineTests"))
                {
                    EventLogManager.SetEventLog(log);
                    EventLogManager.WriteEntry(message, EventLogEntryType.Warning);
                    EventLogManager.SetEventLog(null);

                    EventLogEntry entry = log.Entries.Cast<EventLogEntry>().Single(e => e.Message == message);
                    Assert.Equal(EventLogEntryType.Warning, entry.EntryType);
                    Assert.Equal("ARCEngineTests", entry.Source);
                }
            }
            finally
            {
                EventLogManager.SetEventLog(null);
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", previous);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void WriteEntryDropsWhatTheEventLogRefuses()
        {
            // An EventLog without a source refuses every write.
            using (EventLog log = new EventLog())
            {
                try
                {
                    EventLogManager.SetEventLog(log);
                    EventLogManager.WriteEntry("dropped", EventLogEntryType.Error);
                }
                finally
                {
                    EventLogManager.SetEventLog(null);
                }
            }
        }
    }
}
