using System;
using System.IO;
using System.Threading;
using Torrino.Shared.Configuration;
using Torrino.Shared.Database;
using Torrino.Shared.Device;
using Torrino.Shared.Downloader;
using Torrino.Shared.Logging;
using Torrino.Shared.Server;
using Torrino.Shared.Web;
using Torrino.Shared.Web.Api;

namespace Torrino.Shared.Player.App
{
    /// <summary>
    /// The download thread. Each pass asks the central service for the licence status and the
    /// player's settings, then fetches into the media folder every file the zones' databases list
    /// that is missing or of the wrong size, within the allowed download days and hours and while
    /// the disk is not full. A pass runs on Start, when a zone asks for one, and every few minutes.
    /// </summary>
    public class SharedDownloader
    {
        private const int PassIntervalSeconds = 300;

        private Thread _downloadThread;
        // Shared, so a pass the offline update (SharedDiskUpdate) requests reaches the download thread.
        private static volatile bool _restartRequested;

        public SharedDownloader(DownloadConfiguration settings)
        {
            Settings = settings;
        }

        public DownloadConfiguration Settings { get; }

        /// <summary>
        /// Raised when a pass changed player-wide settings from the service.
        /// </summary>
        public event EventHandler DownloaderSettingsChangedEvent;

        /// <summary>
        /// Raised before a pass fetches and after each file it fetched.
        /// </summary>
        public event EventHandler DownloaderChangedEvent;

        public DownloadDaemonStatus DaemonStatus { get; private set; }

        /// <summary>
        /// The files of all zones that were in place (whole) at the end of the last pass.
        /// </summary>
        public int TotalDownloaded { get; private set; }

        public virtual void Start()
        {
            _downloadThread = new Thread(DownloadProcess) { Name = "Downloader", IsBackground = true, Priority = ThreadPriority.BelowNormal };
            _downloadThread.Start();
            Thread.Sleep(0);
        }

        public virtual void Stop()
        {
            if (_downloadThread != null)
            {
                _downloadThread.Abort();
                _downloadThread = null;
            }
        }

        public void Restart()
        {
            _restartRequested = true;
        }

        public void RequestRestart(int channelIndex)
        {
            LogMessage("Download pass requested by zone " + channelIndex, LogMode.Verbose, SourceThread.Downloader);
            _restartRequested = true;
        }

        public void LogMessage(string message, LogMode mode, SourceThread thread)
        {
            LogWriter.WriteLine(message, mode, thread);
        }

        public void UpdateUi(string message)
        {
            LogWriter.WriteLine(message, LogMode.Verbose, SourceThread.Ui);
        }

        /// <summary>
        /// Waits the given seconds (the offline update gives outstanding downloads and the zones that time).
        /// </summary>
        public void DelayDownloads(int seconds)
        {
            Thread.Sleep(seconds * 1000);
        }

        private void DownloadProcess()
        {
            var nextPass = DateTime.MinValue;
            while (!DownloadPlayer.ModeShutdownApp)
            {
                try
                {
                    if (_restartRequested || DateTime.Now >= nextPass)
                    {
                        _restartRequested = false;
                        DownloadPass();
                        nextPass = DateTime.Now.AddSeconds(PassIntervalSeconds);
                    }

                    Thread.Sleep(1000);
                }
                catch (ThreadAbortException)
                {
                    return;
                }
                catch (Exception exception)
                {
                    DaemonStatus = DownloadDaemonStatus.Waiting;
                    LogMessage("DownloadProcess " + exception.Message, LogMode.Error, SourceThread.Downloader);
                    Thread.Sleep(1000);
                }
            }
        }

