namespace Torrino.Shared.Drawing
{
    /// <summary>
    /// The enumeration of Image Quality Level used in generating images
    /// </summary>
    public enum ImageQuality
    {
        /// <summary>
        /// DPI 32
        /// </summary>
        Low = 32,

        /// <summary>
        /// DPI 150
        /// </summary>
        Medium = 150,
        
        /// <summary>
        /// DPI 300
        /// </summary>
        High = 300,
        
        /// <summary>
        /// DPI 500
        /// </summary>
        StyleVeryHigh = 500,
        
        /// <summary>
        /// DPI 1000
        /// </summary>
        StyleUltra = 1000,
        
        /// <summary>
        /// DPI 0
        /// </summary>
        None = 0
    }
}
