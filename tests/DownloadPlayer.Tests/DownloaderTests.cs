using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DownloadPlayerWindows;
using Newtonsoft.Json.Linq;
using PlayerService;
using Torrino.Shared.Configuration;
using Torrino.Shared.Database;
using Torrino.Shared.Device;
using Torrino.Shared.Downloader;
using Torrino.Shared.Player;
using Torrino.Shared.Player.App;
using Torrino.Shared.Web;
using Xunit;

using static DownloadPlayerTests.TestSupport;

namespace DownloadPlayerTests
{
    /// <summary>
    /// The downloader and the update check against the central service's stand-in, started here
    /// on a free port and serving a temp folder: zone 1 whose data.db lists three media files.
    /// </summary>
    [Collection("Player")]
    public class DownloaderTests : IDisposable
    {
        /// <summary>
        /// File i holds 1000 × (i + 1) bytes of the value i + 1. So one.wav is 1000 bytes of 1,
        /// two.wav 2000 bytes of 2 and three.wav 3000 bytes of 3. The database rows give the same
        /// sizes.
        /// </summary>
        private static readonly string[] MediaFiles = { "one.wav", "two.wav", "three.wav" };
        /// <summary>
        /// The zone's LastUpdated as zones.json gives it. The update-check theory sets the
        /// settings' LastUpdated relative to this time.
        /// </summary>
        private static readonly DateTime ZoneUpdated = new DateTime(2026, 1, 1, 10, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// xunit makes a new instance for each test, so every test gets its own service and player
        /// folders under a fresh GUID.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "downloader-" + Guid.NewGuid().ToString("N"));
        private readonly string _serviceFolder;
        private readonly string _app;
        private readonly Service _service;
        private NativeDownloader _downloader;

        public DownloaderTests()
        {
            _serviceFolder = Path.Combine(_root, "service");
            _app = Path.Combine(_root, "player");
            Directory.CreateDirectory(Path.Combine(_serviceFolder, "media"));
            File.WriteAllText(Path.Combine(_serviceFolder, "zones.json"),
                "[{\"ZoneIndex\":1,\"ZoneId\":11,\"ZoneName\":\"Shop\",\"ChannelGroupId\":3,\"LastUpdated\":\"" + ZoneUpdated.ToString("o") + "\"}]");
            for (var i = 0; i < MediaFiles.Length; i++)
            {
                File.WriteAllBytes(Path.Combine(_serviceFolder, "media", MediaFiles[i]), Enumerable.Repeat((byte)(i + 1), 1000 * (i + 1)).ToArray());
            }

            // Each inserted size matches the bytes written above, so a downloaded copy agrees with
            // its row. The wrong-size test then changes the service's two.wav so it no longer
            // matches.
            CreateDatabase(Path.Combine(_serviceFolder, "1", "data.db"), string.Concat(MediaFiles.Select((name, i) =>
                "INSERT INTO tracks (file_name, file_size) VALUES ('" + name + "', " + 1000 * (i + 1) + ");")));

            // The service listens on this port, and the player's ServiceUrl points at the same
            // port.
            var port = FreePort();
            _service = new Service(_serviceFolder, port);
            _service.Start();

            DownloadPlayer.ModeShutdownApp = false;
            // Channels is indexed by zone index, so slot 0 is left null and slot 1 holds zone 1.
            // The settings test reads its volume back through Channels[1].
            DownloadPlayer.Channels = new List<SharedPlayerChannel> { null, new TestZone(new PlayerSettings { Index = 1 }) };
            DownloadPlayer.GeneralSettings = new GeneralSettings
            {
                ApplicationPath = _app,
                DataPath = Path.Combine(_app, "data"),
                MediaPath = Path.Combine(_app, "media"),
                LicenceKey = "TEST-KEY",
                ServiceUrl = "http://127.0.0.1:" + port + "/"
            };
            DownloadPlayer.DownloaderSettings = new DownloadConfiguration();
        }

        public void Dispose()
        {
            // The downloader is stopped before the service and the folder, so a running pass does
            // not write into a root being deleted.
            _downloader?.Stop();
            _service.Stop();
            Directory.Delete(_root, true);
        }

        [Fact]
        public void DownloadPassFetchesTheZoneDatabaseAndMediaOnceThenNothingAgain()
        {
            // No local database exists yet, so the check downloads zone 1's data.db and returns
            // true.
            Assert.True(CheckforUpdate(false, new PlayerSettings { Index = 1 }));
            Assert.False(DownloadDatabase.Check0KDatabase(_app, 1));

            // The first pass has no media, so it fetches all three files and reports Completed.
            var first = RunPass();

            Assert.Equal(3, first["FilesDownloaded"].Value<int>());
            Assert.Equal((int)DistributionStatus.Completed, first["Status"].Value<int>());
            Assert.Equal(3, _downloader.TotalDownloaded);
            foreach (var name in MediaFiles)
            {
                Assert.Equal(File.ReadAllBytes(Path.Combine(_serviceFolder, "media", name)), File.ReadAllBytes(MediaFile(name)));
            }

            // Write times are taken before the second pass. If they are unchanged afterwards, that
            // pass rewrote no file.
            var written = MediaFiles.Select(name => File.GetLastWriteTimeUtc(MediaFile(name))).ToList();
            var second = RunPass();

            // The second pass finds every file present at its listed size: nothing is fetched, and
            // all three count as complete.
            Assert.Equal(0, second["FilesDownloaded"].Value<int>());
            Assert.Equal(3, second["FilesComplete"].Value<int>());
            Assert.Equal(written, MediaFiles.Select(name => File.GetLastWriteTimeUtc(MediaFile(name))).ToList());
        }

        /// <summary>
        /// settingsMinutesFromZone moves the settings' LastUpdated from the zone's time. With 0 the
        /// two are equal, so there is no update. With -60 the settings are an hour older than the
        /// zone, so the database is fetched.
        /// </summary>
        [Theory]
        [InlineData(false, true, 0, false)]  // the zone is no newer than the settings: no update
        [InlineData(false, true, -60, true)] // the zone is newer
        [InlineData(true, true, 0, true)]    // forced
        [InlineData(false, false, 0, true)]  // no database yet
        public void UpdateCheckDownloadsTheDatabaseOnlyWhenNeeded(bool force, bool databasePresent, int settingsMinutesFromZone, bool expected)
        {
            var database = DownloadDatabase.DatabasePathFile(_app, 1);
            if (databasePresent)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(database));
                // "old" is 3 bytes, so a file longer than 3 bytes afterwards means the downloaded
                // database replaced it.
                File.WriteAllText(database, "old");
            }

