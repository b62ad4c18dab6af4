namespace Torrino.Shared.Player
{
    /// <summary>
    /// The type the zone status and the remote playlists name; the items are PlayItems.
    /// </summary>
    public class PlayItemBase
    {
    }
}
