namespace Torrino.Shared.Player
{
    public class ZonePlaylist
    {
    }
}
