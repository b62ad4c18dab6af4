using System;
using System.Collections.Generic;
using Torrino.Shared.Database;
using Torrino.Shared.Device;
using Torrino.Shared.Downloader;
using Torrino.Shared.EventArg;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using Torrino.Shared.Player.App;
using Torrino.Shared.Player.Command;
using Torrino.Shared.Server;
using Torrino.Shared.Utilities;
using Torrino.Shared.Video;
using Torrino.Shared.Models.Common;
using Torrino.Shared.Models.Ui;
using Torrino.Shared.Web;
using Torrino.Shared.Web.Api;
using Torrino.Shared.Discover;

namespace Torrino.Shared.Configuration
{
    public class DownloadConfiguration
    {
        public DownloadConfiguration Clone()
        {
            throw new NotImplementedException();
        }

        public bool DynamicDownloads { get; set; }

        public string DiskSpaceManagement { get; set; }

        public int DiskSpaceWarning { get; set; }

        public int DiskSpaceThreshold { get; set; }

        public bool DeviceMountedbyOs { get; set; }

        public string DeviceUpdate { get; set; }

        public string DeviceMountPoint { get; set; }

        public string DeviceFileSystem { get; set; }

        /// <summary>
        /// When the downloader may fetch (DownloadHelper.DownloadTimeReady); empty allows all.
        /// </summary>
        public string AllowedDownloadDays { get; set; }

        public string AllowedDownloadHours { get; set; }
    }
}
