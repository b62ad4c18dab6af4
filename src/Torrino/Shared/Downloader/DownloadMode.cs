/*
 * Chooses between normal download mode and streaming mode.
 */
namespace Torrino.Shared.Downloader
{
    public enum DownloadMode
    {
        Normal,
        Stream
    }
}
