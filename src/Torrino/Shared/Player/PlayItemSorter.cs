using System;
using System.Collections.Generic;

namespace Torrino.Shared.Player
{
    /// <summary>
    /// Orders play items by the chosen PlaylistSortType.
    /// </summary>
    public class PlayItemSorter : IComparer<PlayItem>
    {
        private readonly PlaylistSortType _sortBy;

        public PlayItemSorter(PlaylistSortType sortBy)
        {
            _sortBy = sortBy;
        }

        public int Compare(PlayItem x, PlayItem y)
        {
            switch (_sortBy)
            {
                case PlaylistSortType.Artist:
                default:
                    return string.Compare(x?.Artist, y?.Artist, StringComparison.CurrentCulture);
            }
        }
    }
}
