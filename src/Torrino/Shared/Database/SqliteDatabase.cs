using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Data.Sqlite;
using Torrino.Shared.Downloader;
using Torrino.Shared.Player;

namespace Torrino.Shared.Database
{
    /// <summary>
    /// Reads a zone's data.db (tables as in schema.sql). A connection is opened for each query, so
    /// a data.db replaced by the downloader is read afresh; query errors go to the caller.
    /// </summary>
    public class SqliteDatabase : IDataSource
    {
        private const string TrackColumns = "t.track_id, t.file_name, t.server_path, t.media_type, t.artist, t.artist_id, t.title, t.genre, t.bpm, t.duration";

        public SqliteDatabase(int channelIndex, string dataSource)
        {
            DataSource = dataSource;
        }

        /// <summary>Path of the data.db file.</summary>
        public string DataSource { get; set; }

        public int PlaylistId(string dateRequired)
        {
            return Query("SELECT playlist_id FROM daily_playlists WHERE date = @p0", r => Convert.ToInt32(r["playlist_id"]), dateRequired).FirstOrDefault();
        }

        public int ProfileCount(string id)
        {
            return ProfileRefs(id).Count;
        }

        public List<string> ProfileRefs(string id)
        {
            return LoadReferencePlaylist(Convert.ToInt32(id), ProfileType.Unknown, false, 0);
        }

        public int PlaylistCount(string id)
        {
            return LoadPlaylist(Convert.ToInt32(id)).Count;
        }

        /// <summary>
        /// The profiles of a type that start on the date's day, by start time. Every Events profile is
        /// listed, with or without a timetable row.
        /// </summary>
        public List<ProfileItem> LoadTimeTable(ProfileType profileType, DateTime date)
        {
            return Query("SELECT p.profile_id, p.name, p.shuffle, p.play_order, p.bpm_order, t.start_time " +
                         "FROM profiles p LEFT JOIN timetable t ON t.profile_id = p.profile_id AND (t.day IS NULL OR t.day = @p1) " +
                         "WHERE p.profile_type = @p0 AND (t.profile_id IS NOT NULL OR @p0 = 'Events') ORDER BY t.start_time",
                r => new ProfileItem
                {
                    ProfileId = Convert.ToInt32(r["profile_id"]),
                    ProfileTypeId = profileType,
                    PlaylistName = Convert.ToString(r["name"]),
                    Shuffle = Convert.ToInt32(r["shuffle"]) != 0,
                    PlayOrder = Convert.ToString(r["play_order"]),
                    BpmOrder = Convert.ToInt32(r["bpm_order"]),
                    StartDate = date.Date,
                    StartTime = date.Date + (r["start_time"] is string start ? TimeSpan.Parse(start) : TimeSpan.Zero)
                },
                profileType.ToString(), (int)date.DayOfWeek);
        }

        public List<TrackInfo> LoadDownloads()
        {
            return Query("SELECT file_name, server_path, file_size FROM tracks ORDER BY track_id", ReadTrackInfo);
        }

        /// <summary>The files of the Events profiles.</summary>
        public List<TrackInfo> LoadEventTracks()
        {
            return Query("SELECT file_name, server_path, file_size FROM tracks WHERE track_id IN (SELECT pt.track_id FROM profile_tracks pt " +
                         "JOIN profiles p ON p.profile_id = pt.profile_id WHERE p.profile_type = 'Events') ORDER BY track_id", ReadTrackInfo);
        }

        public List<InterruptItem> LoadInterrupts()
        {
            return Query("SELECT key, file_name, command, args FROM interrupts", r => new InterruptItem
            {
                Key = Convert.ToString(r["key"]),
                FileName = Convert.ToString(r["file_name"]),
                CommandId = ParseEnum(Convert.ToString(r["command"]), PlayerCommands.None),
                Arguments = Convert.ToString(r["args"])
            });
        }

        /// <summary>A daily playlist: its tracks at their times of day.</summary>
        public List<PlayItem> LoadPlaylist(int playlistId)
        {
            return Query("SELECT " + TrackColumns + ", d.play_time FROM daily_playlist_tracks d JOIN tracks t ON t.track_id = d.track_id " +
                         "WHERE d.playlist_id = @p0 ORDER BY d.play_time", r =>
            {
                var item = ReadPlayItem(r);
                item.PlayTime24Hrs = Convert.ToString(r["play_time"]);
                item.PlayTimeInSeconds = (long)TimeSpan.Parse(item.PlayTime24Hrs).TotalSeconds;
                return item;
            }, playlistId);
        }

