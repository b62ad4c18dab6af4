/*
 * Downloader state; negative values mark Complete and Pause, and zero marks Waiting.
 */
namespace Torrino.Shared.Downloader
{
    public enum DownloadDaemonStatus
    {
        Complete = -2,
        Pause=-1,
        Waiting=0,
        Downloading=1
    }
}
