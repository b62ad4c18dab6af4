namespace Torrino.Shared.Downloader
{
    /// <summary>
    /// How a zone's downloads stand, as reported to the central service after a download pass.
    /// </summary>
    public class DistributionProject
    {
        public int ZoneIndex { get; set; }

        public DistributionStatus Status { get; set; }

        public int FilesTotal { get; set; }

        public int FilesComplete { get; set; }

        /// <summary>
        /// Fetched in this pass (the rest were in place already).
        /// </summary>
        public int FilesDownloaded { get; set; }

        public string Message { get; set; }
    }
}
