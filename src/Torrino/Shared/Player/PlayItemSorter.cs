using System.Collections.Generic;

namespace Torrino.Shared.Player
{
    /// <summary>
    /// Orders play items by artist, the one PlaylistSortType there is.
    /// </summary>
    public class PlayItemSorter : IComparer<PlayItem>
    {
        public PlayItemSorter(PlaylistSortType sortBy)
        {
        }

        public int Compare(PlayItem x, PlayItem y)
        {
            return string.Compare(x.Artist, y.Artist);
        }
    }
}
