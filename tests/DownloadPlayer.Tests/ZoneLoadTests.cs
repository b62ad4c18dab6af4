/*
 * Checks what a zone loads from a zone database built from schema.sql plus rows given by each
 * test: timetable slots, adverts, interrupts, skins, exception and favourite lists, user
 * playlists, play history and the generated playlist. MakeDatabase writes the file where
 * DownloadDatabase expects it for zone 1, and StartZone sets the static DownloadPlayer settings to
 * this test's folder before running the zone's Init. Several tests call Profile, PlaylistIo,
 * PlayHistory or PlaylistGenerator directly against the same database, so nothing here needs a
 * running player thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Mono.Data.Sqlite;
using Torrino.Shared.Configuration;
using Torrino.Shared.Database;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using Torrino.Shared.Player.App;
using Torrino.Shared.Player.Command;
using Xunit;

using static DownloadPlayerTests.TestSupport;

namespace DownloadPlayerTests
{
    /// <summary>
    /// A zone loads what it plays from a data.db made from the shipped schema.sql.
    /// </summary>
    [Collection("Player")]
    public class ZoneLoadTests : IDisposable
    {
        /// <summary>
        /// Every database, data folder and settings object here belongs to zone 1.
        /// </summary>
        private const int Zone = 1;
        private readonly string _root;

        public ZoneLoadTests()
        {
            _root = Path.Combine(Path.GetTempPath(), "zoneload-" + Guid.NewGuid().ToString("N"));
            // Only media is created here; the data folder comes from the database path or from the
            // test itself.
            Directory.CreateDirectory(Path.Combine(_root, "media"));
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// Builds the database at the zone's usual path and opens it for zone 1. CreateDatabase
        /// runs the schema first and the rows after it, in a single command.
        /// </summary>
        private IDataSource MakeDatabase(string rows)
        {
            var file = DownloadDatabase.DatabasePathFile(_root, Zone);
            CreateDatabase(file, rows);
            return new SqliteDatabase(Zone, file);
        }

        /// <summary>
        /// Four 180-second tracks by two artists who alternate, all in profile 1, "Morning", which
        /// has the shuffle flag set and the tracks at positions 1 to 4.
        /// </summary>
        private const string FourTracks =
            "INSERT INTO tracks (track_id, file_name, artist, title, genre, duration) VALUES " +
            "(1, 't1.mp3', 'Ann', 'One', 'Pop', 180), (2, 't2.mp3', 'Bob', 'Two', 'Rock', 180), " +
            "(3, 't3.mp3', 'Ann', 'Three', 'Pop', 180), (4, 't4.mp3', 'Bob', 'Four', 'Rock', 180);" +
            "INSERT INTO profiles (profile_id, name, shuffle) VALUES (1, 'Morning', 1);" +
            "INSERT INTO profile_tracks (profile_id, track_id, position) VALUES (1, 1, 1), (1, 2, 2), (1, 3, 3), (1, 4, 4);";

        /// <summary>
        /// The handler collects log messages only while Init runs. It is removed in finally, so a
        /// failing Init does not leave it attached to the static event.
        /// </summary>
        private TestZone StartZone(List<string> log)
        {
            // Init reads these statics, so they point at this test's folder before the zone is
            // built.
            DownloadPlayer.GeneralSettings = new GeneralSettings { ApplicationPath = _root, DataPath = Path.Combine(_root, "data"), MediaPath = Path.Combine(_root, "media") };
            DownloadPlayer.DownloaderSettings = new DownloadConfiguration();
            LogWriter.LogFile = Path.Combine(_root, "test.log");
            EventHandler<LogEventArgs> handler = (s, e) => log.Add(e.Message);
            LogWriter.LogChangedEvent += handler;
            try
            {
                var zone = new TestZone(new PlayerSettings { Index = Zone, ZoneId = 10 });
                zone.RunInit();
                return zone;
            }
            finally
            {
                LogWriter.LogChangedEvent -= handler;
            }
        }

        [Fact]
        public void Zone_Init_Loads_Timetable_Adverts_Interrupts_And_User_Playlist()
        {
            // On top of the four tracks: an advert, a scene file used as a skin, a timetable row
            // with no day starting at midnight, an advert play time, and a "Swipe" interrupt whose
            // argument names the advert.
            MakeDatabase(FourTracks +
                "INSERT INTO tracks (track_id, file_name, media_type, duration) VALUES (5, 'ad.mp3', 'Advert', 30), (6, 'Channel1PresetScene1.xml', 'Scene', 0);" +
                "INSERT INTO timetable (profile_id, day, start_time) VALUES (1, NULL, '00:00:00');" +
                "INSERT INTO adverts (track_id, play_time) VALUES (5, '00:00:00');" +
                "INSERT INTO interrupts (key, command, args) VALUES ('Swipe', 'PlayAdvertByName', 'ad.mp3');" +
                "INSERT INTO skins (track_id) VALUES (6);");
            Directory.CreateDirectory(Path.Combine(_root, "data", "1", "playlists"));
            // One line is a file name and the other a track id. Both resolve, which is why the
            // playlist later plays t2.mp3 and t4.mp3.
            File.WriteAllLines(Path.Combine(_root, "data", "1", "playlists", "Mine.txt"), new[] { "t2.mp3", "4" });

            var log = new List<string>();
            var zone = StartZone(log);

            Assert.Contains("Init() Complete.", log);
            Assert.Contains("TimeTable Playlist 4", log);
            Assert.Equal("Morning", zone.PlaylistName);
            Assert.Single(zone.Adverts);
            Assert.Single(zone.Branding);
            // Six entries: the four tracks, the advert and the scene file.
            Assert.Equal(6, zone.Library.Count);
            Assert.Equal(6, zone.Downloads.Count);
            Assert.Equal(new object[] { "ad.mp3" }, zone.Interrupts.Find("Swipe").Args());
            Assert.Equal(new[] { "Mine" }, zone.UserLists.Select(p => p.PlaylistName));

            // A user playlist command changes what the zone plays next.
            SharedPlayerChannel.RunCommand(zone, new ChannelCommand(PlayerCommands.PlayUserPlaylist, "Mine", false, false));
            // The command replaces the slot playlist with the user playlist's tracks; the order is
            // not asserted, hence the sort.
            Assert.Equal("Mine", zone.PlaylistName);
            Assert.Equal(new[] { "t2.mp3", "t4.mp3" }, zone.PlayListItems.Select(i => i.FileName).OrderBy(f => f));
        }

        [Fact]
        public void Missing_Or_Empty_Database_Means_Download_Not_Complete()
        {
            // No file at all counts as an incomplete download (true).
            Assert.True(DownloadDatabase.Check0KDatabase(_root, Zone));
            Directory.CreateDirectory(Path.Combine(_root, "data", "1"));
            File.WriteAllBytes(DownloadDatabase.DatabasePathFile(_root, Zone), new byte[0]);
            // A zero-byte file counts the same as a missing one.
            Assert.True(DownloadDatabase.Check0KDatabase(_root, Zone));

            File.Delete(DownloadDatabase.DatabasePathFile(_root, Zone));
            MakeDatabase(FourTracks);
            // Only a database that holds the schema and rows counts as complete (false).
            Assert.False(DownloadDatabase.Check0KDatabase(_root, Zone));
        }

        [Fact]
        public void Timetable_Gives_The_Slot_Running_At_A_Time()
        {
            // The slot running now starts halfway between midnight and now, the next one halfway
            // between now and midnight; the few seconds around midnight, where they would meet, are waited out.
            while (DateTime.Now.TimeOfDay.TotalSeconds < 5 || DateTime.Now.TimeOfDay.TotalSeconds > 86395)
            {
                // Around midnight the two computed start times would meet or wrap, so the test
                // waits until more than 5 seconds remain on each side of it.
                Thread.Sleep(1000);
            }

            var now = DateTime.Now;
            // Halfway from midnight to now and halfway from now to the next midnight. For example,
            // at 12:00:00 (43200 s) start is 21600 s, 06:00:00, and next is floor((43200 + 86400)
            // / 2) = 64800 s, 18:00:00.
            var start = TimeSpan.FromSeconds(Math.Floor(now.TimeOfDay.TotalSeconds / 2));
            var next = TimeSpan.FromSeconds(Math.Floor((now.TimeOfDay.TotalSeconds + 86400) / 2));
            string At(TimeSpan time) => time.ToString(@"hh\:mm\:ss");
            // DayOfWeek as an int runs from 0 for Sunday to 6 for Saturday, which is why tomorrow
            // is (today + 1) % 7.
            var today = (int)now.DayOfWeek;
            // Profile 1 starts every day at midnight, 2 today at start, 3 every day at next, 4
            // tomorrow at start; profile 5 is an Events playlist with no timetable row.
            var database = MakeDatabase(
                "INSERT INTO profiles (profile_id, profile_type, name) VALUES (1, 'Music', 'Early'), (2, 'Music', 'Now'), (3, 'Music', 'Later'), (4, 'Music', 'Tomorrow'), (5, 'Events', 'Party');" +
                $"INSERT INTO timetable (profile_id, day, start_time) VALUES (1, NULL, '00:00:00'), (2, {today}, '{At(start)}'), " +
                $"(3, NULL, '{At(next)}'), (4, {(today + 1) % 7}, '{At(start)}');");

            var profile = new Profile(Zone, _root);
            profile.Load(Zone, database, ProfileType.Music, now);

            // Loaded for today, in order of start time; profile 4 belongs to another day and is
            // left out.
            Assert.Equal(new[] { 1, 2, 3 }, profile.Items.Select(i => i.ProfileId));
            Assert.Equal(2, profile.CurrentProfile(false).ProfileId);
            Assert.Equal(3, profile.CurrentProfile(true).ProfileId);
            // The slot runs from its start to the next slot. With true, the length counts only
            // from now, so a few seconds of slack allow for the clock moving on between now and
            // the call.
            Assert.Equal((int)(next - start).TotalSeconds, profile.PlaylistDuration(2, false));
            Assert.InRange(profile.PlaylistDuration(2, true), (int)(next - now.TimeOfDay).TotalSeconds - 5, (int)(next - now.TimeOfDay).TotalSeconds + 1);
            // An unknown profile id gives 0 seconds.
            Assert.Equal(0, profile.PlaylistDuration(99, true));
            // Name lookup ignores case.
            Assert.Equal(3, profile.SelectProfileByName("later").ProfileId);
            // "Party" is an Events profile, so a Music load does not hold it.
            Assert.Null(profile.SelectProfileByName("Party"));

            // On the following day, profile 4 takes profile 2's place.
            profile.Load(Zone, database, ProfileType.Music, now.AddDays(1));
            Assert.Equal(new[] { 1, 4, 3 }, profile.Items.Select(i => i.ProfileId));

            // Event playlists are listed without a timetable row.
            profile.Load(Zone, database, ProfileType.Events, now);
            Assert.Equal("Party", profile.Items.Single().PlaylistName);
        }

        [Fact]
        public void Exception_Lists_And_User_Playlists_Are_Kept_In_Files()
        {
            var database = MakeDatabase(FourTracks);
            var io = new PlaylistIo(Zone, _root);

            // The second identical append adds nothing. Entries stay as written, as a file name or
            // as a track id.
            io.AppendChannelExceptions(Zone, "t1.mp3", MusicExceptionType.Exceptions);
            io.AppendChannelExceptions(Zone, "t1.mp3", MusicExceptionType.Exceptions);
            io.AppendChannelExceptions(Zone, "3", MusicExceptionType.Exceptions);
            io.AppendChannelExceptions(Zone, "t2.mp3", MusicExceptionType.Favorites);
            Assert.Equal(new[] { "t1.mp3", "3" }, io.ReadChannelExceptions(Zone, MusicExceptionType.Exceptions));
            Assert.True(io.IsDisabled(Zone, database.LoadReference("t1.mp3")));
            // The entry "3" is a track id, so t3.mp3 counts as disabled even though its file name
            // is not listed.
            Assert.True(io.IsDisabled(Zone, database.LoadReference("t3.mp3")));
            Assert.False(io.IsDisabled(Zone, database.LoadReference("t2.mp3")));

            // Resolves each entry through the database to an item, disables the exceptions and
            // marks the favourites.
            io.LoadExceptionList(Zone, database);
            Assert.Equal(new[] { "t1.mp3", "t3.mp3" }, io.PlayerDisabled.Select(i => i.FileName));
            Assert.All(io.PlayerDisabled, i => Assert.False(i.Enabled));
            Assert.True(io.PlayerFavorites.Single().Favorite);

            // Removing one entry leaves the others in their order.
            io.RemoveChannelExceptions(Zone, "t1.mp3", MusicExceptionType.Exceptions);
            Assert.Equal(new[] { "3" }, io.ReadChannelExceptions(Zone, MusicExceptionType.Exceptions));

            // User playlists: create, append without repeats, delete (kept for sync), synchronise.
            io.SavePlaylist("Mine", new string[0]);
            // Saving to an existing name appends, and t2.mp3 is not repeated on the next save.
            io.SavePlaylist("Mine", new[] { "t1.mp3", "t2.mp3" });
            io.SavePlaylist("Mine", new[] { "t2.mp3", "t3.mp3" });
            Assert.Equal(new[] { "t1.mp3", "t2.mp3", "t3.mp3" }, io.GetPlaylistsForSync(Zone).Single().Tracks);
            // Lookup ignores case, and the playlist's type is User.
            Assert.Equal(ProfileType.User, io.SelectUserPlaylistByName("mine").ProfileTypeId);

            io.RemoveUserPlaylist("Mine");
            Assert.Null(io.SelectUserPlaylistByName("Mine"));
            // A removed playlist is no longer selectable but is still listed for sync, marked
            // Deleted.
            Assert.True(io.GetPlaylistsForSync(Zone).Single().Deleted);

            // The given set replaces the local user playlists, so only "Shop" is left.
            io.SynchronisePlaylists(Zone, database, new List<ZonePlaylist> { new ZonePlaylist { Name = "Shop", Tracks = new List<string> { "t4.mp3" } } });
            Assert.Equal(new[] { "Shop" }, io.UserPlaylists.Select(p => p.PlaylistName));
            Assert.Equal(new[] { "t4.mp3" }, io.GetPlaylistsForSync(Zone).Single().Tracks);
        }

        /// <summary>
        /// Only the id, artist and file name are filled in, which are the fields the history checks
        /// use.
        /// </summary>
        private static PlayItem Track(string id, string artist) => new PlayItem { TrackId = id, Artist = artist, FileName = id + ".mp3" };

        [Fact]
        public void Play_History_Checks_Track_And_Artist_Depth()
        {
            var history = new PlayHistory();

            // Recording: a repeat within the track depth collides but is still recorded.
            Assert.True(history.Add(Track("1", "Ann"), 2, 0, false, true, false, 10, 0, out _));
            // Track 1 sits within a track depth of 2, so the result is false and the position is
            // 0, the index of the earlier copy; the item is recorded all the same, making two.
            Assert.False(history.Add(Track("1", "Ann"), 2, 0, false, true, false, 10, 0, out var position));
            Assert.Equal(0, position);
            Assert.Equal(2, history.Items.Count);

            // Artist depth, not applied for featured-artist play or when the playlist is too short for it.
            history.Add(Track("2", "Bob"), 0, 0, false, true, false, 10, 0, out _);
            // History is now 1 Ann, 1 Ann, 2 Bob. An artist depth of 2 reaches back to Ann, so
            // this fails, while a depth of 1 sees only Bob and passes. The featured-artist flag,
            // or a playlist length of 2, lets the same check pass.
            Assert.False(history.Add(Track("3", "Ann"), 0, 2, true, false, false, 10, 0, out _));
            Assert.True(history.Add(Track("3", "Ann"), 0, 1, true, false, false, 10, 0, out _));
            Assert.True(history.Add(Track("3", "Ann"), 0, 2, true, false, true, 10, 0, out _));
            Assert.True(history.Add(Track("3", "Ann"), 0, 2, true, false, false, 2, 0, out _));

            // A check leaves the history alone and looks back only maxPrevious items.
            Assert.False(history.Add(Track("1", "Cy"), 3, 0, true, false, false, 10, 0, out position));
            Assert.Equal(1, position);
            Assert.True(history.Add(Track("1", "Cy"), 3, 0, true, false, false, 10, 1, out _));
            Assert.Equal(3, history.Items.Count);

            // Retention keeps the last maxPrevious items.
            history.Add(Track("4", "Dee"), 0, 0, false, true, false, 10, 2, out _);
            Assert.Equal(new[] { "2", "4" }, history.Items.Select(i => i.TrackId));
        }

        [Fact]
        public void Generator_Builds_The_Slot_Playlist_In_Each_Mode()
        {
            var database = MakeDatabase(FourTracks);
            var generator = new PlaylistGenerator(Zone, _root);
            var history = new PlayHistory();
            // The history's last artist is Ann, so a shuffled playlist must open with Bob.
            history.Items.Add(Track("9", "Ann"));

            // Same arguments for both paths; only the state flag and the slot duration change
            // between calls.
            List<PlayItem> Generate(bool shuffle, int duration, bool state = false) => state
                ? generator.GenerateState(Zone, database, 1, shuffle, ProfileType.Music, true, 1, 1, false, "", 0, history, false, 0, 0, "", duration, false)
                : generator.Generate(Zone, database, 1, shuffle, ProfileType.Music, true, 1, 1, false, "", 0, history, false, 0, 0, "", duration, false);

            // RetainPreviousState has nothing to carry on with before a first generation.
            Assert.Empty(Generate(true, 0, true));

            // Not shuffled: the profile's order, cut to the slot's length.
            Assert.Equal(new[] { "1", "2", "3", "4" }, Generate(false, 0).Select(i => i.TrackId));
            // Two 180-second tracks fit in 400 seconds, and a third would reach 540.
            Assert.Equal(new[] { "1", "2" }, Generate(false, 400).Select(i => i.TrackId));
            Assert.False(generator.DailyPlaylist);

            // Shuffled: never starting with the artist just played.
            for (var run = 0; run < 5; run++)
            {
                Assert.Equal("Bob", Generate(true, 0)[0].Artist);
            }

            // RetainPreviousState carries on after the last track played from the kept order.
            var kept = Generate(true, 0).Select(i => i.TrackId).ToList();
            // Marks the second track of the kept order as the last one played, so the next state
            // generation resumes at the third and wraps the first two to the end.
            history.Items.Add(Track(kept[1], "x"));
            Assert.Equal(kept.Skip(2).Concat(kept.Take(2)), Generate(true, 0, true).Select(i => i.TrackId));

            // A daily playlist for today replaces the profile and plays by the clock.
            using (var connection = new SqliteConnection("Data Source=" + database.DataSource + ";Version=3;"))
            {
                connection.Open();
                // Daily playlist 7 holds track 4 at 10:00 and track 2 at 09:30, inserted out of
                // time order.
                using (var command = new SqliteCommand("INSERT INTO daily_playlists VALUES (7, @date); INSERT INTO daily_playlist_tracks VALUES (7, 4, '10:00:00'), (7, 2, '09:30:00');", connection))
                {
                    // The date is stored in the yyyy-MM-dd form, using today's date so the
                    // generator finds it for today.
                    command.Parameters.AddWithValue("@date", DateTime.Now.ToString("yyyy-MM-dd"));
                    command.ExecuteNonQuery();
                }
            }

            var daily = Generate(true, 0);
            Assert.True(generator.DailyPlaylist);
            // Ordered by clock time even though shuffle is on: 09:30 is 34200 seconds and 10:00 is
            // 36000.
            Assert.Equal(new long[] { 34200, 36000 }, daily.Select(i => i.PlayTimeInSeconds));
        }
    }
}
