using System.Collections.Generic;

namespace Torrino.Shared.Player
{
    /// <summary>
    /// The items the zone has played, oldest first, and the collision rules against them.
    /// </summary>
    public class PlayHistory
    {
        public List<PlayItem> Items { get; set; } = new List<PlayItem>();

        /// <summary>
        /// Checks the item against the recent history with Playlist.CheckCollision: no same track
        /// within the last trackCollisionDepth items, no same artist within the last
        /// artistCollisionDepth (not checked when ignoreArtist, e.g. for featured-artist play). A
        /// depth as large as the playlist (playlistCount) cannot be kept and is not checked.
        /// With checkOnly the history is left alone and only the last maxPrevious items (all when
        /// 0) are checked; with record the item is added and the history kept to its last
        /// maxPrevious items (all when 0). Returns true when there was no collision; position is
        /// how many items back the track last played, or -1.
        /// </summary>
        public bool Add(PlayItem item, int trackCollisionDepth, int artistCollisionDepth, bool checkOnly, bool record, bool ignoreArtist, int playlistCount, int maxPrevious, out int position)
        {
            position = -1;
            for (var i = Items.Count - 1; i >= 0; i--)
            {
                if (Items[i].TrackId == item.TrackId)
                {
                    position = Items.Count - 1 - i;
                    break;
                }
            }

            if (trackCollisionDepth >= playlistCount)
            {
                trackCollisionDepth = 0;
            }

            if (artistCollisionDepth >= playlistCount || ignoreArtist)
            {
                artistCollisionDepth = 0;
            }

            var window = Items;
            if (checkOnly && maxPrevious > 0 && Items.Count > maxPrevious)
            {
                window = Items.GetRange(Items.Count - maxPrevious, maxPrevious);
            }

            var noCollision = Playlist.CheckCollision(0, window, item, artistCollisionDepth, trackCollisionDepth);

            if (checkOnly || !record)
            {
                return noCollision;
            }

            Items.Add(item);
            if (maxPrevious > 0 && Items.Count > maxPrevious)
            {
                Items.RemoveRange(0, Items.Count - maxPrevious);
            }

            return noCollision;
        }
    }
}
