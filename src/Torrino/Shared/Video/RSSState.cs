namespace Torrino.Shared.Video
{
    /// <summary>
    /// Request is value 0, the value of an unset state.
    /// </summary>
    public enum RSSState
    {
        Request,
        Playing
    }
}
