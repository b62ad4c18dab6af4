/*
 * Checks start-up: reading the general, downloader and zone settings files from a temporary
 * folder, and Program.StartService and StopService. Missing files are created with defaults, and
 * edits made by hand or by the running player survive a second read. ModeShutdownApp and
 * LogWriter.Level are static, so the constructor clears the first, the level is captured when the
 * instance is built, and Dispose restores both for the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DownloadPlayerWindows;
using Torrino.Shared.Configuration;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using Torrino.Shared.Player.App;
using Xunit;

namespace DownloadPlayerTests
{
    [Collection("Player")]
    public class StartupTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "startup-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Captured at construction so that Dispose can put back whatever level the previous test
        /// left.
        /// </summary>
        private readonly LogMode _logLevel = LogWriter.Level;

        public StartupTests()
        {
            Directory.CreateDirectory(_folder);
            DownloadPlayer.ModeShutdownApp = false;
        }

        public void Dispose()
        {
            LogWriter.Level = _logLevel;
            DownloadPlayer.ModeShutdownApp = false;
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// What Program.Main does before it starts the player.
        /// </summary>
        private void ReadSettings()
        {
            DownloadPlayer.GeneralSettings = new GeneralSettings();
            // Read receives the folder, and a missing file is written there with defaults. The
            // downloader and zone reads below take no folder, yet the test finds their files in
            // _folder as well.
            DownloadPlayer.GeneralSettings.Read(_folder);
            DownloadPlayer.DownloaderSettings = new DownloadConfiguration();
            DownloadPlayer.DownloaderSettings.Read();
        }

        [Fact]
        public void SettingsFilesGetDefaultsAndKeepChangesAcrossARestart()
        {
            var general = Path.Combine(_folder, GeneralConfiguration.FileName);
            ReadSettings();
            var zone = new PlayerSettings { Index = 1 };
            // With Index 1 the zone's file is zone1.cfg.
            zone.Read();

            // Missing files give the defaults, pointing at this machine, and are written.
            Assert.Equal("http://127.0.0.1:8091/", DownloadPlayer.GeneralSettings.ServiceUrl);
            Assert.Contains("Remoteip=127.0.0.1", File.ReadAllLines(general));
            Assert.Contains("Channels=1", File.ReadAllLines(general));
            Assert.Contains("Updatemountedbyos=False", File.ReadAllLines(Path.Combine(_folder, DownloadConfiguration.FileName)));
            Assert.Contains("Mastervolume=100", File.ReadAllLines(Path.Combine(_folder, "zone1.cfg")));

            // A person edits the general file (and drops a line); the service sets a zone's volume,
            // which NativeServer saves through DownloadPlayer.SaveSettings.
            File.WriteAllLines(general, File.ReadAllLines(general)
                .Where(line => !line.StartsWith("Channels="))
                .Select(line => line == "Remoteport=8090" ? "Remoteport=8099" : line));
            // Null slot 0 keeps the list index equal to the zone's Index, so SaveSettings(1) finds
            // this zone.
            DownloadPlayer.Channels = new List<SharedPlayerChannel> { null, new NativePlayer(zone) };
            DownloadPlayer.Channels[1].UpdateSetting("MasterVolume", 40);
            DownloadPlayer.SaveSettings(1);

            // A second read works as a restart: the edited port 8099 is picked up, and the dropped
            // Channels line returns as its default of 1 and is written back.
            ReadSettings();
            var reread = new PlayerSettings { Index = 1 };
            reread.Read();
            Assert.Equal(8099, DownloadPlayer.GeneralSettings.HttpPort);
            Assert.Equal(40, reread.MasterVolume);
            Assert.Equal(1, DownloadPlayer.GeneralSettings.Channels);
            Assert.Contains("Channels=1", File.ReadAllLines(general));
        }

        [Fact]
        public void StartServiceStartsEveryPartAndStopServiceEndsTheZoneThreads()
        {
            ReadSettings();
            // Two zones plus the unused slot 0 give TotalChannels 3.
            DownloadPlayer.GeneralSettings.Channels = 2;

            Program.StartService();

            Assert.True(DownloadPlayer.IsRunning);
            Assert.Equal(3, DownloadPlayer.TotalChannels);
            Assert.Null(DownloadPlayer.Channels[0]);
            Assert.IsType<NativeServer>(DownloadPlayer.Server);
            Assert.IsType<NativeDownloader>(DownloadPlayer.Downloader);
            Assert.True(File.Exists(Path.Combine(_folder, "zone2.cfg")));
            // Private thread fields read by reflection, so the test can wait on the threads ending
            // after StopService.
            var field = typeof(SharedPlayerChannel).GetField("_playerThread", BindingFlags.Instance | BindingFlags.NonPublic);
            var threads = DownloadPlayer.Channels.Skip(1).Select(channel => (Thread) field.GetValue(channel)).ToList();
            // The downloader's thread ends too, before the next test clears ModeShutdownApp.
            threads.Add((Thread) typeof(SharedDownloader).GetField("_downloadThread", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(DownloadPlayer.Downloader));
            Assert.All(threads, thread => Assert.NotNull(thread));

            Program.StopService();

            Assert.True(DownloadPlayer.ModeShutdownApp);
            Assert.False(DownloadPlayer.IsRunning);
            // Each zone thread and the downloader thread must end within 10 seconds once
            // StopService has set ModeShutdownApp.
            Assert.All(threads, thread => Assert.True(thread.Join(10000)));
        }
    }
}
