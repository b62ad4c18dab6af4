namespace Torrino.Shared.Player
{
    /// <summary>
    /// During cross fades what direction do we want to fade
    /// </summary>
    public enum CrossfadeDirection
    {
        /// <summary>
        /// Fade current track out, and next track in
        /// </summary>
        Both,
        /// <summary>
        /// Fade current track out
        /// </summary>
        FadeOutOnly,
        /// <summary>
        /// Fade next track in
        /// </summary>
        FadeInOnly
    }
}
