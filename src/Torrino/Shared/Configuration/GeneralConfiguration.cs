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
    public class GeneralConfiguration
    {
        public string HttpIp { get; set; }

        public int HttpPort { get; set; }

        public string ApplicationPath { get; set; }

        public string DataPath { get; set; }

        public string MediaPath { get; set; }

        public string LicenceKey { get; set; }

        public string MachineKey { get; set; }

        public string StoreId { get; set; }

        public int DaysOfflineAllowed { get; set; }

        public bool EncryptionEnabled { get; set; }

        public bool CheckInStatusPerTrack { get; set; }

        public LicenceStatus LicenceStatus { get; set; }

        public string ServiceUrl { get; set; }

        public LogMode LogLevel { get; set; }
    }
}
