using System;
using System.Collections.Generic;
using System.Diagnostics;
using Torrino.Shared.Configuration;
using Torrino.Shared.Logging;
using Torrino.Shared.Models.Common;
using Torrino.Shared.Player.App;
using Torrino.Shared.Server;

namespace Torrino.Shared.Player
{
    /// <summary>
    /// The application state every part reads. The Windows program creates the parts and hands
    /// them in through the setters.
    /// </summary>
    public static class DownloadPlayer
    {
        /// <summary>
        /// Also the service name and its event-log source (ProjectInstaller's ServiceName).
        /// </summary>
        public static string ApplicationName { get; } = "Download Player";

        public static GeneralSettings GeneralSettings { get; set; }

        public static DownloadConfiguration DownloaderSettings { get; set; }

        public static bool ModeShutdownApp { get; set; }

        public static bool ModeShutdownByUser { get; set; }

        public static bool IsRunning { get; set; }

        public static Skin Skin { get; } = new Skin();

        /// <summary>
        /// Index 0 is the platform-wide entry and holds no player (null); the zones are 1..N.
        /// </summary>
        public static List<SharedPlayerChannel> Channels { get; set; }

        /// <summary>
        /// The zones plus the platform-wide entry at index 0.
        /// </summary>
        public static int TotalChannels => Channels.Count;

        public static SharedDownloader Downloader { get; set; }

        public static SharedServer Server { get; set; }

        public static SupportedPlatforms Platform { get; } = SupportedPlatforms.Windows;

        /// <summary>
        /// 0 saves the general and the downloader settings, 1..N that zone's settings.
        /// </summary>
        public static void SaveSettings(int channelIndex)
        {
            if (channelIndex == 0)
            {
                GeneralSettings.Write();
                DownloaderSettings.Write();
            }
            else
            {
                Channels[channelIndex].Settings.Write();
            }
        }

        /// <summary>
        /// Opens the local web interface, http://HttpIp:HttpPort, in the default browser. Mono on
        /// Linux does not open a URL given to Process.Start, so there xdg-open is asked.
        /// </summary>
        public static void OpenDefaultBrowser()
        {
            try
            {
                var url = "http://" + GeneralSettings.HttpIp + ":" + GeneralSettings.HttpPort;
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    Process.Start("xdg-open", url);
                else
                    Process.Start(url);
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine("OpenDefaultBrowser " + exception.Message, LogMode.Error, SourceThread.Ui);
            }
        }
    }
}
