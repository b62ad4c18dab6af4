using System;
using System.IO;
using System.Linq;
using Torrino.Shared.Device;
using Torrino.Shared.Logging;

namespace Torrino.Shared.Player.App
{
    /// <summary>
    /// How full the disk holding the media is: Warning from the warning percentage used, Stop
    /// (downloads halt) from the threshold percentage.
    /// </summary>
    public static class DiskUsageMonitor
    {
        public static DiskUsageStatus Status { get; private set; }

        public static void GetDiskUsage(string path, int warning, int threshold)
        {
            try
            {
                // The mounted drive with the longest root the path lies under (Mono's DriveInfo(path) is always "/").
                var fullPath = Path.GetFullPath(path) + Path.DirectorySeparatorChar;
                var drive = DriveInfo.GetDrives()
                    .Where(d => fullPath.StartsWith(d.RootDirectory.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                    .OrderBy(d => d.RootDirectory.FullName.Length)
                    .Last();
                var used = (drive.TotalSize - drive.AvailableFreeSpace) * 100.0 / drive.TotalSize;
                Status = used >= threshold ? DiskUsageStatus.Stop : used >= warning ? DiskUsageStatus.Warning : DiskUsageStatus.Normal;
                var mode = Status == DiskUsageStatus.Normal ? LogMode.Verbose : LogMode.Warning;
                LogWriter.WriteLine(string.Format("Disk usage {0:0}% of {1}: {2}", used, drive.RootDirectory.FullName, Status), mode, SourceThread.Downloader);
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine("GetDiskUsage " + exception.Message, LogMode.Error, SourceThread.Downloader);
            }
        }
    }
}
