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

        public PlaylistGenerator(int channelIndex, string rootDirectory)
        {
            _rootDirectory = rootDirectory;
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
                items = new Playlist(_rootDirectory).ShuffleArray(channelIndex, items, artistCollisionDepth, trackCollisionDepth, evenChristmas, insertRatioAudio);
                items = AfterHistory(channelIndex, items, playback, artistCollisionDepth, trackCollisionDepth);
            }
            else if (evenChristmas)
            {
                items = Playlist.EvenChristmasFunction(channelIndex, items);
            }

            SaveState(channelIndex, profileId, items);

            LogWriter.WriteLine(channelIndex, "Generate() profile " + profileId + " " + items.Count + " tracks", LogMode.Debug, SourceThread.Player);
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

            var items = new List<PlayItem>();
            var stateFile = StateFile(channelIndex, profileId);
            if (!File.Exists(stateFile))
            {
                return items;
            }

            var inProfile = new HashSet<string>(database.ProfileRefs(profileId.ToString()));
            foreach (var reference in File.ReadAllLines(stateFile))
            {
                if (!inProfile.Contains(reference))
                {
                    continue;
                }

                var item = database.LoadReference(reference);
                if (item != null)
                {
                    items.Add(item);
                }
            }

            // Start after the most recent history entry the list holds.
            var start = 0;
            if (playback?.Items != null)
            {
                for (var i = playback.Items.Count - 1; i >= 0; i--)
                {
                    var last = items.FindIndex(item => item.TrackId == playback.Items[i].TrackId);
                    if (last >= 0)
                    {
                        start = last + 1;
                        break;
                    }
                }
            }

            items = items.Skip(start).Concat(items.Take(start)).ToList();

            LogWriter.WriteLine(channelIndex, "GenerateState() profile " + profileId + " " + items.Count + " tracks from " + start, LogMode.Debug, SourceThread.Player);
            return FitDuration(items, playlistDuration);
        }

        private bool LoadDaily(IDataSource database, out List<PlayItem> items)
        {
            items = null;
            var playlistId = database.PlaylistId(DateTime.Now.ToString("yyyy-MM-dd"));
            DailyPlaylist = playlistId > 0;

            if (DailyPlaylist)
            {
                items = database.LoadPlaylist(playlistId);
            }

            return DailyPlaylist;
        }

        /// <summary>
        /// Starts the list at its first track that does not collide with the end of the play
        /// history; the tracks before it go to the end, in their order.
        /// </summary>
        private static List<PlayItem> AfterHistory(int channelIndex, List<PlayItem> items, PlayHistory playback, int artistCollisionDepth, int trackCollisionDepth)
        {
            if (playback?.Items == null || playback.Items.Count == 0)
            {
                return items;
            }

            var start = items.FindIndex(item => Playlist.CheckCollision(channelIndex, playback.Items, item, artistCollisionDepth, trackCollisionDepth));
            if (start <= 0)
            {
                return items;
            }

            return items.Skip(start).Concat(items.Take(start)).ToList();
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
