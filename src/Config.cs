/*
 * Test mode and developer mode are each switched on by a marker file beside the executing assembly
 * that holds any text; a missing, empty or unreadable file means off. The IO helpers read a whole
 * stream into memory in 10 KB chunks and turn the bytes into text with the default encoding. They
 * also build directory paths that always end in a backslash.
 */
using System;
using System.Text;

namespace EVTAVAN.ARC.Engine
{
    public class Config
    {
        public static bool IsTestMode()
        {
            return IO.File.ReadFileText(IO.Path.ApplicationPath() + "advtesting.txt") != "";
        }
        public static bool IsDeveloperMode()
        {
            return IO.File.ReadFileText(IO.Path.ApplicationPath() + "advdeveloper.txt") != "";
        }
    }

    public class IO
    {
        public class File
        {
            public static string ReadFileText(string strFilename)
            {
                // OpenRead lets others read the file but not write it, while ReadFileBinary below
                // opens with FileShare.ReadWrite.
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(strFilename);
                if (fileInfo.Exists)
                    return ReadFileText(fileInfo.OpenRead());
                else
                    return "";
            }
            public static string ReadFileText(System.IO.Stream stmIn)
            {
                byte[] bData = ReadFileBinary(stmIn);
                if (bData == null)
                    return "";
                else
                    return System.Text.Encoding.Default.GetString(bData);
            }
            public static byte[] ReadFileBinary(string strFilename)
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(strFilename);
                if (fileInfo.Exists)
                    return ReadFileBinary(fileInfo.Open(System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite));
                else
                    return null;
            }
            public static byte[] ReadFileBinary(System.IO.Stream stmIn)
            {
                // Chunks of 10240 bytes are copied until Read returns 0; a 25000-byte file takes
                // reads of 10240, 10240, 4520 and 0 bytes.
                byte[] batZIP = new byte[1024 * 10];
                int iSize = 0;
                System.IO.MemoryStream mem = new System.IO.MemoryStream();
                try
                {
                    do
                    {
                        iSize = stmIn.Read(batZIP, 0, batZIP.Length);
                        mem.Write(batZIP, 0, iSize);
                    } while (iSize > 0);
                    return mem.ToArray();
                }
                catch (Exception exp)
                {
                    // Any read failure yields null, which ReadFileText turns into an empty string.
                    return null;
                }
                finally
                {
                    // Both streams are closed here, so this method takes ownership of the stream
                    // passed in and closes it on success or failure.
                    mem.Close();
                    if (stmIn != null) stmIn.Close();
                }
            }
        }
        public class Path
        {
            [System.Diagnostics.DebuggerHidden]
            public static string ApplicationPath()
            {
                return BeautifyPath(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
            }
            [System.Diagnostics.DebuggerHidden]
            public static string BeautifyPath(string strPath)
            {
                // A trailing backslash is added only when missing: "bin" becomes "bin\", and
                // "bin\" is returned unchanged.
                if (strPath.EndsWith("\\"))
                    return strPath;
                else
                    return strPath + "\\";
            }
            public static string GetOrCreateSubDirectory(string strSubDirname)
            {
                // Creates the subdirectory under the application folder on first use and returns
                // its full path with a trailing backslash.
                System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(System.IO.Path.Combine(ApplicationPath(), strSubDirname));
                if (!dir.Exists)
                    dir.Create();
                return BeautifyPath(dir.FullName);
            }
        }
    }
}
