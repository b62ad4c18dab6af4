using System;
using System.Collections.Generic;
using Torrino.Shared.Configuration;
using Torrino.Shared.Device;
using Torrino.Shared.Downloader;
using Torrino.Shared.EventArg;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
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

namespace Torrino.Shared.Database
{
    public class DownloadDatabase
    {
        public static string DatabasePathFile(string rootDirectory, int channelIndex)
        {
            throw new NotImplementedException();
        }

        public static bool Check0KDatabase(string applicationPath, int channelIndex)
        {
            throw new NotImplementedException();
        }

        public ZoneCore Zone { get; set; }

        public bool CheckforUpdate(bool force, string applicationPath, PlayerSettings channelSettings, DownloadConfiguration downloaderSettings, GeneralSettings generalSettings)
        {
            throw new NotImplementedException();
        }
    }
}
