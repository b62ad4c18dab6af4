namespace Torrino.Shared.Video
{
    /// <summary>
    /// Declares no members, so implementing it adds no obligations.
    /// </summary>
    public interface IVideoMediaPlayer
    {
    }
}
