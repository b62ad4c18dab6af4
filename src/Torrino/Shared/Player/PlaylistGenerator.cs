using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torrino.Shared.Database;
using Torrino.Shared.Logging;

namespace Torrino.Shared.Player
{
    /// <summary>
    /// Builds the playlist of a timetable slot from the zone's database with Playlist's own rules.
    /// The order it builds is kept in data/zone/playlist-profile.txt (one track id a line) so that
    /// RetainPreviousState can carry on with it.
    /// </summary>
    public class PlaylistGenerator
    {
        /// <summary>
        /// The zone's PlaylistGenerationMode; any other value (0 by default) builds a new order
        /// each time the slot loads.
        /// </summary>
        public enum PlaylistGeneratorMode
        {
            /// <summary>Carry on with the order built last time, after the last track played.</summary>
            RetainPreviousState = 1
        }

        private const string PlayOrderBpm = "Bpm";

        private readonly string _rootDirectory;

        /// <summary>For Playlist's own shuffle and reference-file reader.</summary>
        private readonly Playlist _playlist;

        public PlaylistGenerator(int channelIndex, string rootDirectory)
        {
            _rootDirectory = rootDirectory;
            _playlist = new Playlist(rootDirectory);
        }

        /// <summary>True when the playlist built is the date's daily playlist (played by the clock).</summary>
        public bool DailyPlaylist { get; private set; }

        /// <summary>
        /// Today's daily playlist when there is one; otherwise the profile's tracks, ordered by BPM
        /// (playOrder "Bpm"), by featured artist, shuffled against collisions or as listed, with
        /// a shuffled list starting at a track that does not collide with the recent play history,
        /// then cut to what fits in playlistDuration seconds (0: no limit).
        /// </summary>
        public List<PlayItem> Generate(int channelIndex, IDataSource database, int profileId, bool shuffle, ProfileType profileTypeId, bool distinct, int artistCollisionDepth, int trackCollisionDepth, bool evenChristmas, string playOrder, int bpmDirection, PlayHistory playback, bool featuredArtist, int featuredArtistMax, int insertRatioAudio, string mediaPath, int playlistDuration, bool encryption)
        {
            if (LoadDaily(database, out var daily))
            {
                return daily;
            }

            var items = database.LoadPlaylist(profileId, profileTypeId, distinct, 0);

            if (string.Equals(playOrder, PlayOrderBpm, StringComparison.OrdinalIgnoreCase))
            {
                items = Playlist.BuildBpm(channelIndex, items, 0, (PlaylistSortType)bpmDirection, artistCollisionDepth, trackCollisionDepth);
            }
            else if (featuredArtist)
            {
                items = Playlist.FeaturedArtist(channelIndex, items, evenChristmas, featuredArtistMax);
            }
            else if (shuffle)
            {
                items = _playlist.ShuffleArray(channelIndex, items, artistCollisionDepth, trackCollisionDepth, evenChristmas, insertRatioAudio);
                // Start at the first track clear of the recent play history.
                items = StartAt(items, items.FindIndex(i => Playlist.CheckCollision(channelIndex, playback.Items, i, artistCollisionDepth, trackCollisionDepth)));
            }
            else if (evenChristmas)
            {
                items = Playlist.EvenChristmasFunction(channelIndex, items);
            }

            SaveState(channelIndex, profileId, items);
            return FitDuration(items, playlistDuration);
        }

        /// <summary>
        /// Today's daily playlist when there is one; otherwise the order Generate kept for the
        /// profile, less tracks no longer in it, carrying on after the last of them in the play
        /// history. Empty when nothing was kept (the caller then generates).
        /// </summary>
        public List<PlayItem> GenerateState(int channelIndex, IDataSource database, int profileId, bool shuffle, ProfileType profileTypeId, bool distinct, int artistCollisionDepth, int trackCollisionDepth, bool evenChristmas, string playOrder, int bpmDirection, PlayHistory playback, bool featuredArtist, int featuredArtistMax, int insertRatioAudio, string mediaPath, int playlistDuration, bool encryption)
        {
            if (LoadDaily(database, out var daily))
            {
                return daily;
            }

            // The kept order, less the tracks no longer in the profile.
            var profile = database.LoadPlaylist(profileId, profileTypeId, distinct, 0);
            var items = _playlist.LoadReferenceFile(StateFile(channelIndex, profileId))
                .Select(id => profile.Find(i => i.TrackId == id)).Where(i => i != null).ToList();

            // Carry on after the most recent history entry the list holds.
            var last = playback.Items.FindLast(h => items.Exists(i => i.TrackId == h.TrackId));
            items = StartAt(items, last == null ? 0 : items.FindIndex(i => i.TrackId == last.TrackId) + 1);

            return FitDuration(items, playlistDuration);
        }

        private bool LoadDaily(IDataSource database, out List<PlayItem> items)
        {
            var playlistId = database.PlaylistId(DateTime.Now.ToString("yyyy-MM-dd"));
            DailyPlaylist = playlistId > 0;
            items = DailyPlaylist ? database.LoadPlaylist(playlistId) : null;
            return DailyPlaylist;
        }

        /// <summary>The list from index start on, then the tracks before it; as it is when start is below 1.</summary>
        private static List<PlayItem> StartAt(List<PlayItem> items, int start)
        {
            return start > 0 ? items.Skip(start).Concat(items.Take(start)).ToList() : items;
        }

        /// <summary>The first tracks that fit in the seconds given (at least one); all when 0.</summary>
        private static List<PlayItem> FitDuration(List<PlayItem> items, int playlistDuration)
        {
            if (playlistDuration <= 0)
            {
                return items;
            }

            var total = 0;
            var count = 0;
            while (count < items.Count && (count == 0 || total + items[count].DurationInSeconds <= playlistDuration))
            {
                total += items[count].DurationInSeconds;
                count++;
            }

            return items.GetRange(0, count);
        }

        private string StateFile(int channelIndex, int profileId)
        {
            return Path.Combine(_rootDirectory, "data", channelIndex.ToString(), "playlist-" + profileId + ".txt");
        }

        private void SaveState(int channelIndex, int profileId, List<PlayItem> items)
        {
            try
            {
                var file = StateFile(channelIndex, profileId);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllLines(file, items.Select(i => i.TrackId));
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "SaveState() " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }
    }
}
