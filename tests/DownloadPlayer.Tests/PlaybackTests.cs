/*
 * Plays real short WAV files through NativePlayer zones and checks what the zones start and
 * report. The constructor gives each test a temp media folder and sets DownloadPlayer's static
 * settings. TimetableZone writes t1.wav and t2.wav and a zone-1 database whose timetable plays
 * them, marks the downloads as done and returns an unstarted zone. Run records every
 * PlayTrackEvent into _started, starts the zone, waits for the first track, runs the test's step,
 * and always disposes the zone. Other tests call the zone's On* methods directly without starting
 * it, to check play state, position, pause and seek. The last test covers RamDiskFileSystem's
 * cache of the items about to play.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DownloadPlayerWindows;
using Torrino.Shared.Configuration;
using Torrino.Shared.Device;
using Torrino.Shared.Encryption;
using Torrino.Shared.Player;
using Torrino.Shared.Player.App;
using Xunit;
using SecurityFile = Torrino.Shared.Common.Security.File;

using static DownloadPlayerTests.TestSupport;

namespace DownloadPlayerTests
{
    /// <summary>
    /// Shares the "Player" collection with OfflineUpdateTests, so the static DownloadPlayer state
    /// is never changed by both classes at once.
    /// </summary>
    [Collection("Player")]
    public class PlaybackTests : IDisposable
    {
        private readonly string _root;
        private readonly string _media;

        public PlaybackTests()
        {
            _root = Path.Combine(Path.GetTempPath(), "playback-" + Guid.NewGuid().ToString("N"));
            _media = Path.Combine(_root, "media");
            Directory.CreateDirectory(_media);
            // The service URL is loopback port 9, where these tests start no service.
            DownloadPlayer.GeneralSettings = new GeneralSettings { ApplicationPath = _root, MediaPath = _media, LicenceKey = "TEST-KEY", ServiceUrl = "http://127.0.0.1:9/" };
            DownloadPlayer.DownloaderSettings = new DownloadConfiguration();
            // False while a test runs; Dispose sets it back to true.
            DownloadPlayer.ModeShutdownApp = false;
        }

        public void Dispose()
        {
            DownloadPlayer.ModeShutdownApp = true;
            try { Directory.Delete(_root, true); } catch (IOException) { }
        }

        private NativePlayer Zone(int crossFade)
        {
            // Index 1 and ZoneId 1 tie the zone to the data/1 database; crossFade becomes the
            // zone's CrossFade.Duration in seconds.
            return new NativePlayer(new PlayerSettings
            {
                Index = 1, ZoneId = 1, ZoneName = "Zone 1", CrossFade = new CrossFade { Duration = crossFade },
                MasterVolume = 100, CheckForUpdatesInSeconds = 100000
            });
        }

        private static PlayItem Track(string fileName, int seconds, int crossFade)
        {
            // Whole seconds derived from DateTime ticks. With seconds = 3 the item starts now and
            // ends now + 3; the zone compares this end with the clock for items that have no audio
            // stream.
            var now = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
            return new PlayItem("1", fileName, fileName)
            {
                MediaType = PlayItemType.Audio, IsParent = true, HasAudio = true, CrossFade = crossFade,
                DurationInSeconds = seconds, StartTimeInSeconds = now, EndTimeInSeconds = now + seconds
            };
        }

        /// <summary>
        /// Zone 1 whose timetable plays the 3 s tracks t1.wav and t2.wav in turn (and the rows
        /// given), with the downloads done.
        /// </summary>
        private NativePlayer TimetableZone(int crossFade, string rows = "")
        {
            WriteWav(Path.Combine(_media, "t1.wav"), 3);
            WriteWav(Path.Combine(_media, "t2.wav"), 3);

            var db = Path.Combine(_root, "data", "1", "data.db");
            // Tracks 1 and 2 sit at positions 1 and 2 of profile 1 ("Day"), which the timetable
            // plays from midnight. Extra rows are appended last, so they can add ids from 3 up.
            CreateDatabase(db,
                "INSERT INTO tracks (track_id, file_name, media_type, artist, title, duration) VALUES (1, 't1.wav', 'Music', 'A', 'One', 3), (2, 't2.wav', 'Music', 'B', 'Two', 3);" +
                "INSERT INTO profiles (profile_id, profile_type, name, shuffle) VALUES (1, 'Music', 'Day', 0);" +
                "INSERT INTO profile_tracks VALUES (1, 1, 1), (1, 2, 2);" +
                "INSERT INTO timetable VALUES (1, NULL, '00:00:00');" + rows);

            var downloader = new SharedDownloader(DownloadPlayer.DownloaderSettings);
            // TotalDownloaded is set to 1 by reflection so the zone finds the downloads already
            // done.
            typeof(SharedDownloader).GetProperty("TotalDownloaded").SetValue(downloader, 1);
            DownloadPlayer.Downloader = downloader;
            return Zone(crossFade);
        }

        /// <summary>The items the zone started: file name, crossfade, time.</summary>
        private readonly List<Tuple<string, int, DateTime>> _started = new List<Tuple<string, int, DateTime>>();

        private List<Tuple<string, int, DateTime>> Started()
        {
            // Returns a copy taken under the lock, so callers can search and index it while more
            // starts are still being recorded.
            lock (_started) return _started.ToList();
        }

        /// <summary>Starts the zone, runs the step once its first track plays, then stops the zone.</summary>
        private void Run(NativePlayer zone, Action whilePlaying)
        {
            // The time is recorded when the event arrives, which is what the gap checks measure.
            zone.PlayTrackEvent += (s, e) => { lock (_started) _started.Add(Tuple.Create(e.Item.FileName, e.Item.CrossFade, DateTime.Now)); };
            try
            {
                zone.Start();
                WaitUntil(() => Started().Count >= 1, 30);
                whilePlaying();
            }
            finally
            {
                // In finally so the zone is disposed and the static downloader cleared even if the
                // step throws.
                zone.Dispose();
                DownloadPlayer.Downloader = null;
            }
        }

        [Fact]
        public void Zone_PlaysTwoTracksInTurn()
        {
            Run(TimetableZone(0), () => WaitUntil(() => Started().Count >= 2, 30));

            var started = Started();
            Assert.True(started.Count >= 2, "tracks started: " + started.Count);
            Assert.Equal(new[] { "t1.wav", "t2.wav" }, started.Take(2).Select(t => t.Item1).ToArray());
            // The next track starts when BassPlayer reports the 3 s file finished by its position.
            var gap = (started[1].Item3 - started[0].Item3).TotalSeconds;
            Assert.InRange(gap, 2.5, 5);
        }

        [Fact]
        public void ReturnToTimeTable_TrackIsFollowedWhenItEnds_AndTheZoneKeepsItsCrossfade()
        {
            var zone = TimetableZone(1);
            // The interrupt's track plays with crossfade -1; the next one follows when it ends.
            int Interrupt() => Started().FindIndex(t => t.Item2 == -1);
            Run(zone, () =>
            {
                zone.RequestCommand(PlayerCommands.ReturnToTimeTable);
                WaitUntil(() => Interrupt() >= 0 && Started().Count > Interrupt() + 1, 15);
            });

            Assert.True(Interrupt() >= 0, "no track started with the interrupt crossfade");
            Assert.True(Started().Count > Interrupt() + 1, "no track followed the interrupt's track");
            // The interrupt's -1 crossfade applies to its track only; the zone's own setting stays
            // at 1.
            Assert.Equal(1, zone.Settings.CrossFade.Duration);
        }

        [Fact]
        public void PlayByFileName_WhilePaused_PlaysTheRequestedFile()
        {
            WriteWav(Path.Combine(_media, "t3.wav"), 3);
            // t3.wav is in the tracks table but in no profile, so only the by-name request can
            // play it.
            var zone = TimetableZone(0, "INSERT INTO tracks (track_id, file_name, media_type, duration) VALUES (3, 't3.wav', 'Music', 3);");
            Run(zone, () =>
            {
                zone.RequestCommand(PlayerCommands.Pause);
                WaitUntil(() => zone.CurrentState == PlayerState.Paused, 5);
                zone.RequestCommand(PlayerCommands.PlayByFileName, "t3.wav");
                WaitUntil(() => Started().Any(t => t.Item1 == "t3.wav"), 10);
            });

            Assert.Contains("t3.wav", Started().Select(t => t.Item1));
        }

        [Fact]
        public void SchedulePlaylist_LoadsTheNamedEventPlaylist()
        {
            WriteWav(Path.Combine(_media, "t3.wav"), 3);
            var zone = TimetableZone(0, "INSERT INTO tracks (track_id, file_name, media_type, duration) VALUES (3, 't3.wav', 'Music', 3);" +
                "INSERT INTO profiles (profile_id, profile_type, name, shuffle) VALUES (2, 'Events', 'Promo', 0); INSERT INTO profile_tracks VALUES (2, 3, 1);");
            Run(zone, () =>
            {
                zone.RequestCommand(PlayerCommands.SchedulePlaylist, "Promo");
                WaitUntil(() => Started().Any(t => t.Item1 == "t3.wav"), 15);
            });

            Assert.Contains("t3.wav", Started().Select(t => t.Item1));
        }

        [Fact]
        public void InterruptKeyboard_PlaysTheAdvertOfItsKey_AndInterruptCameraShowsTheCamera()
        {
            WriteWav(Path.Combine(_media, "sale.wav"), 2);
            // The advert is due on no day, so only the interrupt plays it.
            var zone = TimetableZone(0, "INSERT INTO tracks (track_id, file_name, media_type, duration) VALUES (3, 'sale.wav', 'Advert', 2);" +
                "INSERT INTO adverts (track_id, play_time, monday, tuesday, wednesday, thursday, friday, saturday, sunday) VALUES (3, '00:00:00', 0, 0, 0, 0, 0, 0, 0);" +
                "INSERT INTO interrupts (key, command, args) VALUES ('F5', 'PlayAdvertByName', 'sale.wav');");
            var camera = false;
            Run(zone, () =>
            {
                zone.RequestCommand(PlayerCommands.InterruptKeyboard, "F5");
                WaitUntil(() => Started().Any(t => t.Item1 == "sale.wav"), 10);
                // Attached only after sale.wav has started, so only items that follow set the
                // flag; |= keeps it true once a camera item is seen.
                zone.PlayTrackEvent += (s, e) => camera |= e.Item.MediaType == PlayItemType.Camera;
                zone.RequestCommand(PlayerCommands.InterruptCamera);
                WaitUntil(() => camera, 5);
            });

            Assert.Contains("sale.wav", Started().Select(t => t.Item1));
            Assert.True(camera, "the camera was not shown");
        }

        [Fact]
        public void UnreadableFile_IsReportedUnableToPlay()
        {
            File.WriteAllText(Path.Combine(_media, "bad.wav"), "not a sound file");
            var zone = Zone(0);
            PlayItem unable = null;
            zone.UnableToPlayTrackEvent += (s, e) => unable = e.Item;
            try
            {
                var track = Track("bad.wav", 3, 0);
                // The zone is never started, and the check runs right after the call, so the event
                // must be raised before OnPlayTrack returns.
                zone.OnPlayTrack(track, PlaylistSource.Music);
                // The same item object must be reported, not a copy.
                Assert.Same(track, unable);
            }
            finally
            {
                zone.Dispose();
            }
        }

        [Fact]
        public void ResumeTimetable_DuringAStream_BringsTheTimetablesMusicBack()
        {
            var zone = TimetableZone(0);
            // The index of the stream's start, found under the item name stream.isl.
            int Stream() => Started().FindIndex(t => t.Item1 == "stream.isl");
            Run(zone, () =>
            {
                zone.RequestCommand(PlayerCommands.StreamUrlNow, "http://127.0.0.1:9/live");
                WaitUntil(() => Stream() >= 0, 10);
                zone.RequestCommand(PlayerCommands.ResumeTimetable);
                WaitUntil(() => Started().Count > Stream() + 1, 10);
            });

            Assert.True(Stream() >= 0, "the stream did not start");
            Assert.True(Started().Count > Stream() + 1, "nothing followed the stream");
            // The item after the stream comes from the timetable, t1.wav or t2.wav.
            Assert.StartsWith("t", Started()[Stream() + 1].Item1);
        }

        [Fact]
        public void StillPlaying_IsAnsweredByPositionForAudio_AndByClockForOtherItems()
        {
            WriteWav(Path.Combine(_media, "t1.wav"), 3);
            var zone = Zone(0);
            try
            {
                // Audio with a 1 s crossfade reports its end 1 s early: at position 2 of 3.
                var track = Track("t1.wav", 3, 1);
                zone.OnPlayTrack(track, PlaylistSource.Music);
                Assert.True(zone.OnIsPlayerPlaying(track));
                // An item other than the one playing is not reported as playing.
                Assert.False(zone.OnIsPlayerPlaying(new PlayItem()));
                Thread.Sleep(1300);
                // After about 1.3 s the track is still playing at position 1.
                Assert.True(zone.OnIsPlayerPlaying(track));
                Assert.Equal(1, track.PositionInSeconds);
                // With a 1 s crossfade the 3 s track counts as finished at 3 - 1 = 2.
                WaitUntil(() => !zone.OnIsPlayerPlaying(track), 3);
                Assert.False(zone.OnIsPlayerPlaying(track));
                Assert.Equal(2, track.PositionInSeconds);

                // A video parent has no stream: its scheduled end (less its crossfade) decides.
                var video = new PlayItem("2", "clip.mp4", "Clip") { MediaType = PlayItemType.Video, IsParent = true };
                // With no stream the end time decides: now + 60 is still ahead, so the video is
                // playing.
                video.EndTimeInSeconds = DateTime.Now.Ticks / TimeSpan.TicksPerSecond + 60;
                zone.OnPlayTrack(video, PlaylistSource.Music);
                Assert.True(zone.OnIsPlayerPlaying(video));
                video.CrossFade = 60;
                // A crossfade of 60 moves the end back to now, so it is no longer playing.
                Assert.False(zone.OnIsPlayerPlaying(video));
                video.CrossFade = 0;
                video.EndTimeInSeconds = -1;
                // An end time of -1 counts as still playing.
                Assert.True(zone.OnIsPlayerPlaying(video));
            }
            finally
            {
                zone.Dispose();
            }
        }

        [Fact]
        public void PauseSeekAndStop_ReachThePlayingTrack()
        {
            WriteWav(Path.Combine(_media, "t1.wav"), 10);
            var zone = Zone(0);
            try
            {
                var track = Track("t1.wav", 10, 0);
                zone.OnPlayTrack(track, PlaylistSource.Music);

                // While paused the position stays at 0 after 1.2 s.
                zone.OnChangePlayState(PlayerState.Paused);
                Thread.Sleep(1200);
                Assert.True(zone.OnIsPlayerPlaying(track));
                Assert.Equal(0, track.PositionInSeconds);

                zone.OnChangePlayState(PlayerState.Playing);
                // Seeking to 50 % of 10 s gives position 5; about 1.1 s later it is 6, and
                // Progress is 6 / 10 = 60.
                zone.OnUserSeekChanged(50f);
                Thread.Sleep(1100);
                Assert.True(zone.OnIsPlayerPlaying(track));
                Assert.Equal(6, track.PositionInSeconds);
                Assert.Equal(60, track.Progress);

                // Once the state is set to Dispose the track no longer counts as playing.
                zone.OnChangePlayState(PlayerState.Dispose);
                Assert.False(zone.OnIsPlayerPlaying(track));
            }
            finally
            {
                zone.Dispose();
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RamDisk_CachesTheItemsAboutToPlay_DecryptedWhenEncryptionIsOn(bool encryption)
        {
            // Same token handling as OfflineUpdateTests: the file is created only if absent and
            // deleted in finally only if this test created it.
            var tokenFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SecurityFile.TokenFileName);
            var ownToken = !File.Exists(tokenFile);
            if (ownToken)
                File.WriteAllText(tokenFile, "test-token");
            try
            {
                var ramDisk = Path.Combine(_root, "ram");
                // The plain file lies outside the media folder, so media holds only the copy or
                // the encrypted form.
                var plain = Path.Combine(_root, "t1.wav");
                WriteWav(plain, 1);
                WriteWav(Path.Combine(_media, "t2.wav"), 1);
                var one = new PlayItem("1", "t1.wav", "One") { MediaType = PlayItemType.Audio };
                var two = new PlayItem("2", "t2.wav", "Two") { MediaType = PlayItemType.Audio };
                if (encryption)
                {
                    new FileEncryption(SecurityFile.Token()).EncryptFile(plain, one.LongFileName(_media, true));
                    // Checks that encryption really changed the bytes, so the later equality
                    // proves the cached copy was decrypted.
                    Assert.NotEqual(File.ReadAllBytes(plain), File.ReadAllBytes(one.LongFileName(_media, true)));
                }
                else
                {
                    File.Copy(plain, one.LongFileName(_media, false));
                }

                // Arguments are the zone number 1, the media folder, the RAM folder and whether
                // media files are encrypted.
                var cache = new RamDiskFileSystem(1, _media, ramDisk, encryption);
                // An empty PlayItem in the list must not stop the real item from being cached.
                cache.CacheFiles(new List<PlayItem> { one, new PlayItem() });

                // The copy lies where BassPlayer opens the item, in plain form.
                var cached = one.LongFileName(_media, ramDisk, 1, encryption);
                Assert.StartsWith(Path.Combine(ramDisk, "1"), cached);
                // The cached copy under ram/1 holds the original plain bytes in both modes.
                Assert.Equal(File.ReadAllBytes(plain), File.ReadAllBytes(cached));

                // Items no longer about to play leave the cache; Dispose clears the zone's folder.
                if (!encryption)
                {
                    // Caching a list that holds only t2.wav removes t1.wav's copy and adds
                    // t2.wav's.
                    cache.CacheFiles(new List<PlayItem> { two });
                    Assert.False(File.Exists(cached));
                    Assert.True(File.Exists(two.LongFileName(_media, ramDisk, 1, false)));
                }

                cache.Dispose();
                // Dispose removes the zone's folder ram/1.
                Assert.False(Directory.Exists(Path.Combine(ramDisk, "1")));
            }
            finally
            {
                if (ownToken)
                    File.Delete(tokenFile);
            }
        }
    }
}
