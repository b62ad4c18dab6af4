/*
 * Downloader variant for the Windows build. It saves settings whenever the shared downloader
 * reports a settings change, and after any other downloader change it runs a disk usage check if a
 * disk space path is configured, passing the warning and threshold settings along.
 */
using Torrino.Shared.Configuration;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using Torrino.Shared.Player.App;

namespace DownloadPlayerWindows
{
    public class NativeDownloader : SharedDownloader
    {
        public NativeDownloader(DownloadConfiguration appConfig) : base(appConfig)
        {
            DownloaderSettingsChangedEvent += (sender, e) =>
            {
                LogWriter.WriteLine("Saving Native Settings.", LogMode.Warning, SourceThread.Downloader);
                DownloadPlayer.SaveSettings(0);

            };
            DownloaderChangedEvent += (sender, e) =>
            {
                // Native can check for disk space
                if (string.IsNullOrEmpty(Settings.DiskSpaceManagement)) return;
                    DiskUsageMonitor.GetDiskUsage(Settings.DiskSpaceManagement, Settings.DiskSpaceWarning, Settings.DiskSpaceThreshold);
            };
        }
    }
}
