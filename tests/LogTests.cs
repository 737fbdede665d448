/*
 * Writes one warning through the static Log into a temporary folder and checks the day's file
 * name. It also checks the line format: time, [Warning], a tab, the source, a tab, a colon, the
 * message and a newline. EmptyTodaysLogFile must leave a single marker line.
 */
using System;
using System.IO;
using Xunit;

namespace EVTAVAN.ARC.Engine.Tests
{
    // Log is static and process-wide: run these alone.
    [CollectionDefinition("LogFilePath", DisableParallelization = true)]
    public class LogFilePathCollection
    {
    }

    [Collection("LogFilePath")]
    public class LogTests
    {
        [Fact]
        public void WritesAFormattedLineIntoTheDaysFileAndEmptiesIt()
        {
            string folder = Path.Combine(Path.GetTempPath(), "arc-log-" + Guid.NewGuid().ToString("N"));
            try
            {
                Log.FilePath = Path.Combine(folder, "logs");

                Log.LogToFile("Station1", "door open", LogMessageType.Warning);

                string file = Log.FileNameFull;
                Assert.StartsWith(folder, file);
                // The file name must carry today's date in yyMMdd form.
                Assert.Contains(DateTime.Today.ToString("yyMMdd"), Path.GetFileName(file));
                Assert.Matches(@"^\d\d:\d\d:\d\d \[Warning\] \tStation1 \t: door open\n$", File.ReadAllText(file));

                Log.EmptyTodaysLogFile();

                Assert.Equal("Previous content erased\n", File.ReadAllText(file));
            }
            finally
            {
                // FilePath is put back to a fixed folder so later Log users do not write into the
                // folder deleted below.
                Log.FilePath = @"C:\temp";
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
