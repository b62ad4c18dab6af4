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
    public class ChannelStatus
    {
        public string Name { get; set; }

        public int Index { get; set; }

        public PlayItemBase NowPlaying { get; set; }

        public PlayItemBase NextPlaying { get; set; }

        public PlayItemBase PreviousPlaying { get; set; }

        public string Playlist { get; set; }

        public int PlayIndex { get; set; }

        public int Volume { get; set; }

        public bool RemoteVolumeAllowed { get; set; }

        public bool RemotePauseAllowed { get; set; }

        public PlayerState PlayState { get; set; }

        public UserInterfaceType UiMode { get; set; }

        public int Requests { get; set; }
    }
}
