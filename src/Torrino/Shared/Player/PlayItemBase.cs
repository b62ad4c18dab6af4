namespace Torrino.Shared.Player
{
    /// <summary>
    /// The part of a play item that is shown outside the player (status, remote playlists).
    /// </summary>
    public class PlayItemBase
    {
        public string TrackId { get; set; } = "0";

        public string FileName { get; set; } = string.Empty;

        public string Artist { get; set; } = string.Empty;

        public string Title { get; set; } = string.Empty;

        /// <summary>Length as "HH:mm:ss".</summary>
        public string Duration { get; set; } = string.Empty;
    }
}
