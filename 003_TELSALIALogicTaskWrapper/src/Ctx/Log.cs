using System;
using System.IO;

namespace CtxLog
{
    /// <summary>
    /// The wrapper's log: one line per entry, appended to TaskWrapper.log in Directory. Directory is
    /// the log directory the engine was opened with (ManagedTask.Initialize sets it); before that,
    /// or when none was given, the log goes to the temp directory. A failure to write is dropped,
    /// so logging never throws into the caller.
    /// </summary>
    public static class Log
    {
        public enum Level
        {
            LOG_ERROR,
            LOG_WARNING,
        }

        private static readonly object sync = new object();

        public static string Directory { get; set; }

        private static string FileName
        {
            get { return Path.Combine(string.IsNullOrEmpty(Directory) ? Path.GetTempPath() : Directory, "TaskWrapper.log"); }
        }

        public static void WriteLine(Level level, string text)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}{3}", DateTime.Now, level, text, Environment.NewLine);
            lock (sync)
            {
                try
                {
                    System.IO.Directory.CreateDirectory(Path.GetDirectoryName(FileName));
                    System.IO.File.AppendAllText(FileName, line);
                }
                catch (Exception)
                {
                }
            }
        }

        public static void LogException(Exception ex)
        {
            WriteLine(Level.LOG_ERROR, ex.ToString());
        }
    }
}
