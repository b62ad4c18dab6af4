namespace Torrino.Shared.Player
{
    /// <summary>
    /// The different types of PlayItem that can be placed in any playlist and played back
    /// </summary>
    public enum PlayItemType
    {
        /// <summary>
        /// This should never happen
        /// </summary>
        Unknown = -2,
        /// <summary>
        /// Error during an operation
        /// </summary>
        Error = -1,
        /// <summary>
        /// Explicit values from 1; negative values mark faults, not playable items.
        /// </summary>
        Music = 1,
        Advert = 2,
        Visual = 3,
        Scene = 4,
        Image = 5,
        /// <summary>
        /// Audio and Video are kept apart from Music and Visual, which are schedule categories.
        /// </summary>
        Audio = 6,
        Video = 7,
        Web = 8,
        Rss = 9,
        Osd =10,
        TrackInfo = 11,
        NowPlaying=12,
        NextPlaying=13,
        Streaming=14,
        /// <summary>
        /// Clear empties a display area instead of showing content.
        /// </summary>
        Clear = 15,
        Default = 16,
        Camera = 17,
        Banner = 18,
        /// <summary>
        /// A command item carries an instruction, not media.
        /// </summary>
        Command = 19
    }
}
