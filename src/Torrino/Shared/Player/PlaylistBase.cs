/*
 * The playlist state sits in plain settable properties with no logic or validation, so callers may
 * set them in any order and nothing ties one to another.
 */
using System.Collections.Generic;
using Torrino.Shared.Database;
using Torrino.Shared.Downloader;

namespace Torrino.Shared.Player
{
    /// <summary>
    /// The state a Playlist keeps: its items, where it stands and how it was loaded.
    /// </summary>
    public class PlaylistBase
    {
        public string RootDirectory { get; set; }

        /// <summary>
        /// Nothing here keeps this within range of Items, so a reader must check it against the
        /// list's count before indexing.
        /// </summary>
        public int PlayIndex { get; set; }

        /// <summary>
        /// This list and DownloadItems have no initializer and start out null until a caller
        /// assigns them.
        /// </summary>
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