        public List<PlayItem> LoadSkins()
        {
            return LoadTracks("WHERE t.track_id IN (SELECT track_id FROM skins) ORDER BY t.track_id");
        }

        /// <summary>
        /// A profile's tracks in the profile's order; distinct keeps the first of a repeated track.
        /// </summary>
        public List<PlayItem> LoadPlaylist(int profileId, ProfileType profileTypeId, bool distinct, int playOrderId)
        {
            return Query(ProfileTracksSql(distinct, TrackColumns), ReadPlayItem, profileId);
        }

        public List<string> LoadReferencePlaylist(int profileId, ProfileType profileTypeId, bool distinct, int playOrderId)
        {
            return Query(ProfileTracksSql(distinct, "t.track_id"), r => Convert.ToString(r["track_id"]), profileId);
        }

        /// <summary>Adverts played at the next track change, by time of day.</summary>
        public List<PlayItem> LoadAdverts()
        {
            return LoadAdvertRows(false);
        }

        /// <summary>Adverts that interrupt the music at their time of day.</summary>
        public List<PlayItem> LoadTimedAdverts()
        {
            return LoadAdvertRows(true);
        }

        /// <summary>A visual profile's items (the profile comes from that visual type's timetable).</summary>
        public List<PlayItem> LoadVisuals(ProfileType visualType, int profileId)
        {
            var items = LoadPlaylist(profileId, visualType, false, 0);
            items.ForEach(i => i.IsVisual = true);
            return items;
        }

        /// <summary>Each advert file once, whatever its times.</summary>
        public List<PlayItem> LoadDistinctAdverts()
        {
            var items = LoadTracks("WHERE t.track_id IN (SELECT track_id FROM adverts) ORDER BY t.track_id");
            items.ForEach(i => i.IsAdvert = true);
            return items;
        }

        /// <summary>Every file of the zone.</summary>
        public List<PlayItem> LoadLibrary()
        {
            return LoadTracks("ORDER BY t.artist, t.title");
        }

        public List<PlayItem> LoadEra(string era)
        {
            return LoadTracks("WHERE t.era = @p0 ORDER BY t.artist, t.title", era);
        }

        public List<PlayItem> LoadGenre(string genre)
        {
            return LoadTracks("WHERE t.genre = @p0 ORDER BY t.artist, t.title", genre);
        }

        /// <summary>Tracks whose title contains the text.</summary>
        public List<PlayItem> LoadTitle(string title)
        {
            return LoadTracks("WHERE t.title LIKE @p0 ORDER BY t.title", "%" + title + "%");
        }

        /// <summary>Tracks whose artist contains the text.</summary>
        public List<PlayItem> LoadArtist(string artist)
        {
            return LoadTracks("WHERE t.artist LIKE @p0 ORDER BY t.artist, t.title", "%" + artist + "%");
        }

        /// <summary>
        /// The track a reference names: its track id or its file name. Null when there is none.
        /// </summary>
        public PlayItem LoadReference(string reference)
        {
            return LoadTracks("WHERE CAST(t.track_id AS TEXT) = @p0 OR t.file_name = @p0 LIMIT 1", reference).FirstOrDefault();
        }

        /// <summary>The genres, none selected.</summary>
        public List<QueryRecord> GetStyles()
        {
            return LoadRecords("SELECT DISTINCT genre FROM tracks WHERE genre <> ''", false);
        }

        /// <summary>The eras, all selected.</summary>
        public List<QueryRecord> GetEras()
        {
            return LoadRecords("SELECT DISTINCT era FROM tracks WHERE era <> ''", true);
        }

        /// <summary>The BPMs, all selected.</summary>
        public List<QueryRecord> GetBpms()
        {
            return LoadRecords("SELECT DISTINCT bpm FROM tracks WHERE bpm > 0", true);
        }

