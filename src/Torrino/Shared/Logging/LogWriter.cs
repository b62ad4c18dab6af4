using System;
using System.IO;

namespace Torrino.Shared.Logging
{
    /// <summary>
    /// Writes each line at or below the set level to the log file and raises LogChangedEvent for it.
    /// </summary>
    public static class LogWriter
    {
        private static readonly object FileLock = new object();

        public static event EventHandler<LogEventArgs> LogChangedEvent;

        /// <summary>
        /// The most detailed level that is written; lower levels are more severe.
        /// </summary>
        public static LogMode Level { get; set; } = LogMode.Information;

        public static string LogFile { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DownloadPlayer.log");

        public static void WriteLine(int channelIndex, string message, LogMode mode, SourceThread thread)
        {
            Write("[Zone " + channelIndex + "] " + message, message, mode, thread);
        }

        public static void WriteLine(string message, LogMode mode, SourceThread thread)
        {
            Write(message, message, mode, thread);
        }

        private static void Write(string line, string message, LogMode mode, SourceThread thread)
        {
            if (mode > Level) return;
            try
            {
                lock (FileLock)
                {
                    File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + mode + " " + thread + " " + line + Environment.NewLine);
                }
            }
            catch (IOException)
            {
                // A log file that can't be written must not stop the player.
            }
            LogChangedEvent?.Invoke(null, new LogEventArgs(thread, message));
        }
    }
}