            var settings = new PlayerSettings { Index = 1, LastUpdated = ZoneUpdated.AddMinutes(settingsMinutesFromZone) };
            var downloadManager = new DownloadDatabase();

            Assert.Equal(expected, downloadManager.CheckforUpdate(force, _app, settings, DownloadPlayer.DownloaderSettings, DownloadPlayer.GeneralSettings));
            Assert.Equal(expected, File.ReadAllBytes(database).Length > 3);
            // The zone record is read whatever the result. The time is compared in UTC because
            // ZoneUpdated is UTC.
            Assert.Equal(ZoneUpdated, downloadManager.Zone.LastUpdated.ToUniversalTime());
            Assert.Equal(11, downloadManager.Zone.ZoneId);
        }

        [Fact]
        public void DownloadsRunOnlyOnAllowedDaysAndHours()
        {
            // The pass must run in the hour the ranges are made from: the last seconds of an hour are waited out.
            while (DateTime.Now.Minute == 59 && DateTime.Now.Second >= 50)
            {
                Thread.Sleep(1000);
            }

            var now = DateTime.Now;
            // On a Monday, today is "Mon" and otherDay is "Tuesday". The allowed-days list is
            // expected to match both the three-letter and the full form.
            var today = now.DayOfWeek.ToString().Substring(0, 3);
            var otherDay = now.AddDays(1).DayOfWeek.ToString();
            var hour = now.Hour;

            // Empty days and empty hours leave downloads unrestricted.
            Assert.True(DownloadHelper.DownloadTimeReady("", ""));
            Assert.True(DownloadHelper.DownloadTimeReady(otherDay + "," + today, ""));
            Assert.False(DownloadHelper.DownloadTimeReady(otherDay, ""));
            // At 14:xx, "14-15" contains the current hour and is allowed, while "15-16" is not.
            Assert.True(DownloadHelper.DownloadTimeReady("", hour + "-" + (hour + 1)));
            Assert.False(DownloadHelper.DownloadTimeReady("", (hour + 1) + "-" + (hour + 2)));
            // A range over midnight that leaves out only this hour.
            Assert.False(DownloadHelper.DownloadTimeReady(today, (hour + 1) % 24 + "-" + hour));

            // Outside the allowed hours a pass fetches nothing.
            CheckforUpdate(true, new PlayerSettings { Index = 1 });
            // Set on the shared settings object that the next pass reads. At 14:xx this gives
            // "15-14", which leaves out only the current hour.
            DownloadPlayer.DownloaderSettings.AllowedDownloadHours = (hour + 1) % 24 + "-" + hour;
            var pass = RunPass();

            Assert.Equal(0, pass["FilesDownloaded"].Value<int>());
            Assert.Equal(DistributionProjectStatusErrorMessage.WarningDownloadsStoppedBySettings, pass["Message"].Value<string>());
            // The media folder must be absent or empty, so no file was written.
            Assert.False(Directory.Exists(DownloadPlayer.GeneralSettings.MediaPath) && Directory.GetFiles(DownloadPlayer.GeneralSettings.MediaPath).Any());
        }

