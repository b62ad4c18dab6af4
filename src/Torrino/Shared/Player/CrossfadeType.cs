namespace Torrino.Shared.Player
{
    /// <summary>
    /// The direction of fade on playback track
    /// </summary>
    public enum CrossfadeType
    {
        /// <summary>
        /// Gradually fade volume up
        /// </summary>
        FadeUp,
        /// <summary>
        /// Gradually fade volume down
        /// </summary>
        FadeDown,
        /// <summary>
        /// Volume levels have reached a terminal end point
        /// </summary>
        FadeComplete,
        /// <summary>
        /// Straight to 100%, no transition
        /// </summary>
        NoFade,
        /// <summary>
        /// MasterVolume muted
        /// </summary>
        Mute,
        /// <summary>
        /// Gradually fade up volume at specific time
        /// </summary>
        FadeUpNow,
        /// <summary>
        /// Gradually fade down at specific time
        /// </summary>
        FadeDownNow
    }
}
