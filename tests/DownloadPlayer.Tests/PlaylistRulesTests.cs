using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torrino.Shared.Database;
using Torrino.Shared.Player;
using Xunit;

namespace DownloadPlayerTests
{
    /// <summary>
    /// The playlist rules that every playing zone rests on.
    /// </summary>
    [Collection("Player")]
    public class PlaylistRulesTests : IDisposable
    {
        private readonly string _root;
        private readonly string _media;

        public PlaylistRulesTests()
        {
            _root = Path.Combine(Path.GetTempPath(), "PlaylistRulesTests-" + Guid.NewGuid().ToString("N"));
            _media = Path.Combine(_root, "media");
            Directory.CreateDirectory(_media);
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        private static PlayItem Track(string id, string artist, string genre = "Pop")
        {
            return new PlayItem(id, id + ".mp3", "Title " + id) { Artist = artist, ArtistId = artist[0], Genre1 = genre };
        }

        private PlayItem StoredTrack(string id, string artist = "A", string extension = "")
        {
            var item = Track(id, artist);
            File.WriteAllText(Path.Combine(_media, item.FileName + extension), "audio");
            return item;
        }

        private static List<PlayItem> Placed()
        {
            return new List<PlayItem> { Track("1", "A"), Track("2", "B"), Track("3", "C") };
        }

        [Theory]
        // Artist window: the last artistDepth placed tracks; A sits 3 back.
        [InlineData("9", "A", "Pop", 2, 0, true)]
        [InlineData("9", "A", "Pop", 3, 0, false)]
        [InlineData("9", "C", "Pop", 1, 0, false)]
        // Track window, by TrackId whatever the artist.
        [InlineData("2", "Z", "Pop", 0, 1, true)]
        [InlineData("2", "Z", "Pop", 0, 2, false)]
        [InlineData("3", "Z", "Pop", 0, 5, false)]
        // SILENCE is exempt from both rules.
        [InlineData("3", "C", "SILENCE", 3, 3, true)]
        // No rule at all.
        [InlineData("3", "C", "Pop", 0, 0, true)]
        public void CheckCollisionLooksBackArtistAndTrackDepth(string trackId, string artist, string genre, int artistDepth, int trackDepth, bool expected)
        {
            Assert.Equal(expected, Playlist.CheckCollision(1, Placed(), Track(trackId, artist, genre), artistDepth, trackDepth));
        }

        [Fact]
        public void CheckCollisionPassesOnAnEmptyList()
        {
            Assert.True(Playlist.CheckCollision(1, new List<PlayItem>(), Track("1", "A"), 3, 3));
        }

        [Fact]
        public void ShuffleArrayKeepsArtistsAndTracksApart()
        {
            var playlist = new Playlist(_root);
            for (var run = 0; run < 30; run++)
            {
                // Six artists, the track "7" twice (under two artists).
                var tracks = new List<PlayItem>
                {
                    Track("1", "A"), Track("2", "A"), Track("3", "B"), Track("4", "B"), Track("5", "C"),
                    Track("6", "D"), Track("7", "E"), Track("7", "F"), Track("8", "C"), Track("9", "D")
                };

                var shuffled = playlist.ShuffleArray(1, tracks, 1, 3, false, 0);

                Assert.Empty(tracks);
                Assert.Equal(shuffled.Count, shuffled.Distinct().Count());
                for (var i = 1; i < shuffled.Count; i++)
                {
                    Assert.NotEqual(shuffled[i - 1].Artist, shuffled[i].Artist);
                    Assert.Equal(i, shuffled[i].Index);
                    for (var back = Math.Max(0, i - 3); back < i; back++)
                    {
                        Assert.NotEqual(shuffled[back].TrackId, shuffled[i].TrackId);
                    }
                }
            }
        }

        [Fact]
        public void ShuffleArrayExemptsSilenceAndDropsRulesItCannotKeep()
        {
            var playlist = new Playlist(_root);

            // SILENCE gaps may sit side by side: none is dropped.
            var withGaps = new List<PlayItem> { Track("1", "A"), Track("0", "S", "SILENCE"), Track("0", "S", "SILENCE"), Track("0", "S", "SILENCE") };
            Assert.Equal(4, playlist.ShuffleArray(1, withGaps, 3, 3, false, 0).Count);

            // One artist throughout, or a track depth as long as the list: the rule is dropped.
            var oneArtist = new List<PlayItem> { Track("1", "A"), Track("2", "A"), Track("3", "A") };
            Assert.Equal(3, playlist.ShuffleArray(1, oneArtist, 2, 0, false, 0).Count);
            var oneTrack = new List<PlayItem> { Track("1", "A"), Track("1", "B"), Track("1", "C") };
            Assert.Equal(3, playlist.ShuffleArray(1, oneTrack, 0, 3, false, 0).Count);

            // A track that still collides on the second pass is left out.
            var tooClose = new List<PlayItem> { Track("1", "A"), Track("2", "A"), Track("3", "B") };
            var kept = playlist.ShuffleArray(1, tooClose, 2, 0, false, 0);
            Assert.Equal(2, kept.Count);
            Assert.NotEqual(kept[0].Artist, kept[1].Artist);
        }

        [Fact]
        public void EvenChristmasFunctionSpreadsTheSmallerGroup()
        {
            var regular = Enumerable.Range(1, 10).Select(i => Track("r" + i, "A")).ToList();
            var seasonal = new List<PlayItem> { Track("c1", "B", "Christmas"), Track("c2", "B", "Pop CHRISTMAS hits") };

            var spread = Playlist.EvenChristmasFunction(1, regular.Concat(seasonal).ToList());

            Assert.Equal(12, spread.Count);
            Assert.Same(seasonal[0], spread[0]);
            Assert.Same(seasonal[1], spread[6]);
            Assert.Equal(regular, spread.Where(t => !seasonal.Contains(t)));

            // More seasonal than regular: the regular tracks are spread instead (ratio 2.5 puts them at 0 and 4).
            var manySeasonal = Enumerable.Range(1, 5).Select(i => Track("c" + i, "B", "Christmas")).ToList();
            var few = new List<PlayItem> { Track("r1", "A"), Track("r2", "A") };
            var mirrored = Playlist.EvenChristmasFunction(1, few.Concat(manySeasonal).ToList());
            Assert.Equal(7, mirrored.Count);
            Assert.Same(few[0], mirrored[0]);
            Assert.Same(few[1], mirrored[4]);

            // A list of one kind comes back as it was.
            Assert.Equal(regular, Playlist.EvenChristmasFunction(1, regular.ToList()));
        }

        [Fact]
        public void RequestNextTrackSkipsDisabledAndMissingFiles()
        {
            var playlist = new Playlist(_root);
            var disabled = StoredTrack("1");
            disabled.Enabled = false;
            var missing = Track("2", "A");
            var stored = StoredTrack("3");
            var encrypted = StoredTrack("4", extension: PlayItem.EncryptedExtension);
            playlist.Items.AddRange(new[] { disabled, missing, stored, encrypted });

            Assert.Same(stored, playlist.RequestNextTrack(1, false));
            Assert.Equal(2, playlist.PlayIndex);

            // The encrypted copy is not the plain file: nothing more is found, the walk stops at the end.
            Assert.True(string.IsNullOrEmpty(playlist.RequestNextTrack(1, false).FileName));

            // Past the end it starts again from the top; with encryption on only the encrypted copy counts.
            Assert.Same(encrypted, playlist.RequestNextTrack(1, true));
            Assert.Equal(3, playlist.PlayIndex);

            // A lone SILENCE entry repeats with no file behind it.
            var silence = new Playlist(_root);
            silence.Add(Track("0", "S", "SILENCE"));
            Assert.Equal("SILENCE", silence.RequestNextTrack(1, false).Genre1);
            Assert.Equal("SILENCE", silence.RequestNextTrack(1, false).Genre1);
        }

        [Fact]
        public void RequestNextTrackWrapsEarlyWhileTheLicenceIsDisabled()
        {
            var playlist = new Playlist(_root);
            for (var i = 0; i < 30; i++)
            {
                playlist.Add(StoredTrack(i.ToString()));
            }

            // The index resets once it has passed MaxTracksIfDisabled (20): items 0 to 21 play, then 0.
            var played = Enumerable.Range(0, 23).Select(_ => playlist.RequestNextTrack(1, false, true).TrackId).ToList();
            Assert.Equal(Enumerable.Range(0, 22).Select(i => i.ToString()).Concat(new[] { "0" }), played);

            // With the licence back, play runs on to the end of the list.
            var rest = Enumerable.Range(0, 29).Select(_ => playlist.RequestNextTrack(1, false, false).TrackId).ToList();
            Assert.Equal("29", rest.Last());
        }

        [Fact]
        public void PlayingPicksTheItemWhoseStartWindowHoldsNow()
        {
            var timeTable = new TimeTableBase(1, _root, ProfileType.Music) { PlayList = new Playlist(_root) };
            Assert.Equal("Error", timeTable.Playing(2, 1000).Artist);

            var first = Track("1", "A");
            var second = Track("2", "B");
            var last = Track("3", "C");
            first.PlayTimeInSeconds = 1000;
            second.PlayTimeInSeconds = 1180;
            last.PlayTimeInSeconds = 1400;
            timeTable.PlayList.Items.AddRange(new[] { first, second, last });

            // The window opens buffer seconds early; Seek is the distance from the start.
            Assert.Same(first, timeTable.Playing(2, 998));
            Assert.Equal(0, timeTable.PlayList.PlayIndex);
            Assert.Equal(2, first.Seek);

            // The shared edge (next start - buffer) still belongs to the earlier item.
            Assert.Same(first, timeTable.Playing(2, 1178));
            Assert.Same(second, timeTable.Playing(2, 1179));
            Assert.Equal(1, timeTable.PlayList.PlayIndex);
            Assert.Equal(1, second.Seek);

            // The scan starts at PlayIndex and never matches the last item: with no window the
            // item at PlayIndex stays.
            Assert.Same(second, timeTable.Playing(2, 1000));
            Assert.Same(second, timeTable.Playing(2, 1500));
        }

        [Fact]
        public void RequestTrackByTimeLeavesTheCoveringEarlierTrackInPlace()
        {
            var playlist = new Playlist(_root);
            var first = Track("1", "A");
            var second = Track("2", "B");
            first.PlayTimeInSeconds = 1000;
            first.DurationInSeconds = 300;
            second.PlayTimeInSeconds = 1200;
            playlist.Items.AddRange(new[] { first, second });

            // 1100 is still inside the first track, so it plays; the next call moves on to the second.
            Assert.Same(first, playlist.RequestTrackByTime(1100));
            Assert.Equal(new[] { first, second }, playlist.Items);
            Assert.Same(second, playlist.RequestTrackByTime(1100));
        }

        [Fact]
        public void EmptyPlaylistGivesAnEmptyItemForPreviousAndIndexRequests()
        {
            var playlist = new Playlist(_root);

            Assert.True(string.IsNullOrEmpty(playlist.RequestPreviousTrack().FileName));
            Assert.True(string.IsNullOrEmpty(playlist.RequestPreviousTrackNoIndexChange().FileName));
            Assert.True(string.IsNullOrEmpty(playlist.RequestTrackByIndex(0).FileName));
        }

        [Fact]
        public void FeaturedArtistKeepsTheLastArtistsTracks()
        {
            var featured = Playlist.FeaturedArtist(1, new List<PlayItem> { Track("1", "A"), Track("2", "A"), Track("3", "B") }, false, 0);

            Assert.Equal(new[] { "1", "2", "3" }, featured.Select(t => t.TrackId).OrderBy(id => id));
        }

        [Fact]
        public void BuildBpmDropsATrackThatCollidesWithTheTrackKeptBeforeIt()
        {
            var tracks = new List<PlayItem> { Track("1", "A"), Track("2", "A"), Track("3", "B") };

            var built = Playlist.BuildBpm(1, tracks, 0, PlaylistSortType.Artist, 1, 0);

            Assert.Equal(new[] { "A", "B" }, built.Select(t => t.Artist));
        }
    }
}
