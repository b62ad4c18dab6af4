/*
 * Playlist event arguments, built from a playlist name and count.
 */
using System;

namespace Torrino.Shared.EventArg
{
    public class PlaylistEventArgs : EventArgs
    {
        public PlaylistEventArgs(string playlistName, int count)
        {
        }
    }
}
