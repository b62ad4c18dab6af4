using System;
using System.Collections.Generic;
using Torrino.Shared.Configuration;
using Torrino.Shared.Database;
using Torrino.Shared.Device;
using Torrino.Shared.Downloader;
using Torrino.Shared.EventArg;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using Torrino.Shared.Player.Command;
using Torrino.Shared.Server;
using Torrino.Shared.Utilities;
using Torrino.Shared.Video;
using Torrino.Shared.Models.Common;
using Torrino.Shared.Models.Ui;
using Torrino.Shared.Web;
using Torrino.Shared.Web.Api;
using Torrino.Shared.Discover;

namespace Torrino.Shared.Player.App
{
    public class SharedDownloader
    {
        public SharedDownloader(DownloadConfiguration settings)
        {
        }

        public DownloadConfiguration Settings { get; set; }

        public event EventHandler DownloaderSettingsChangedEvent;

        public event EventHandler DownloaderChangedEvent;

        public DownloadDaemonStatus DaemonStatus { get; set; }

        public int TotalDownloaded { get; set; }

        public virtual void Start()
        {
            throw new NotImplementedException();
        }

        public virtual void Stop()
        {
            throw new NotImplementedException();
        }

        public void Restart()
        {
            throw new NotImplementedException();
        }

        public void RequestRestart(int channelIndex)
        {
            throw new NotImplementedException();
        }

        public void LogMessage(string message, LogMode mode, SourceThread thread)
        {
            throw new NotImplementedException();
        }

        public void UpdateUi(string message)
        {
            throw new NotImplementedException();
        }

        public void DelayDownloads(int seconds)
        {
            throw new NotImplementedException();
        }
    }
}
