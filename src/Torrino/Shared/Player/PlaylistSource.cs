/*
 * Lists five playlist sources; Music is zero, so an unset field reads Music.
 */
namespace Torrino.Shared.Player
{
    public enum PlaylistSource
    {
        Music,
        Adverts,
        Scenes,
        VisualPrimary,
        VisualSecondary
    }
}
