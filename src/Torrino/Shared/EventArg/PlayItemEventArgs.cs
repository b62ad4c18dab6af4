/*
 * Event arguments for a PlayItem, optionally with the PlaylistSource it came from; Item and
 * PlaylistSource are set only through the constructors.
 */
using System;
using Torrino.Shared.Player;

namespace Torrino.Shared.EventArg
{
    public class PlayItemEventArgs : EventArgs
    {
        public PlayItemEventArgs(PlayItem item)
        {
            Item = item;
        }

        public PlayItemEventArgs(PlayItem item, PlaylistSource playlistSource)
        {
            Item = item;
            PlaylistSource = playlistSource;
        }

        public PlayItemEventArgs(PlayItem item, string playlistName, int playlistCount)
        {
            Item = item;
        }

        public PlayItem Item { get; }

        public PlaylistSource PlaylistSource { get; }

        /// <summary>
        /// Index is the only property that can be set after construction.
        /// </summary>
        public int Index { get; set; }
    }
}
