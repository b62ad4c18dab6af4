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

namespace Torrino.Shared.Player
{
    public class PlaylistBase
    {
        public string RootDirectory { get; set; }

        public int PlayIndex { get; set; }

        public List<PlayItem> Items { get; set; }

        public List<TrackInfo> DownloadItems { get; set; }

        public string[] ExceptionsList { get; set; }

        public string[] FavoritesList { get; set; }

        public int TotalTimeFromPlaylist { get; set; }

        public int TotalCount { get; set; }

        public int ProfileId { get; set; }

        public int PlayOrderId { get; set; }

        public ProfileType ProfileTypeId { get; set; }

        public PlaylistQueryType SelectionType { get; set; }

        public string ShortName { get; set; }

        public bool LicenceKeyDisabled { get; set; }

        public int OverrideIndex { get; set; }

        public bool DailyPlaylist { get; set; }

        public bool ShufflePlaylist { get; set; }

        public bool RepeatPlaylist { get; set; }
    }
}
