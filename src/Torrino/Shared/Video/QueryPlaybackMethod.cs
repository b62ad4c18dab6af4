namespace Torrino.Shared.Video
{
    /// <summary>
    /// How BassPlayer.IsPlayerFinished tells an item is done: by the stream's position, or by the
    /// clock against the item's scheduled end.
    /// </summary>
    public enum QueryPlaybackMethod
    {
        GetPosition,
        EndTime
    }
}
