namespace Torrino.Shared.Downloader
{
    /// <summary>
    /// A media file a zone's database lists: where it goes in the media folder and its size.
    /// </summary>
    public class TrackInfo
    {
        public string FileName { get; set; }

        /// <summary>Sub-folder of the media folder the file lies in ("" for the media folder itself).</summary>
        public string ServerPath { get; set; }

        /// <summary>Expected size in bytes.</summary>
        public long FileSize { get; set; }
    }
}