        private void DownloadPass()
        {
            var general = DownloadPlayer.GeneralSettings;
            var connection = new WebApiClientConnectionSettings { BaseUrl = general.ServiceUrl };
            var api = new PlayerApi(connection);
            var macAddress = SharedServer.MacAddress(general);

            general.LicenceStatus = api.GetLicenceStatus(general.LicenceKey, macAddress);
            LogMessage("Licence status " + general.LicenceStatus, LogMode.Verbose, SourceThread.Downloader);

            if (ServerSettings.Download(Settings))
                DownloaderSettingsChangedEvent?.Invoke(this, EventArgs.Empty);

            if (!DownloadHelper.DownloadTimeReady(Settings.AllowedDownloadDays, Settings.AllowedDownloadHours))
                LogMessage(DistributionProjectStatusErrorMessage.WarningDownloadsStoppedBySettings, LogMode.Information, SourceThread.Downloader);

            DaemonStatus = DownloadDaemonStatus.Downloading;
            DownloaderChangedEvent?.Invoke(this, EventArgs.Empty);

            var total = 0;
            for (var i = 1; i < DownloadPlayer.TotalChannels; i++)
            {
                total += DownloadZone(i, api, new WebApiClient(connection), macAddress);
            }

            TotalDownloaded = total;
            DaemonStatus = DownloadDaemonStatus.Complete;
        }

        /// <summary>
        /// Fetches the zone's missing files and reports how it stands to the service. Returns the
        /// number of its files in place.
        /// </summary>
        private int DownloadZone(int channelIndex, PlayerApi api, WebApiClient client, string macAddress)
        {
            var general = DownloadPlayer.GeneralSettings;
            if (DownloadDatabase.Check0KDatabase(general.ApplicationPath, channelIndex))
                return 0;

            var tracks = new SqliteDatabase(channelIndex, DownloadDatabase.DatabasePathFile(general.ApplicationPath, channelIndex)).LoadDownloads();
            var project = new DistributionProject { ZoneIndex = channelIndex };
            var failed = 0;
            foreach (var track in tracks)
            {
                // The file lies in media/<ServerPath>/<FileName>, here and on the service.
                var relative = string.IsNullOrEmpty(track.ServerPath) ? track.FileName : track.ServerPath + "/" + track.FileName;
                project.FilesTotal++;
                var file = Path.Combine(general.MediaPath, relative);
                if (File.Exists(file) && new FileInfo(file).Length == track.FileSize)
                {
                    project.FilesComplete++;
                    continue;
                }

                if (!DownloadHelper.DownloadTimeReady(Settings.AllowedDownloadDays, Settings.AllowedDownloadHours))
                {
                    project.Message = DistributionProjectStatusErrorMessage.WarningDownloadsStoppedBySettings;
                    continue;
                }

                if (DiskUsageMonitor.Status == DiskUsageStatus.Stop)
                {
                    project.Message = DistributionProjectStatusErrorMessage.ErrorDiskFull;
                    continue;
                }

                UpdateUi("Downloading " + relative);
                var result = client.DownloadFile("media/" + string.Join("/", Array.ConvertAll(relative.Split('/'), Uri.EscapeDataString)), Path.GetDirectoryName(file), track.FileSize);
                if (!result.Success)
                {
                    failed++;
                    project.Message = relative + ": " + result.Message;
                    continue;
                }

                project.FilesComplete++;
                project.FilesDownloaded++;
                DownloaderChangedEvent?.Invoke(this, EventArgs.Empty);
            }

            project.Status = project.FilesComplete == project.FilesTotal ? DistributionStatus.Completed
                : failed > 0 ? DistributionStatus.Failed : DistributionStatus.Warning;
            LogWriter.WriteLine(channelIndex, string.Format("Downloads {0}: {1} of {2} in place, {3} fetched", project.Status, project.FilesComplete, project.FilesTotal, project.FilesDownloaded), LogMode.Information, SourceThread.Downloader);
            api.SubmitDistributionProjectStatus(general.LicenceKey, macAddress, project, DownloadPlayer.Channels[channelIndex].Settings.LastDistributionProjectId);
            return project.FilesComplete;
        }
    }
}
