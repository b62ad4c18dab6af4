/*
 * Carries one zone's playback state as plain settable properties, with no logic or validation of
 * its own.
 */
using Torrino.Shared.Models.Ui;

namespace Torrino.Shared.Player
{
    public class ChannelStatus
    {
        public string Name { get; set; }

        public int Index { get; set; }

        /// <summary>
        /// The three play slots are typed PlayItemBase, which declares no members, so a reader must
        /// cast to PlayItem to reach track details.
        /// </summary>
        public PlayItemBase NowPlaying { get; set; }

        public PlayItemBase NextPlaying { get; set; }

        public PlayItemBase PreviousPlaying { get; set; }

        public string Playlist { get; set; }

        public int PlayIndex { get; set; }

        public int Volume { get; set; }

        public bool RemoteVolumeAllowed { get; set; }

        public bool RemotePauseAllowed { get; set; }

        public PlayerState PlayState { get; set; }

        public UserInterfaceType UiMode { get; set; }

        public int Requests { get; set; }
    }
}
