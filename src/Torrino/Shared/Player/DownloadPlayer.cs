using System;
using System.Collections.Generic;
using Torrino.Shared.Configuration;
using Torrino.Shared.Database;
using Torrino.Shared.Device;
using Torrino.Shared.Downloader;
using Torrino.Shared.EventArg;
using Torrino.Shared.Logging;
using Torrino.Shared.Player.App;
using Torrino.Shared.Player.Command;
using Torrino.Shared.Server;
using Torrino.Shared.Utilities;
using Torrino.Shared.Video;
using Torrino.Shared.Models.Common;
using Torrino.Shared.Models.Ui;
using Torrino.Shared.Web;
using Torrino.Shared.Web.Api;
using Torrino.Shared.Discover;

namespace Torrino.Shared.Player
{
    public static class DownloadPlayer
    {
        public static string ApplicationName { get; set; }

        public static GeneralSettings GeneralSettings { get; set; }

        public static DownloadConfiguration DownloaderSettings { get; set; }

        public static bool ModeShutdownApp { get; set; }

        public static bool ModeShutdownByUser { get; set; }

        public static bool IsRunning { get; set; }

        public static Skin Skin { get; set; }

        public static List<SharedPlayerChannel> Channels { get; set; }

        public static int TotalChannels { get; set; }

        public static SharedDownloader Downloader { get; set; }

        public static SharedServer Server { get; set; }

        public static SupportedPlatforms Platform { get; set; }

        public static void SaveSettings(int channelIndex)
        {
            throw new NotImplementedException();
        }

        public static void OpenDefaultBrowser()
        {
            throw new NotImplementedException();
        }
    }
}
