/*
 * Appends debug text to a per-run log file under C:\Temp. Each call opens, appends to and closes
 * the file, and the format calls go through the plain writers.
 */
using System;
using System.IO;

namespace TELSALIA.GUI.Viewer.DeveloperTools
{
    internal static class DeveloperLog
    {
        static DeveloperLog()
        {
            LogFile = "C:\\Temp\\Viewer.log";
            // This replaces the value set just above. The timestamp is taken once, when the class
            // is first used, so a whole run writes to one file.
            LogFile = "C:\\Temp\\Viewer" + DateTime.Now.ToString("_yyMMdd-hhmmss") + ".log";
        }

        private static string LogFile { get; }

        internal static void Write(string content)
        {
            File.AppendAllText(LogFile, content);
        }

        internal static void WriteLine()
        {
            File.AppendAllText(LogFile, Environment.NewLine);
        }

        internal static void WriteLine(string content)
        {
            File.AppendAllText(LogFile, content + Environment.NewLine);
        }

        internal static void Format(string format, params object[] args)
        {
            Write(string.Format(format, args));
        }

        internal static void FormatLine(string format, params object[] args)
        {
            WriteLine(string.Format(format, args));
        }
    }
}
