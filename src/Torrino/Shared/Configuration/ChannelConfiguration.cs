using Torrino.Shared.Player;

namespace Torrino.Shared.Configuration
{
    /// <summary>
    /// A zone's playlist and playback settings; read and written through PlayerSettings.
    /// </summary>
    public class ChannelConfiguration
    {
        /// <summary>
        /// The zone's index in DownloadPlayer.Channels (1..N); it names the zone's file, so it is not stored.
        /// </summary>
        public int Index { get; set; }

        public int ZoneId { get; set; }

        public int PlaylistGenerationMode { get; set; }

        public int ArtistCollisionDepth { get; set; }

        public int TrackCollisionDepth { get; set; }

        public bool EvenChristmas { get; set; }

        public bool FeaturedArtist { get; set; }

        public int FeaturedArtistMaxDepth { get; set; }

        public int InsertRatioAudio { get; set; }

        public CrossFade CrossFade { get; set; } = new CrossFade();

        public string RamDiskMediaPath { get; set; } = "";

        public int BassChannelId { get; set; }

        /// <summary>
        /// A copy with its own CrossFade, so a player can set its item's crossfade there.
        /// </summary>
        public ChannelConfiguration Clone()
        {
            var copy = (ChannelConfiguration) MemberwiseClone();
            copy.CrossFade = new CrossFade { Duration = CrossFade.Duration };
            return copy;
        }
    }
}
