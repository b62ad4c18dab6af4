using System.Collections.Generic;

namespace Torrino.Shared.Player
{
    /// <summary>
    /// The items the zone has played, oldest first, and the collision rules against them.
    /// </summary>
    public class PlayHistory
    {
        public List<PlayItem> Items { get; } = new List<PlayItem>();

        /// <summary>
        /// Checks the item against the last maxPrevious items (all when 0) with Playlist.CheckCollision;
        /// the artist depth is not applied when ignoreArtist (featured-artist play), nor is a depth as
        /// large as the playlist (playlistCount). With record (and not checkOnly) the item is added and
        /// the history kept to its last maxPrevious items. Returns true when there was no collision;
        /// position is how many items back the track last played, or -1.
        /// </summary>
        public bool Add(PlayItem item, int trackCollisionDepth, int artistCollisionDepth, bool checkOnly, bool record, bool ignoreArtist, int playlistCount, int maxPrevious, out int position)
        {
            var last = Items.FindLastIndex(i => i.TrackId == item.TrackId);
            position = last < 0 ? -1 : Items.Count - 1 - last;

            if (trackCollisionDepth >= playlistCount)
            {
                trackCollisionDepth = 0;
            }

            if (artistCollisionDepth >= playlistCount || ignoreArtist)
            {
                artistCollisionDepth = 0;
            }

            var window = maxPrevious > 0 && Items.Count > maxPrevious ? Items.GetRange(Items.Count - maxPrevious, maxPrevious) : Items;
            var noCollision = Playlist.CheckCollision(0, window, item, artistCollisionDepth, trackCollisionDepth);

            if (record && !checkOnly)
            {
                Items.Add(item);
                if (maxPrevious > 0 && Items.Count > maxPrevious)
                {
                    Items.RemoveRange(0, Items.Count - maxPrevious);
                }
            }

            return noCollision;
        }
    }
}
