using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayerService;
using Torrino.Shared.Configuration;
using Torrino.Shared.Database;
using Torrino.Shared.Player;
using Torrino.Shared.Player.App;
using Torrino.Shared.Player.Command;
using Xunit;

using static DownloadPlayerTests.TestSupport;

namespace DownloadPlayerTests
{
    /// <summary>
    /// Jukebox (Discover) requests queued at the central service's stand-in reach a zone with its
    /// jukebox on: the zone's own handler queues or refuses them, and the snapshots it sends on a
    /// track change are recorded by the stand-in.
    /// </summary>
    [Collection("Player")]
    public class JukeboxTests : IDisposable
    {
        private const int Zone = 1;
        private const int ZoneId = 11;

        // 1-3 and 5 have their file in media/, 4 has none; 5 is the event playlist's only track.
        private const string Tracks =
            "INSERT INTO tracks (track_id, file_name, artist, title, duration) VALUES " +
            "(1, 't1.wav', 'Ann', 'One', 180), (2, 't2.wav', 'Bob', 'Two', 180), (3, 't3.wav', 'Cy', 'Three', 180), " +
            "(4, 't4.wav', 'Dee', 'Four', 180), (5, 't5.wav', 'Eve', 'Five', 180);" +
            "INSERT INTO profiles (profile_id, profile_type, name, shuffle) VALUES (1, 'Music', 'Morning', 0), (2, 'Events', 'Party', 0);" +
            "INSERT INTO profile_tracks (profile_id, track_id, position) VALUES (1, 1, 1), (1, 2, 2), (1, 3, 3), (1, 4, 4), (2, 5, 1);" +
            "INSERT INTO timetable (profile_id, day, start_time) VALUES (1, NULL, '00:00:00');";

        private readonly string _root = Path.Combine(Path.GetTempPath(), "jukebox-" + Guid.NewGuid().ToString("N"));
        private readonly string _app;
        private readonly string _discover;
        private readonly Service _service;
        private TestZone _zone;

        public JukeboxTests()
        {
            _app = Path.Combine(_root, "player");
            _discover = Path.Combine(_root, "service", "discover", ZoneId.ToString());
            Directory.CreateDirectory(_discover);
            Directory.CreateDirectory(Path.Combine(_app, "media"));
            foreach (var file in new[] { "t1.wav", "t2.wav", "t3.wav", "t5.wav" })
            {
                // t4.wav is never written, so a request for track 4 is refused as
                // MissingFromPlayer.
                File.WriteAllBytes(Path.Combine(_app, "media", file), new byte[100]);
            }

            var port = FreePort();
            _service = new Service(Path.Combine(_root, "service"), port);
            _service.Start();

            DownloadPlayer.GeneralSettings = new GeneralSettings
            {
                ApplicationPath = _app,
                DataPath = Path.Combine(_app, "data"),
                MediaPath = Path.Combine(_app, "media"),
                ServiceUrl = "http://127.0.0.1:" + port + "/"
            };
            DownloadPlayer.DownloaderSettings = new DownloadConfiguration();

            var database = DownloadDatabase.DatabasePathFile(_app, Zone);
            // The database goes straight to the player's path, so no download is needed before the
            // zone starts.
            CreateDatabase(database, Tracks);
        }

        public void Dispose()
        {
            // Paused, the zone's jukebox stops asking for requests.
            if (_zone?.Jukebox != null)
            {
                _zone.Jukebox.Enabled = false;
            }

            _service.Stop();
            Directory.Delete(_root, true);
        }

        private TestZone StartZone()
        {
            // The zone is built with its jukebox on. The assert after RunInit checks that the
            // jukebox was created.
            _zone = new TestZone(new PlayerSettings { Index = Zone, ZoneId = ZoneId, JukeboxEnabled = true, CrossFade = new CrossFade() });
            _zone.RunInit();
            Assert.NotNull(_zone.Jukebox);
            return _zone;
        }

        /// <summary>Queues the requests at the stand-in, as a user does (README).</summary>
        private void Request(params int[] trackIds)
        {
            // ChannelTrackRequestId is 100 plus the track id, so the request for track 2 is 102,
            // which the snapshot must carry back.
            var tracks = trackIds.Select(id => new JObject { ["TrackId"] = id, ["ChannelTrackRequestId"] = 100 + id });
            File.WriteAllText(Path.Combine(_discover, "requests.json"), new JObject { ["MaxNumberOfPreviousTracks"] = 5, ["RequestedTracks"] = new JArray(tracks) }.ToString());
        }

