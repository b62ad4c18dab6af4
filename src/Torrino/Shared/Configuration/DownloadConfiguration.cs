/*
 * Holds the downloader's settings and ties them to downloader.cfg. Keys pairs each file key, a
 * ConfigurationAttribute name, with a property, and Read and Write hand that map to
 * KeyValueConfiguration, which sets or reads the properties by reflection. Read needs
 * DownloadPlayer.GeneralSettings already read, because the file's folder comes from its
 * ApplicationPath.
 */
using System.Collections.Generic;
using System.IO;
using Torrino.Shared.Player;

namespace Torrino.Shared.Configuration
{
    /// <summary>
    /// The downloader's settings, kept in downloader.cfg in the application folder
    /// (DownloadPlayer.GeneralSettings.ApplicationPath).
    /// </summary>
    public class DownloadConfiguration
    {
        public const string FileName = "downloader.cfg";

        /// <summary>
        /// The file key is the enum member's name, and the value is a property name taken by
        /// nameof. Renaming a property keeps existing files in step, but renaming an enum member
        /// changes the key looked for in them.
        /// </summary>
        internal static readonly Dictionary<ConfigurationAttribute, string> Keys = new Dictionary<ConfigurationAttribute, string>
        {
            { ConfigurationAttribute.Dynamicdownloads, nameof(DynamicDownloads) },
            { ConfigurationAttribute.Diskspacemanagement, nameof(DiskSpaceManagement) },
            { ConfigurationAttribute.Diskspacewarning, nameof(DiskSpaceWarning) },
            { ConfigurationAttribute.Diskspacethreshold, nameof(DiskSpaceThreshold) },
            { ConfigurationAttribute.Updatemountedbyos, nameof(DeviceMountedbyOs) },
            { ConfigurationAttribute.Updatedevice, nameof(DeviceUpdate) },
            { ConfigurationAttribute.Updatepath, nameof(DeviceMountPoint) },
            { ConfigurationAttribute.Updatefs, nameof(DeviceFileSystem) },
            { ConfigurationAttribute.Alloweddownloaddays, nameof(AllowedDownloadDays) },
            { ConfigurationAttribute.Alloweddownloadhours, nameof(AllowedDownloadHours) }
        };

        /// <summary>
        /// A shallow copy. Every property here is a string, int or bool, so setting the copy's
        /// properties leaves this instance unchanged.
        /// </summary>
        public DownloadConfiguration Clone()
        {
            return (DownloadConfiguration) MemberwiseClone();
        }

        public bool DynamicDownloads { get; set; }

        public string DiskSpaceManagement { get; set; } = "";

        /// <summary>
        /// Used when the file lacks Diskspacewarning; Load then writes the file back with this
        /// value in it.
        /// </summary>
        public int DiskSpaceWarning { get; set; } = 90;

        public int DiskSpaceThreshold { get; set; } = 95;

        public bool DeviceMountedbyOs { get; set; }

        public string DeviceUpdate { get; set; } = "";

        public string DeviceMountPoint { get; set; } = "";

        public string DeviceFileSystem { get; set; } = "";

        /// <summary>
        /// When the downloader may fetch (DownloadHelper.DownloadTimeReady); empty allows all.
        /// </summary>
        public string AllowedDownloadDays { get; set; } = "";

        public string AllowedDownloadHours { get; set; } = "";

        public void Read()
        {
            KeyValueConfiguration.Load(this, FilePath(), Keys);
        }

        public void Write()
        {
            KeyValueConfiguration.Save(this, FilePath(), Keys);
        }

        private static string FilePath()
        {
            return Path.Combine(DownloadPlayer.GeneralSettings.ApplicationPath, FileName);
        }
    }
}
