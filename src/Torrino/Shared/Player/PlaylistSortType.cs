/*
 * Has a single sort order, Artist, which is also the enum's zero default.
 */
namespace Torrino.Shared.Player
{
    public enum PlaylistSortType
    {
        Artist
    }
}
