namespace Torrino.Shared.Video
{
    /// <summary>
    /// Audio is value 0, so an unset mode defaults to Audio.
    /// </summary>
    public enum PlayerOutputMode
    {
        Audio,
        Ivideo
    }
}
