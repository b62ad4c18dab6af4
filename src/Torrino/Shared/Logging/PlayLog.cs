using System;
using System.IO;
using Torrino.Shared.Player;

namespace Torrino.Shared.Logging
{
    public class PlayLog
    {
        private static readonly object FileLock = new object();

        /// <summary>
        /// Appends one tab-separated line to PlayLog.log in the application folder: date, zone id,
        /// playlist source, track id, seconds of the day, source triggers and file name.
        /// </summary>
        public static void ToFile(string applicationPath, int zoneId, PlaylistSource playlistSource, string trackId, string secondsOfDay, string playlistSourceTriggers, string fileName)
        {
            var line = string.Join("\t", DateTime.Now.ToString("yyyy-MM-dd"), zoneId, playlistSource, trackId, secondsOfDay,
                playlistSourceTriggers, fileName);

            lock (FileLock)
            {
                File.AppendAllText(Path.Combine(applicationPath, "PlayLog.log"), line + Environment.NewLine);
            }
        }
    }
}