        /// <summary>
        /// Nothing is held open between queries, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        private List<PlayItem> LoadAdvertRows(bool timed)
        {
            return Query("SELECT " + TrackColumns + ", a.play_time, a.monday, a.tuesday, a.wednesday, a.thursday, a.friday, a.saturday, a.sunday " +
                         "FROM adverts a JOIN tracks t ON t.track_id = a.track_id WHERE a.timed = @p0 ORDER BY a.play_time", r =>
            {
                var item = ReadPlayItem(r);
                item.IsAdvert = true;
                item.Timed = timed;
                item.PlayTime24Hrs = Convert.ToString(r["play_time"]);
                item.PlayTimeInSeconds = (long)TimeSpan.Parse(item.PlayTime24Hrs).TotalSeconds;
                item.ValidMonday = Convert.ToInt32(r["monday"]) != 0;
                item.ValidTuesday = Convert.ToInt32(r["tuesday"]) != 0;
                item.ValidWednesday = Convert.ToInt32(r["wednesday"]) != 0;
                item.ValidThursday = Convert.ToInt32(r["thursday"]) != 0;
                item.ValidFriday = Convert.ToInt32(r["friday"]) != 0;
                item.ValidSaturday = Convert.ToInt32(r["saturday"]) != 0;
                item.ValidSunday = Convert.ToInt32(r["sunday"]) != 0;
                return item;
            }, timed ? 1 : 0);
        }

        /// <summary>Tracks of the tracks table (alias t) that the where/order clause picks.</summary>
        private List<PlayItem> LoadTracks(string clauses, params object[] values)
        {
            return Query("SELECT " + TrackColumns + " FROM tracks t " + clauses, ReadPlayItem, values);
        }

        /// <summary>One record a row of the single-column query.</summary>
        private List<QueryRecord> LoadRecords(string sql, bool selected)
        {
            return Query(sql, r => new QueryRecord { Selected = selected });
        }

        private static string ProfileTracksSql(bool distinct, string columns)
        {
            if (distinct)
            {
                return "SELECT " + columns + ", MIN(pt.position) AS first_position FROM profile_tracks pt JOIN tracks t ON t.track_id = pt.track_id " +
                       "WHERE pt.profile_id = @p0 GROUP BY t.track_id ORDER BY first_position";
            }

            return "SELECT " + columns + " FROM profile_tracks pt JOIN tracks t ON t.track_id = pt.track_id WHERE pt.profile_id = @p0 ORDER BY pt.position";
        }

        /// <summary>
        /// A track row as a play item the player can play from the media folder.
        /// </summary>
        private static PlayItem ReadPlayItem(SqliteDataReader r)
        {
            var mediaType = ParseEnum(Convert.ToString(r["media_type"]), PlayItemType.Music);
            var duration = Convert.ToInt32(r["duration"]);

            return new PlayItem
            {
                TrackId = Convert.ToString(r["track_id"]),
                FileName = Convert.ToString(r["file_name"]),
                ServerPath = Convert.ToString(r["server_path"]),
                Artist = Convert.ToString(r["artist"]),
                ArtistId = Convert.ToInt32(r["artist_id"]),
                Title = Convert.ToString(r["title"]),
                Genre1 = Convert.ToString(r["genre"]),
                Bpm = Convert.ToInt32(r["bpm"]),
                DurationInSeconds = duration,
                Duration = TimeSpan.FromSeconds(duration).ToString(@"hh\:mm\:ss"),
                MediaType = mediaType,
                BaseMediaType = (int)mediaType,
                IsAdvert = mediaType == PlayItemType.Advert,
                HasAudio = mediaType == PlayItemType.Music || mediaType == PlayItemType.Advert || mediaType == PlayItemType.Audio || mediaType == PlayItemType.Video,
                HasVideo = mediaType == PlayItemType.Video,
                IsParent = true
            };
        }

        private static TrackInfo ReadTrackInfo(SqliteDataReader r)
        {
            return new TrackInfo
            {
                FileName = Convert.ToString(r["file_name"]),
                ServerPath = Convert.ToString(r["server_path"]),
                FileSize = Convert.ToInt64(r["file_size"])
            };
        }

        private static T ParseEnum<T>(string value, T defaultValue) where T : struct
        {
            return Enum.TryParse(value, true, out T result) ? result : defaultValue;
        }

        /// <summary>Runs the query with its values as @p0, @p1...; one result a row.</summary>
        private List<T> Query<T>(string sql, Func<SqliteDataReader, T> read, params object[] values)
        {
            var results = new List<T>();
            // FailIfMissing: a missing data.db is an error, not a new empty file.
            using (var connection = new SqliteConnection("Data Source=" + DataSource + ";Version=3;FailIfMissing=True;"))
            using (var command = new SqliteCommand(sql, connection))
            {
                connection.Open();
                for (var i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        results.Add(read(reader));
                    }
                }
            }

            return results;
        }
    }
}
