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
    public class PlayerSettings : ChannelConfiguration
    {
        public int ZoneNo { get; set; }

        public string ZoneName { get; set; }

        public int ChannelGroupId { get; set; }

        public long LastDistributionProjectId { get; set; }

        public DateTime LastUpdated { get; set; }

        public int MasterVolume { get; set; }

        public bool RemoteVolumeAllowed { get; set; }

        public bool RemotePauseAllowed { get; set; }

        public UserInterfaceType UserInterfaceMode { get; set; }

        public bool HasVideo { get; set; }

        public bool LayoutPresetEnabled { get; set; }

        public bool SecondaryPlaylistEnabled { get; set; }

        public bool InterruptEnabled { get; set; }

        public bool JukeboxEnabled { get; set; }

        public string JukeboxAllowedDays { get; set; }

        public string JukeboxAllowedHours { get; set; }

        public bool JukeboxSubmitPreviousOnChangeTrack { get; set; }

        public ZoneInteractivityLevel JukeboxInteractivity { get; set; }

        public int CheckForUpdatesInSeconds { get; set; }

        public string DefaultTickerMessage { get; set; }

        public int OsdLogoTimeOut { get; set; }

        public int OsdTrackInfoTimeOut { get; set; }

        public bool UseWebViewOffline { get; set; }

        public bool UseStreamOffline { get; set; }

        public int CueOutAdvert { get; set; }

        public int CueOutMusic { get; set; }

        public int PlayHistoryRetension { get; set; }

        public string PlaylistSourceTypes { get; set; }

        public string PlaylistSourceTriggers { get; set; }

        public string StreamingUrl { get; set; }

        public string AudioRenderer { get; set; }

        public int BassDeviceId { get; set; }

        public StereoChannel Balance { get; set; }

        public PlayerOutputMode VideoOutputMode { get; set; }

        public int ScreenIndex { get; set; }

        public int LocationX { get; set; }

        public int LocationY { get; set; }

        public bool ForceResolution { get; set; }

        public void Read()
        {
            throw new NotImplementedException();
        }

        public void Write()
        {
            throw new NotImplementedException();
        }

        public void Update(ChannelSettings settings)
        {
            throw new NotImplementedException();
        }
    }
}
