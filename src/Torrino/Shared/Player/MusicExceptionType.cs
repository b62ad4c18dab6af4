namespace Torrino.Shared.Player
{
    /// <summary>
    /// Used to identify if ItemDataSource.LoadMusicItem if track is an exception and why due to user configuration
    /// </summary>
    public enum MusicExceptionType
    {
        /// <summary>
        /// Normal response for query
        /// </summary>
        Normal,
        /// <summary>
        /// CPLEX S3 S4, defaulted to normal due to no data
        /// </summary>
        Exceptions,
        /// <summary>
        /// Loaded from Favourite playlist and replaced CPLEX S3 S4
        /// </summary>
        Favorites,
        /// <summary>
        /// User DisableArtists
        /// </summary>
        DisabledArtists,
        /// <summary>
        /// CPLEX SKIP
        /// </summary>
        Skipped
    }
}
