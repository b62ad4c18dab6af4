/*
 * Holds one zone's settings and moves them between its properties and the zone's cfg file through
 * KeyValueConfiguration. The Keys table pairs each stored attribute with a property path. Read and
 * Write load or save that whole table at FilePath. Update takes values from a ChannelSettings and
 * applies them through the same table. Properties with no entry in Keys, such as ZoneNo, live only
 * in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Torrino.Shared.Discover;
using Torrino.Shared.Models.Ui;
using Torrino.Shared.Player;
using Torrino.Shared.Video;

namespace Torrino.Shared.Configuration
{
    /// <summary>
    /// A zone's settings, kept in zone&lt;Index&gt;.cfg in the application folder
    /// (DownloadPlayer.GeneralSettings.ApplicationPath).
    /// </summary>
    public class PlayerSettings : ChannelConfiguration
    {
        /// <summary>
        /// Each entry pairs an attribute with a property name, or with a dotted path into a nested
        /// object: Crossfadeduration maps to CrossFade.Duration. Load, Save and Apply all take this
        /// table, so a property added without an entry is never read, written or updated. Using
        /// nameof keeps each entry in step with a renamed property.
        /// </summary>
        internal static readonly Dictionary<ConfigurationAttribute, string> Keys = new Dictionary<ConfigurationAttribute, string>
        {
            { ConfigurationAttribute.Channelid, nameof(ZoneId) },
            { ConfigurationAttribute.Name, nameof(ZoneName) },
            { ConfigurationAttribute.Lastgroup, nameof(ChannelGroupId) },
            { ConfigurationAttribute.Distributionid, nameof(LastDistributionProjectId) },
            { ConfigurationAttribute.Lastupdated, nameof(LastUpdated) },
            { ConfigurationAttribute.Mastervolume, nameof(MasterVolume) },
            { ConfigurationAttribute.Remotevolumeallowed, nameof(RemoteVolumeAllowed) },
            { ConfigurationAttribute.Remotepauseallowed, nameof(RemotePauseAllowed) },
            { ConfigurationAttribute.Userinterfacemode, nameof(UserInterfaceMode) },
            { ConfigurationAttribute.Audiorenderer, nameof(AudioRenderer) },
            { ConfigurationAttribute.Bassdevice, nameof(BassDeviceId) },
            { ConfigurationAttribute.Basschannel, nameof(BassChannelId) },
            { ConfigurationAttribute.Balance, nameof(Balance) },
            { ConfigurationAttribute.Crossfadeduration, nameof(CrossFade) + "." + nameof(CrossFade.Duration) },
            { ConfigurationAttribute.Ramdiskpath, nameof(RamDiskMediaPath) },
            { ConfigurationAttribute.Checkforupdatesinseconds, nameof(CheckForUpdatesInSeconds) },
            { ConfigurationAttribute.Playlistgeneratormode, nameof(PlaylistGenerationMode) },
            { ConfigurationAttribute.Artistcollision, nameof(ArtistCollisionDepth) },
            { ConfigurationAttribute.Trackcollision, nameof(TrackCollisionDepth) },
            { ConfigurationAttribute.Evenchristmas, nameof(EvenChristmas) },
            { ConfigurationAttribute.Featuredartist, nameof(FeaturedArtist) },
            { ConfigurationAttribute.Featuredartistmaxdepth, nameof(FeaturedArtistMaxDepth) },
            { ConfigurationAttribute.Insertaudioratio, nameof(InsertRatioAudio) },
            { ConfigurationAttribute.CueOutAdvert, nameof(CueOutAdvert) },
            { ConfigurationAttribute.CueOutMusic, nameof(CueOutMusic) },
            { ConfigurationAttribute.Playlistsourcetypes, nameof(PlaylistSourceTypes) },
            { ConfigurationAttribute.Playlistsourcetriggers, nameof(PlaylistSourceTriggers) },
            { ConfigurationAttribute.StreamingUrl, nameof(StreamingUrl) },
            { ConfigurationAttribute.UseStreamOffline, nameof(UseStreamOffline) },
            { ConfigurationAttribute.UseWebViewOffline, nameof(UseWebViewOffline) },
            { ConfigurationAttribute.Interruptenabled, nameof(InterruptEnabled) },
            { ConfigurationAttribute.Jukeboxenabled, nameof(JukeboxEnabled) },
            { ConfigurationAttribute.Jukeboxalloweddays, nameof(JukeboxAllowedDays) },
            { ConfigurationAttribute.Jukeboxallowedhours, nameof(JukeboxAllowedHours) },
            { ConfigurationAttribute.Jukeboxprevious, nameof(JukeboxSubmitPreviousOnChangeTrack) },
            { ConfigurationAttribute.Interactive, nameof(JukeboxInteractivity) },
            { ConfigurationAttribute.Hasvideo, nameof(HasVideo) },
            { ConfigurationAttribute.Videooutputmode, nameof(VideoOutputMode) },
            { ConfigurationAttribute.Screenindex, nameof(ScreenIndex) },
            { ConfigurationAttribute.Locationx, nameof(LocationX) },
            { ConfigurationAttribute.Locaationy, nameof(LocationY) },
            { ConfigurationAttribute.Forceresolution, nameof(ForceResolution) },
            { ConfigurationAttribute.Layoutpresetenabled, nameof(LayoutPresetEnabled) },
            { ConfigurationAttribute.Mixvideo, nameof(SecondaryPlaylistEnabled) },
            { ConfigurationAttribute.Defaulttickermessage, nameof(DefaultTickerMessage) },
            { ConfigurationAttribute.Displayosdlogoinseconds, nameof(OsdLogoTimeOut) },
            { ConfigurationAttribute.Displayosdinseconds, nameof(OsdTrackInfoTimeOut) }
        };

        /// <summary>
        /// Has no entry in Keys, so Read, Write and Update leave it untouched.
        /// </summary>
        public int ZoneNo { get; set; }

        public string ZoneName { get; set; } = "";

        /// <summary>
        /// Stored under the Lastgroup attribute.
        /// </summary>
        public int ChannelGroupId { get; set; }

        /// <summary>
        /// Stored under the Distributionid attribute.
        /// </summary>
        public long LastDistributionProjectId { get; set; }

        /// <summary>
        /// DownloadDatabase.CheckforUpdate skips the download while the service's LastUpdated,
        /// converted to UTC, is not later than this value and data.db exists.
        /// </summary>
        public DateTime LastUpdated { get; set; }

        /// <summary>
        /// Starts at 100 on a new object.
        /// </summary>
        public int MasterVolume { get; set; } = 100;

        public bool RemoteVolumeAllowed { get; set; } = true;

        public bool RemotePauseAllowed { get; set; } = true;

        public UserInterfaceType UserInterfaceMode { get; set; }

        public bool HasVideo { get; set; }

        public bool LayoutPresetEnabled { get; set; }

        /// <summary>
        /// Stored under the Mixvideo attribute, not one named after it.
        /// </summary>
        public bool SecondaryPlaylistEnabled { get; set; }

        public bool InterruptEnabled { get; set; }

        public bool JukeboxEnabled { get; set; }

        public string JukeboxAllowedDays { get; set; } = "";

        public string JukeboxAllowedHours { get; set; } = "";

        public bool JukeboxSubmitPreviousOnChangeTrack { get; set; }

        /// <summary>
        /// Stored under the Interactive attribute.
        /// </summary>
        public ZoneInteractivityLevel JukeboxInteractivity { get; set; }

        /// <summary>
        /// Starts at 300 seconds, which is five minutes.
        /// </summary>
        public int CheckForUpdatesInSeconds { get; set; } = 300;

        public string DefaultTickerMessage { get; set; } = "";

        /// <summary>
        /// Stored under Displayosdlogoinseconds, while OsdTrackInfoTimeOut below uses
        /// Displayosdinseconds.
        /// </summary>
        public int OsdLogoTimeOut { get; set; }

        public int OsdTrackInfoTimeOut { get; set; }

        public bool UseWebViewOffline { get; set; }

        public bool UseStreamOffline { get; set; }

        public int CueOutAdvert { get; set; }

        public int CueOutMusic { get; set; }

        /// <summary>
        /// No settings key fits it, so it is not stored.
        /// </summary>
        public int PlayHistoryRetension { get; set; }

        public string PlaylistSourceTypes { get; set; } = "";

        public string PlaylistSourceTriggers { get; set; } = "";

        public string StreamingUrl { get; set; } = "";

        /// <summary>
        /// Starts as "Bass", and BassDeviceId starts at 1.
        /// </summary>
        public string AudioRenderer { get; set; } = "Bass";

        public int BassDeviceId { get; set; } = 1;

        public StereoChannel Balance { get; set; }

        /// <summary>
        /// Stored under the Videooutputmode attribute.
        /// </summary>
        public PlayerOutputMode VideoOutputMode { get; set; }

        public int ScreenIndex { get; set; }

        public int LocationX { get; set; }

        public int LocationY { get; set; }

        public bool ForceResolution { get; set; }

        /// <summary>
        /// The zone's file: zone&lt;Index&gt;.cfg in the application folder.
        /// </summary>
        private string FilePath => Path.Combine(DownloadPlayer.GeneralSettings.ApplicationPath, "zone" + Index + ".cfg");

        /// <summary>
        /// Reads the zone's file; a missing file gives the defaults and is written.
        /// </summary>
        public void Read()
        {
            // Index must be set first, because FilePath is built from it; for example, Index 2
            // gives zone2.cfg.
            KeyValueConfiguration.Load(this, FilePath, Keys);
        }

        public void Write()
        {
            // Writes every Keys entry to the same path that Read uses, so a saved value is what
            // the next Read loads.
            KeyValueConfiguration.Save(this, FilePath, Keys);
        }

        /// <summary>
        /// Applies the changed values it holds; keys it lacks keep their values.
        /// </summary>
        public void Update(ChannelSettings settings)
        {
            // Gathers the incoming pairs into a fresh configuration, so Apply can treat them like
            // a loaded file and map them through the same Keys table.
            var configuration = new KeyValueConfiguration();
            foreach (var item in settings)
                configuration.Set(item.Key, item.Value);
            // Apply is given no file path, so keeping these changes on disk takes a separate call
            // to Write.
            KeyValueConfiguration.Apply(this, configuration, Keys);
        }
    }
}
