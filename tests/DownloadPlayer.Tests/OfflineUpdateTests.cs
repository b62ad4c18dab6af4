/*
 * Tests offline updates from a mounted device. Each test builds a fresh temp tree with an app
 * folder (data/1, media) and a device folder (update/1, media), then points the static
 * DownloadPlayer settings, channels and log file at it. The nested DiskUpdate subclass drives
 * SharedDiskUpdate either through its own Start loop or by calling the update step directly.
 * MakeUpdate writes the device's database, its md5 file and an encrypted instruction file, and
 * StartZone gets zone 1 playing old.wav so a test can watch new.wav replace it. Dispose puts the
 * log file back, removes a token file only if the constructor created it, and deletes the tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using DownloadPlayerWindows;
using Torrino.Shared.Common.Security;
using Torrino.Shared.Configuration;
using Torrino.Shared.Encryption;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using Torrino.Shared.Player.App;
using Xunit;
using File = System.IO.File;
using SecurityFile = Torrino.Shared.Common.Security.File;

using static DownloadPlayerTests.TestSupport;

namespace DownloadPlayerTests
{
    /// <summary>
    /// The "Player" collection keeps these tests from running in parallel with PlaybackTests, which
    /// also replaces DownloadPlayer's static settings, channels and downloader.
    /// </summary>
    [Collection("Player")]
    public class OfflineUpdateTests : IDisposable
    {
        /// <summary>
        /// The licence key used by the settings, the instruction rows and the name of the marker
        /// file written on the device, and passed to CheckDatabaseIsValid.
        /// </summary>
        private const string Licence = "SHOP-0001";

        /// <summary>
        /// A unique folder for each test instance, so no test sees another's files.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "offline-" + Guid.NewGuid().ToString("N"));
        private readonly string _app;
        private readonly string _device;
        /// <summary>
        /// The token file is looked up beside the test binaries and created only when absent;
        /// _ownToken records whether this instance created it, so Dispose deletes only a file the
        /// test made.
        /// </summary>
        private readonly string _tokenFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SecurityFile.TokenFileName);
        private readonly bool _ownToken;
        /// <summary>
        /// Saved here because the constructor points the log into the temp tree and Dispose must
        /// restore it.
        /// </summary>
        private readonly string _logFile = LogWriter.LogFile;

        public OfflineUpdateTests()
        {
            _app = Path.Combine(_root, "app");
            _device = Path.Combine(_root, "usb");
            Directory.CreateDirectory(Path.Combine(_app, "data", "1"));
            Directory.CreateDirectory(Path.Combine(_app, "media"));
            Directory.CreateDirectory(Path.Combine(_device, "update", "1"));
            Directory.CreateDirectory(Path.Combine(_device, "media"));
            _ownToken = !File.Exists(_tokenFile);
            if (_ownToken)
                File.WriteAllText(_tokenFile, "test-token");
            LogWriter.LogFile = Path.Combine(_root, "test.log");

            // Kept false while the zone lives; Dispose sets it back to true before disposing the
            // channel.
            DownloadPlayer.ModeShutdownApp = false;
            DownloadPlayer.GeneralSettings = new GeneralSettings
            {
                ApplicationPath = _app, DataPath = Path.Combine(_app, "data"), MediaPath = Path.Combine(_app, "media"),
                LicenceKey = Licence, MachineKey = "0A0B0C0D0E0F", DaysOfflineAllowed = 7, ServiceUrl = "http://127.0.0.1:1/"
            };
            // DiskUpdate's base constructor reads these settings, so it must not be built before
            // this line has run.
            DownloadPlayer.DownloaderSettings = new DownloadConfiguration { DeviceMountedbyOs = true, DeviceMountPoint = _device };
            // Entry 0 is null so that Channels[1] is the zone whose Index is 1, matching the
            // channel-group-1 folders data/1 and update/1.
            DownloadPlayer.Channels = new List<SharedPlayerChannel> { null, new NativePlayer(new PlayerSettings { Index = 1, ZoneId = 11, MasterVolume = 100, CheckForUpdatesInSeconds = 100000 }) };
        }

        public void Dispose()
        {
            DownloadPlayer.ModeShutdownApp = true;
            DownloadPlayer.Channels[1].Dispose();
            DownloadPlayer.Downloader = null;
            LogWriter.LogFile = _logFile;
            if (_ownToken)
                File.Delete(_tokenFile);
            // A failed delete, for example a file still held open, is ignored so it cannot fail
            // the test.
            try { Directory.Delete(_root, true); } catch (IOException) { }
        }

        /// <summary>The update as the program's StorageUpdateProcess runs it for a mount point.</summary>
        private class DiskUpdate : SharedDiskUpdate
        {
            /// <summary>
            /// Takes the static downloader settings at construction, so a DiskUpdate reflects
            /// whatever the test constructor set.
            /// </summary>
            public DiskUpdate() : base(DownloadPlayer.DownloaderSettings)
            {
            }

            public void Apply(string mountPoint)
            {
                // Runs a single update pass for the given mount point at once, without Start's
                // loop, using the configured device update, the file system setting, and the app's
                // data and media folders.
                ProcessStorageUpdate(Settings.DeviceUpdate, mountPoint, Settings.DeviceFileSystem, DownloadPlayer.GeneralSettings.DataPath, DownloadPlayer.GeneralSettings.MediaPath);
            }

            public bool CheckDatabase(string mountPoint)
            {
                // CheckDatabaseIsValid is non-public and is reached by reflection. It is given the
                // licence, channel group 1, the mount point, the zone folder data/1 and the
                // device's update folder, and its bool result is returned.
                var check = typeof(SharedDiskUpdate).GetMethod("CheckDatabaseIsValid", BindingFlags.NonPublic | BindingFlags.Instance);
                return (bool) check.Invoke(this, new object[] { Licence, 1, mountPoint, Path.Combine(DownloadPlayer.GeneralSettings.DataPath, "1"), Path.Combine(mountPoint, "update") });
            }
        }

        /// <summary>A zone database from the shipped schema playing the given files all day.</summary>
        private static void MakeDatabase(string path, params string[] files)
        {
            var sql = new StringBuilder();
            sql.Append("INSERT INTO profiles (profile_id, profile_type, name, shuffle) VALUES (1, 'Music', 'Day', 0);");
            sql.Append("INSERT INTO timetable VALUES (1, NULL, '00:00:00');");
            // Track ids and positions in profile 1 both start at 1: for ("a.wav", "b.wav") the
            // tracks are 1 and 2, each 3 long. File names go into the SQL unescaped, so they must
            // not contain an apostrophe.
            for (var i = 0; i < files.Length; i++)
                sql.AppendFormat("INSERT INTO tracks (track_id, file_name, title, duration) VALUES ({0}, '{1}', '{1}', 3); INSERT INTO profile_tracks VALUES (1, {0}, {0});", i + 1, files[i]);
            CreateDatabase(path, sql.ToString());
        }

        /// <summary>
        /// The device's update/1 folder (channel group 1): data.db with new.wav, its md5 (or a wrong one),
        /// and update.txt encrypted with the security token as the service writes it.
        /// </summary>
        private void MakeUpdate(string instruction, bool md5Good = true)
        {
            var folder = Path.Combine(_device, "update", "1");
            MakeDatabase(Path.Combine(folder, "data.db"), "new.wav");
            // The line follows the md5sum layout "hash  name"; a bad checksum is 32 zeros, which
            // never matches the real hash.
            File.WriteAllText(Path.Combine(folder, "data.db.md5"), (md5Good ? Md5Sum.GetMd5(Path.Combine(folder, "data.db")) : new string('0', 32)) + "  data.db\n");
            var plain = Path.Combine(_root, "update.plain");
            // A header row and then one tab-separated row of licence, zone and channel group; the
            // plain copy is kept in _root, outside the device.
            File.WriteAllText(plain, "LicenceKey\tZone\tChannelGroup\n" + instruction + "\n");
            // Encrypted with the security token under the instruction file name that
            // SharedDiskUpdate looks for.
            new FileEncryption(SecurityFile.Token()).EncryptFile(plain, Path.Combine(folder, SharedDiskUpdate.FileUpdateInstruction));
        }

        /// <summary>Zone 1 playing old.wav, which the downloader fetched before; returns the files it plays.</summary>
        private List<string> StartZone()
        {
            WriteWav(Path.Combine(_app, "media", "old.wav"), 3);
            MakeDatabase(Path.Combine(_app, "data", "1", "data.db"), "old.wav");
            var downloader = new SharedDownloader(DownloadPlayer.DownloaderSettings);
            // Sets TotalDownloaded to 1 by reflection, standing for an earlier finished download,
            // before the zone starts.
            typeof(SharedDownloader).GetProperty("TotalDownloaded").SetValue(downloader, 1);
            DownloadPlayer.Downloader = downloader;
            var played = new List<string>();
            // The event can come from the player's thread, so the list is only touched under its
            // lock, both here and where tests read it.
            DownloadPlayer.Channels[1].PlayTrackEvent += (s, e) => { lock (played) played.Add(e.Item.FileName); };
            DownloadPlayer.Channels[1].Start();
            WaitUntil(() => { lock (played) return played.Contains("old.wav"); }, 20);
            return played;
        }

        [Fact]
        public void DeviceUpdate_ReplacesTheZoneContent_MarksTheDevice_AndIsNotAppliedTwice()
        {
            var played = StartZone();

            // The device: instructions for this licence, media in media/, the scripts in its root.
            MakeUpdate(Licence + "\t1\t1");
            WriteWav(Path.Combine(_device, "media", "new.wav"), 3);
            // Each script appends one line to scripts.log, so two lines reading pre then post show
            // that both ran in that order.
            File.WriteAllText(Path.Combine(_device, "pre-update.sh"), "echo pre >> \"" + Path.Combine(_root, "scripts.log") + "\"\n");
            File.WriteAllText(Path.Combine(_device, "post-update.sh"), "echo post >> \"" + Path.Combine(_root, "scripts.log") + "\"\n");
            var log = new List<string>();
            EventHandler<LogEventArgs> handler = (s, e) => { lock (log) log.Add(e.Message); };
            LogWriter.LogChangedEvent += handler;
            var update = new DiskUpdate();
            try
            {
                // Start runs the update on its own. The waits need the licence marker file on the
                // device, both script lines, and then new.wav playing in the zone.
                update.Start();
                WaitUntil(() => File.Exists(Path.Combine(_device, Licence)) && File.Exists(Path.Combine(_root, "scripts.log")) && File.ReadAllLines(Path.Combine(_root, "scripts.log")).Length == 2, 90);
                WaitUntil(() => { lock (played) return played.Contains("new.wav"); }, 20);
            }
            finally
            {
                // In finally so the update stops and the log handler is removed even when a wait
                // throws.
                update.Stop();
                LogWriter.LogChangedEvent -= handler;
            }

            lock (log) Assert.Contains("Update Running, Stopping Player", log);
            Assert.Equal(File.ReadAllBytes(Path.Combine(_device, "update", "1", "data.db")), File.ReadAllBytes(Path.Combine(_app, "data", "1", "data.db")));
            Assert.True(File.Exists(Path.Combine(_app, "media", "new.wav")));
            // The marker named after the licence holds "OK", and the certificate in the app folder
            // records the licence.
            Assert.Equal("OK", File.ReadAllText(Path.Combine(_device, Licence)));
            Assert.Contains("Licence=" + Licence, File.ReadAllText(Path.Combine(_app, Certificate.CertificateFileName)));
            Assert.Equal(new[] { "pre", "post" }, File.ReadAllLines(Path.Combine(_root, "scripts.log")));
            lock (played) Assert.Contains("new.wav", played);

            // The device now holds the licence-key file: it is left alone.
            update.Apply(_device);
            Assert.Equal(2, File.ReadAllLines(Path.Combine(_root, "scripts.log")).Length);
        }

        [Fact]
        public void DeviceUpdate_TakesMediaFromTheRoot_AndAppliesTheListedZoneThoughALaterZoneIsNotListed()
        {
            var played = StartZone();
            // Zone 2 is added but has no instruction row.
            DownloadPlayer.Channels.Add(new NativePlayer(new PlayerSettings { Index = 2, ZoneId = 12, CheckForUpdatesInSeconds = 100000 }));
            // Instructions for zone 1 only; the media in the device's root, no media/ folder.
            MakeUpdate(Licence + "\t1\t1");
            // With the device's media folder gone, new.wav exists only in the device root.
            Directory.Delete(Path.Combine(_device, "media"));
            WriteWav(Path.Combine(_device, "new.wav"), 3);

            new DiskUpdate().Apply(_device);

            Assert.True(File.Exists(Path.Combine(_device, Licence)));
            Assert.True(File.Exists(Path.Combine(_app, "media", "new.wav")));
            // The unlisted zone 2 gets no database, although zone 1's update is still applied.
            Assert.False(File.Exists(Path.Combine(_app, "data", "2", "data.db")));
            Assert.True(WaitUntil(() => { lock (played) return played.Contains("new.wav"); }, 20));
        }

        [Fact]
        public void RootDatabase_IsTakenOnlyWithInstructionsForThisLicence()
        {
            var target = Path.Combine(_app, "data", "1", "data.db");
            // A database in the device root with no instruction file is refused and not copied.
            MakeDatabase(Path.Combine(_device, "data.db"), "root.wav");
            Assert.False(new DiskUpdate().CheckDatabase(_device));
            Assert.False(File.Exists(target));

            MakeUpdate(Licence + "\t1\t1");
            Assert.True(new DiskUpdate().CheckDatabase(_device));
            // The copied file matches the root data.db, not the one MakeUpdate put in update/1.
            Assert.Equal(File.ReadAllBytes(Path.Combine(_device, "data.db")), File.ReadAllBytes(target));
        }

        [Theory]
        [InlineData("***ALL***\t1\t1", true, true)]
        [InlineData("OTHER-0002\t1\t1", true, false)]
        [InlineData(Licence + "\t2\t1", true, false)]
        [InlineData(Licence + "\t1\t1", false, false)]
        public void UpdateInstructions_DecideWhetherTheDatabaseIsTaken(string instruction, bool md5Good, bool accepted)
        {
            MakeUpdate(instruction, md5Good);
            var target = Path.Combine(_app, "data", "1", "data.db");
            var log = new List<string>();
            EventHandler<LogEventArgs> handler = (s, e) => { lock (log) log.Add(e.Message); };
            LogWriter.LogChangedEvent += handler;
            try
            {
                Assert.Equal(accepted, new DiskUpdate().CheckDatabase(_device));
                Assert.Equal(accepted, File.Exists(target));
                if (!accepted)
                {
                    // Through the whole update the device is refused with the code's message, and nothing is applied.
                    new DiskUpdate().Apply(_device);
                    lock (log) Assert.Contains("USB attached but not valid update for this license", log);
                    Assert.False(File.Exists(target));
                    Assert.False(File.Exists(Path.Combine(_device, Licence)));
                }
            }
            finally
            {
                LogWriter.LogChangedEvent -= handler;
            }
        }
    }
}