        [Fact]
        public void DiskUsageLevelsAndAFullDiskStopsDownloads()
        {
            try
            {
                DiskUsageMonitor.GetDiskUsage(_root, 101, 101);
                Assert.Equal(DiskUsageStatus.Normal, DiskUsageMonitor.Status);
                DiskUsageMonitor.GetDiskUsage(_root, 0, 101);
                Assert.Equal(DiskUsageStatus.Warning, DiskUsageMonitor.Status);
                DiskUsageMonitor.GetDiskUsage(_root, 0, 0);
                Assert.Equal(DiskUsageStatus.Stop, DiskUsageMonitor.Status);

                // NativeDownloader checks the disk named by DiskSpaceManagement before a pass.
                DiskUsageMonitor.GetDiskUsage(_root, 101, 101);
                // The database is fetched first, so the pass has files to fetch and only the disk
                // status holds it back.
                CheckforUpdate(true, new PlayerSettings { Index = 1 });
                // The root's disk, with both levels at 0, gives Stop, as the checks above showed.
                DownloadPlayer.DownloaderSettings.DiskSpaceManagement = _root;
                DownloadPlayer.DownloaderSettings.DiskSpaceWarning = 0;
                DownloadPlayer.DownloaderSettings.DiskSpaceThreshold = 0;
                var pass = RunPass();

                Assert.Equal(DiskUsageStatus.Stop, DiskUsageMonitor.Status);
                Assert.Equal(0, pass["FilesDownloaded"].Value<int>());
                Assert.Equal(DistributionProjectStatusErrorMessage.ErrorDiskFull, pass["Message"].Value<string>());
            }
            finally
            {
                // DiskUsageMonitor.Status is static. Resetting it to Normal keeps a later test's
                // passes from being stopped as if the disk were full.
                DiskUsageMonitor.GetDiskUsage(_root, 101, 101);
            }
        }

