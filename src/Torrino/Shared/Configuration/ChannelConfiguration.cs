using System;
using System.Collections.Generic;
using Torrino.Shared.Database;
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

namespace Torrino.Shared.Configuration
{
    public class ChannelConfiguration
    {
        public int Index { get; set; }

        public int ZoneId { get; set; }

        public int PlaylistGenerationMode { get; set; }

        public int ArtistCollisionDepth { get; set; }

        public int TrackCollisionDepth { get; set; }

        public bool EvenChristmas { get; set; }

        public bool FeaturedArtist { get; set; }

        public int FeaturedArtistMaxDepth { get; set; }

        public int InsertRatioAudio { get; set; }

        public CrossFade CrossFade { get; set; }

        public string RamDiskMediaPath { get; set; }

        public int BassChannelId { get; set; }
    }
}
