using System;
using System.IO;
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
                var drive = DriveOf(Path.GetFullPath(path));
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

        /// <summary>
        /// The mounted drive with the longest root that the path lies under.
        /// </summary>
        private static DriveInfo DriveOf(string fullPath)
        {
            DriveInfo found = null;
            var foundLength = 0;
            foreach (var drive in DriveInfo.GetDrives())
            {
                try
                {
                    var root = drive.RootDirectory.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                    if (!(fullPath + Path.DirectorySeparatorChar).StartsWith(root, StringComparison.Ordinal) || drive.TotalSize <= 0)
                        continue;
                    if (root.Length > foundLength)
                    {
                        found = drive;
                        foundLength = root.Length;
                    }
                }
                catch (Exception)
                {
                    // Drives that cannot be read (pseudo file systems, no access) are skipped.
                }
            }

            return found;
        }
    }
}