        [Fact]
        public void AFileOfTheWrongSizeIsFetchedAgainAndAFailedDownloadIsReported()
        {
            Assert.False(CheckforUpdate(false, new PlayerSettings { Index = 2 }));

            CheckforUpdate(true, new PlayerSettings { Index = 1 });
            Directory.CreateDirectory(DownloadPlayer.GeneralSettings.MediaPath);
            // "short" is 5 bytes against the 1000 listed, so the pass fetches one.wav again. It
            // then has its full 1000 bytes.
            File.WriteAllText(MediaFile("one.wav"), "short");
            // The service's copy of two.wav is not the size the database gives; three.wav is gone.
            File.WriteAllText(Path.Combine(_serviceFolder, "media", "two.wav"), "wrong size");
            // three.wav then gives 404. The pass is expected to leave no .part file and no
            // wrong-sized two.wav, to count only one.wav and to report Failed.
            File.Delete(Path.Combine(_serviceFolder, "media", "three.wav"));

            var pass = RunPass();

            Assert.Equal(1000, new FileInfo(MediaFile("one.wav")).Length);
            Assert.False(File.Exists(MediaFile("two.wav")));
            Assert.False(File.Exists(MediaFile("three.wav")));
            Assert.Empty(Directory.GetFiles(DownloadPlayer.GeneralSettings.MediaPath, "*.part"));
            Assert.Equal((int)DistributionStatus.Failed, pass["Status"].Value<int>());
            Assert.Equal(1, pass["FilesDownloaded"].Value<int>());
            Assert.Equal(1, _downloader.TotalDownloaded);
        }

        [Fact]
        public void ServiceSettingsReachOnlyStoredSettingsSoTheLicenceStaysRefused()
        {
            File.WriteAllText(Path.Combine(_serviceFolder, "settings.json"),
                "[{\"ZoneIndex\":0,\"Name\":\"LicenceStatus\",\"Value\":\"1\"},{\"ZoneIndex\":1,\"Name\":\"MasterVolume\",\"Value\":\"40\"}]");

            CheckforUpdate(true, new PlayerSettings { Index = 1 });
            RunPass();

            Assert.Equal(LicenceStatus.Disabled, DownloadPlayer.GeneralSettings.LicenceStatus);
            Assert.Equal(40, DownloadPlayer.Channels[1].Settings.MasterVolume);
        }

        private bool CheckforUpdate(bool force, PlayerSettings settings)
        {
            // Each call uses a fresh DownloadDatabase with the shared static settings.
            return new DownloadDatabase().CheckforUpdate(force, _app, settings, DownloadPlayer.DownloaderSettings, DownloadPlayer.GeneralSettings);
        }

        /// <summary>
        /// Starts the downloader (or asks it for another pass) and returns the distribution status
        /// the pass reported to the service.
        /// </summary>
        private JToken RunPass()
        {
            // The report count before the pass lets the wait below recognise the new report.
            var before = DistributionReports().Count;
            if (_downloader == null)
            {
                _downloader = new NativeDownloader(DownloadPlayer.DownloaderSettings);
                _downloader.Start();
            }
            else
            {
                // Later passes in the same test reuse the running downloader.
                _downloader.RequestRestart(1);
            }

            // Both a new report and a Complete daemon status are required before the result is
            // read.
            Assert.True(WaitUntil(() => DistributionReports().Count > before && _downloader.DaemonStatus == DownloadDaemonStatus.Complete, 30), "no download pass reported");
            return DistributionReports().Last();
        }

        private List<JToken> DistributionReports()
        {
            var log = Path.Combine(_serviceFolder, "distribution.log");
            if (!File.Exists(log))
                return new List<JToken>();
            return File.ReadAllLines(log).Select(line => JObject.Parse(line.Split('\t')[2])["DistributionProject"]).ToList();
        }

        private string MediaFile(string name)
        {
            return Path.Combine(DownloadPlayer.GeneralSettings.MediaPath, name);
        }
    }
}
