/*
 * Per-file download state, from undetermined and queued to complete or error.
 */
namespace Torrino.Shared.Downloader
{
    public enum DownloadFileStatus
    {
        Undetermined,
        InQueue,
        Downloading,
        Complete,
        Error
    }
}
