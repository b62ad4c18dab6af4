/*
 * Marks whether downloading targets the current playlist or the back catalog.
 */
namespace Torrino.Shared.Downloader
{
    public enum DownloadPhase
    {
        CurrentPlaylist,
        BackCatalog
    }
}
