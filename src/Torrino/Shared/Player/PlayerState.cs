/*
 * The playback states a zone reports through ChannelStatus.PlayState.
 */
namespace Torrino.Shared.Player
{
    public enum PlayerState
    {
        Playing,
        Paused,
        Waiting,
        Dispose
    }
}
