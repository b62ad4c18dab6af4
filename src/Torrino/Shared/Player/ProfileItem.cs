using System;
using System.Collections.Generic;
using Torrino.Shared.Configuration;
using Torrino.Shared.Database;
using Torrino.Shared.Device;
using Torrino.Shared.Downloader;
using Torrino.Shared.EventArg;
using Torrino.Shared.Logging;
using Torrino.Shared.Player.App;
using Torrino.Shared.Player.Command;
using Torrino.Shared.Server;
using Torrino.Shared.Utilities;
using Torrino.Shared.Video;
using Torrino.Shared.Models.Common;
using Torrino.Shared.Models.Ui;
using Torrino.Shared.Web;
using Torrino.Shared.Web.Api;

namespace Torrino.Shared.Player
{
    public class ProfileItem
    {
        public int ProfileId { get; set; }

        public ProfileType ProfileTypeId { get; set; }

        public string PlaylistName { get; set; }

        public string PlaylistFileName { get; set; }

        public bool Shuffle { get; set; }

        public string PlayOrder { get; set; }

        public int BpmOrder { get; set; }

        public bool Deleted { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime ResumeProfileTime { get; set; }
    }
}