        /// <summary>The latest snapshot the stand-in recorded, once it satisfies the condition.</summary>
        private JObject Snapshot(Func<JObject, bool> condition)
        {
            JObject snapshot = null;
            WaitFor(() =>
            {
                try
                {
                    snapshot = JObject.Parse(File.ReadAllText(Path.Combine(_discover, "snapshot.json")));
                    return condition(snapshot);
                }
                catch (IOException)
                {
                    return false;
                }
            });
            return snapshot;
        }

        private static JToken Track(JObject snapshot, string status, int trackId) =>
            snapshot["Tracks"].FirstOrDefault(t => (string)t["TrackPlaybackStatusId"] == status && (int)t["TrackId"] == trackId);

        [Fact]
        public void Requested_Track_Is_Queued_And_Plays_Next()
        {
            var zone = StartZone();

            Request(2);
            // Once the zone takes the request, track 2 is expected in the next slot.
            WaitFor(() => zone.Jukebox.Requests.Count == 1);
            Assert.Equal("2", zone.NextPlaying.TrackId);

            // Next plays the request and takes it off the queue.
            SharedPlayerChannel.RunCommand(zone, new ChannelCommand(PlayerCommands.Next));

            Assert.Equal("2", zone.NowPlaying.TrackId);
            Assert.Equal(0, zone.Jukebox.Requests.Count);
            var snapshot = Snapshot(s => Track(s, "Now", 2) != null);
            Assert.Equal(102, (int)Track(snapshot, "Now", 2)["ChannelTrackRequestId"]);
            Assert.Equal("RequestSuccessful", (string)Track(snapshot, "Now", 2)["TrackRequestStatusId"]);
        }

        [Fact]
        public void Requests_Are_Refused_With_Their_Reason()
        {
            // Track 3 is disabled on the zone; the event playlist reads the zone's disabled list.
            new PlaylistIo(Zone, _app).AppendChannelExceptions(Zone, "3", MusicExceptionType.Exceptions);
            var zone = StartZone();
            var party = new ProfileItem { ProfileTypeId = Torrino.Shared.Database.ProfileType.Events, PlaylistName = "Party" };
            // The Party events playlist holds only track 5, so the Next that follows makes 5 the
            // playing track.
            SharedPlayerChannel.RunCommand(zone, new ChannelCommand(PlayerCommands.LoadPlaylist, party, false, false));
            SharedPlayerChannel.RunCommand(zone, new ChannelCommand(PlayerCommands.Next));
            Assert.Equal("5", zone.NowPlaying.TrackId);
            // Queuing t1.wav directly puts track 1 in the jukebox queue, so the later request for
            // 1 is refused as AlreadyRequested.
            SharedPlayerChannel.RunCommand(zone, new ChannelCommand(PlayerCommands.QueueByFileName, "t1.wav"));
            Assert.Equal(1, zone.Jukebox.Requests.Count);

            // Queued, playing, disabled, not in the library, file missing; then one that is taken.
            Request(1, 5, 3, 99, 4, 2);
            // Two tracks stay queued: 1 from the direct queue and 2, the one request taken. The
            // other five are refused.
            WaitFor(() => zone.Jukebox.Requests.Count == 2);
            Assert.Equal(new[] { "1", "2" }, zone.Jukebox.Requests.Items.Select(i => i.TrackId));

            // The next track change sends the refusals with their reason, once.
            SharedPlayerChannel.RunCommand(zone, new ChannelCommand(PlayerCommands.Next));
            // Track 1, first in the queue, plays after the Next, and 2 becomes next.
            var snapshot = Snapshot(s => Track(s, "Now", 1) != null);
            var rejected = snapshot["Tracks"].Where(t => (string)t["TrackPlaybackStatusId"] == "Rejected")
                .ToDictionary(t => (int)t["TrackId"], t => (string)t["TrackRejectionMessageId"]);
            Assert.Equal("AlreadyRequested", rejected[1]);
            Assert.Equal("CurrentlyPlaying", rejected[5]);
            Assert.Equal("UserDisabled", rejected[3]);
            Assert.Equal("MissingFromZoneCollection", rejected[99]);
            Assert.Equal("MissingFromPlayer", rejected[4]);
            // Exactly the five refusals appear, and track 2 is not among them.
            Assert.Equal(5, rejected.Count);
            Assert.Equal("RequestRetrieved", (string)Track(snapshot, "Next", 2)["TrackRequestStatusId"]);
            // Track 5, which played before, is listed as Previous.
            Assert.NotNull(Track(snapshot, "Previous", 5));
            // The refusals are sent only once: the zone's Rejects list empties after the snapshot.
            WaitFor(() => zone.Jukebox.Rejects.Count == 0);
        }

        /// <summary>
        /// Fails the test with "timed out" if the condition does not hold within the limit given to
        /// WaitUntil.
        /// </summary>
        private static void WaitFor(Func<bool> condition) => Assert.True(WaitUntil(condition, 20), "timed out");
    }
}
