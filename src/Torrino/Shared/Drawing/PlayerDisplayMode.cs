/*
 * Display modes for the player's screens, and a separate choice of showing the playlist, the
 * library, or a mix of both.
 */
namespace Torrino.Shared.Drawing
{
    public enum PlayerDisplayMode
    {
        Playlist,
        Adverts,
        TimeTable,
        Visuals,
        Messages,
        Help,
        Events,
        Downloads,
        Editor,
        Live,
        UserProfile,
        UserPlaylist,
        Jukebox
    }

    public enum PlaylistDisplayMode
    {
        Playlist,
        Library,
        Mixed
    }
}
