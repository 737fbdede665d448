/*
 * Static logger that appends timestamped lines to a dated text file built from a folder, a base
 * name and an optional distinction suffix. The full file name is built lazily, cached, and rebuilt
 * only after a setter clears it. Writes and truncation share one lock, so lines from different
 * threads are not interleaved. Failures in creating the folder, writing or emptying are rethrown
 * as ArcException carrying the original message.
 */
using System;
using System.Text;
using System.Globalization;
using System.IO;

namespace EVTAVAN.ARC.Engine
{
    /// <summary>
    /// Static Log Object
    /// </summary>
    public static class Log
    {
        public static string FilePath
        { 
            set
            {
                _FilePath = value;
                // Clearing the cached name makes the next FileNameFull read rebuild it with the
                // new folder.
                _FileNameFull = String.Empty;
            }
        }

        public static string FileNameDistinction
        {
            set
            {
                _FileNameDistinction = value;
                _FileNameFull = String.Empty;
            }
        }

        public static string FileNameFull
        {
            get
            {
                // Only a setter clears the cache, so the date in the name is fixed when it is
                // first built and stays the same across midnight until a setter runs.
                if (String.IsNullOrEmpty(_FileNameFull))
                {
                    _FileNameFull = BuildFileNameFull();
                }

                return _FileNameFull;
            }
        }

        public static void LogToFile(string processIdentifier, string message, LogMessageType messageType)
        {
            AppendToLogFile(FormatMessage(processIdentifier, message, messageType));
        }

        public static void EmptyTodaysLogFile()
        {
            EmptyLogFile();
        }

        /* Methods and attributes which support the class's functions */
        private static string BuildFileNameFull()
        {
            StringBuilder completeFilename = new StringBuilder();
            completeFilename.Append(_FilePath);

            // The directory part of the base name goes after the folder; with the defaults this
            // gives C:\temp then \Log.
            string directory = Path.GetDirectoryName(_FileNameBase);

            if (!String.IsNullOrEmpty(directory))
            {
                completeFilename.Append(directory);
            }

            // The separator is always appended, so the defaults give C:\temp\Log\ followed by the
            // formatted name.
            completeFilename.Append(Path.DirectorySeparatorChar);

            string filename = BuildFileNameFormatted();
            completeFilename.Append(filename);

            return completeFilename.ToString();
        }
          
 

        private static string BuildFileNameFormatted()
        {
            string Year = DateTime.Today.ToString("yyMMdd");
            string filename = Path.GetFileNameWithoutExtension(_FileNameBase);
            string extension = Path.GetExtension(_FileNameBase);

            string name;

            if (!String.IsNullOrEmpty(_FileNameDistinction))
            {
                // With base RFID.txt and distinction A this yields yyMMdd_RFID_A.txt, the
                // distinction going before the extension.
                name = String.Format(CultureInfo.InvariantCulture, "{0}_{1}_{2}{3}", Year, filename, _FileNameDistinction, extension);
            }
            else
            {
                name = String.Format(CultureInfo.InvariantCulture, "{0}_{1}{2}", Year, filename, extension);
            }

            return name;
        }

        private static void CheckFilePath()
        {
            // Creates the log folder on every append if it is missing, so it can be deleted while
            // the process runs.
            string folder = Path.GetDirectoryName(FileNameFull);

            if (!Directory.Exists(folder))
            {
                try
                {
                    Directory.CreateDirectory(folder);
                }
                catch (Exception e)
                {
                    throw new ArcException(String.Format(CultureInfo.InvariantCulture, "[Log] : Cannot create Directory '{0}'. {1} ", folder, e.Message));
                }
            }
        }

        private static string FormatMessage(string processIdentifier, string message, LogMessageType messageType)
        {
            // Each line is time of day, message type in brackets, process id and message,
            // separated by tabs and ended by a newline.
            string formattedMessage = String.Format(CultureInfo.InvariantCulture, "{0} [{1}] \t{2} \t: {3}\n", DateTime.Now.ToString("HH:mm:ss"), messageType.ToString(), processIdentifier, message);

            return formattedMessage;
        }

        private static void AppendToLogFile(string text)
        {
            lock (_SyncObject)
            { 
                // The folder check is inside the lock so it and the append run as one step per
                // thread.
                CheckFilePath();

                try
                {
                    File.AppendAllText(FileNameFull, text);
                }
                catch (Exception e)
                {
                    throw new ArcException(String.Format(CultureInfo.InvariantCulture, "Log: could not write to file {0}: {1}", FileNameFull, e.Message));
                }
            }
        }

        private static void EmptyLogFile()
        {
            lock (_SyncObject)
            {
                try
                {
                    // Files of two bytes or less, and missing files, are left alone; larger ones
                    // are replaced by a single marker line.
                    if ((File.Exists(FileNameFull)) && (new FileInfo(FileNameFull).Length > 2))
                    {
                        File.WriteAllText(FileNameFull, "Previous content erased\n");
                    }
                }
                catch (Exception e)
                {
                    throw new ArcException(String.Format(CultureInfo.InvariantCulture, "Log: could empty file {0}: {1}", FileNameFull, e.Message));
                }
            }
        }

        private static object _SyncObject = new object();

        // component default values
        private static string _FilePath = @"C:\temp";
        private static string _FileNameBase = @"\Log\RFID.txt";

        // LogFile values
        private static string _FileNameDistinction = String.Empty;
        private static string _FileNameFull = String.Empty;
    }
}
