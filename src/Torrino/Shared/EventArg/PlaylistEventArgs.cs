using System;

namespace Torrino.Shared.EventArg
{
    public class PlaylistEventArgs : EventArgs
    {
        public PlaylistEventArgs(string playlistName, int count)
        {
            PlaylistName = playlistName;
            Count = count;
        }

        public string PlaylistName { get; }

        public int Count { get; }
    }
}
