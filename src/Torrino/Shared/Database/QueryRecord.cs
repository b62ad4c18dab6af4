using System;
using System.Collections.Generic;
using Torrino.Shared.Configuration;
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

namespace Torrino.Shared.Database
{
    public class QueryRecord
    {
        /// <summary>The value offered as a filter: a genre, an era or a BPM.</summary>
        public string Name { get; set; }

        public bool Selected { get; set; }
    }
}
