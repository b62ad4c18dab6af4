/*
 * Keeps an ordered list of PlayItem objects in Items, together with a play cursor, PlayIndex,
 * where -1 means no track has been taken yet. Load methods fill Items from the data source, a
 * PlaylistGenerator or reference files, and reset PlayIndex to -1. The Request methods then step,
 * jump or peek relative to that cursor, and some of them skip disabled, already played or
 * missing-file tracks. Static helpers reorder lists before they are stored: random shuffling under
 * artist and track collision limits, even spreading of Christmas or non-video items, BPM ordering
 * with jitter, and grouping by artist. Many methods catch exceptions and either log them through
 * LogWriter with the channel index or swallow them, then return a blank PlayItem, null or the
 * input list instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Torrino.Shared.Database;
using Torrino.Shared.Logging;
using Torrino.Shared.Utilities;

namespace Torrino.Shared.Player
{
    /// <summary>Wraps playlist functionality so database references, file names and play index
    /// can be associated together, repeated on song-play and referenced quickly.
    /// </summary>    
    public class Playlist : PlaylistBase
    {
        /// <summary>
        /// Cap on PlayIndex while LicenceKeyDisabled is set. A RequestNextTrack call that starts
        /// with PlayIndex above 20 restarts from -1, so with PlayIndex at 20 the next pick is item
        /// 21 and the call after that starts again at item 0. Skipping unplayable items inside one
        /// call can still carry the cursor past this value.
        /// </summary>
        private const int MaxTracksIfDisabled = 20;

        /// <summary>
        /// Requires the root directory to exist at construction. The temporary Playlist instances
        /// made by the reference loaders pass the same RootDirectory through this check.
        /// </summary>
        public Playlist(string rootDirectory)
        {
            if (!Directory.Exists(rootDirectory))
            {
                throw new Exception("Playlist cannot be initialized as the " +
                                    "root directory does not exist");
            }

            // Appends the separator when it is missing, using an ordinal comparison, so
            // RootDirectory always ends with it before the media folder name is combined onto it.
            if (!rootDirectory.EndsWith(Torrino.Shared.Common.Folders.DirSeperator, StringComparison.Ordinal))
            {
                rootDirectory += Torrino.Shared.Common.Folders.DirSeperator;
            }

            RootDirectory = rootDirectory;

            // Initialise the playlist
            PlayIndex = -1;
            // Starts empty rather than null, so Add, Insert and the request methods work before
            // any load. The PlayIndex of -1 means nothing has been taken yet, because the request
            // methods increment before they read.
            Items = new List<PlayItem>();
            // ExceptionsList and FavoritesList stay null until a LoadPlaylist overload reads them
            // through PlaylistIo.
            ExceptionsList = null;
            FavoritesList = null;
            AverageBpm = 0;
            // Zero here also tells TotalTime to compute the sum on first use.
            TotalTimeFromPlaylist = 0;
            ProfileId = 0;
            PlayOrderId = 0; 
            ProfileTypeId = ProfileType.Profile;
            // The caller must change SelectionType before calling LoadPlaylist(channelIndex,
            // params, database); with None, that overload loads nothing into Items.
            SelectionType = PlaylistQueryType.None;
            ShortName = "";
        }

        /// <summary>
        /// Sorts Items in place with a PlayItemSorter for the chosen order. An empty list returns
        /// early, and a sorter failure is logged rather than thrown. Items keep their old Index
        /// values and play times, so IndexArray or ResetPlayTimeInSeconds must follow if callers
        /// rely on those. PlayIndex still names a position, not the item that used to sit there.
        /// </summary>
        public void Sort(int channelIndex, PlaylistSortType sortBy)
        {
            try
            {
                if (Items.Count <= 0)
                {
                    return;
                }
                Items.Sort(0, Items.Count, new PlayItemSorter(sortBy));
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "Sort() " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }

        #region Edit Methods
        /// <summary>
        /// Property the exposes the playlist item count
        /// </summary>
        public int Count
        {
            get
            {
                // Load methods assign whatever the data source returns, which LoadPlaylist shows
                // may be null, so the count falls back to 0 instead of throwing.
                if (Items == null)
                {
                    return 0;
                }

                return Items.Count;
            }
        }

        /// <summary>
        /// Appends without setting Index or PlayTimeInSeconds, unlike Insert and the two-argument
        /// Add.
        /// </summary>
        public void Add(PlayItem item)
        {
            Items.Add(item);
        }

        /// <summary>
        /// Adds an item of music to playlist
        /// </summary>
        /// <param name="item">Playlist item</param>
        /// <param name="nowPlaying">Now playing track</param>
        public void Add(PlayItem item, PlayItem nowPlaying)
        {
            // Recomputes start times for every queued item from the end of the current track, then
            // gives the new item the slot right after them. Example: nowPlaying ends at 3600 s and
            // queued durations are 180 and 240, which gives start times 3600 and 3780; the new
            // item starts at 4020. The new item's Index is not set here.
            long startTime = ResetPlayTimeInSeconds(nowPlaying);
            item.PlayTimeInSeconds = startTime;
            Items.Add(item);
        }
             
        /// <summary>Resets playlist track times</summary>
        /// <param name="nowPlaying">Current item</param>
        public long ResetPlayTimeInSeconds(PlayItem nowPlaying)
        {
            // Chains the start times, so each item starts where the previous one ends, beginning
            // at nowPlaying's end. Returns the time just after the last item; for an empty list
            // that is nowPlaying.EndTimeInSeconds unchanged. A zero-length item shares its start
            // time with the item after it.
            long startTime = nowPlaying.EndTimeInSeconds;
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].PlayTimeInSeconds = startTime;
                startTime += Items[i].DurationInSeconds;
            }

            return startTime;
        }


        /// <summary>
        /// Checks if the item already exists in the playlist
        /// </summary>
        public bool Exists(PlayItem item)
        {
            if (Items == null)
                return false;

            // Matches on TrackId only, so a different PlayItem object for the same track counts as
            // already present.
            foreach (PlayItem existingItem in Items)
            {
                if (existingItem.TrackId == item.TrackId)
                    return true;
            }

            return false;
        }

        /// <summary>Inserts a track to the playlist</summary>
        /// <param name="item">track to insert</param>
        /// <param name="index">insert location</param>
        public void Insert(PlayItem item, int index)
        {
            // List.Insert throws for an index below 0 or above Count. After a successful insert,
            // every item's Index is renumbered to its new position.
            Items.Insert(index, item);
            IndexArray();
        }

        /// <summary>Removes a track from the playlist</summary>
        /// <param name="item">track to remove</param>
        public void Remove(PlayItem item)
        {
            // Removes the first element that List.Remove finds equal to item; when nothing
            // matches, nothing is removed, but the renumbering still runs. PlayIndex is not
            // adjusted, so removing an item before the cursor changes which item the cursor refers
            // to.
            Items.Remove(item);
            IndexArray();
        }

        /// <summary>Removes a track to the playlist</summary>
        /// <param name="index">the index of the track to remove</param>
        public void Remove(int index)
        {
            // Deletes by position; RemoveRange throws for an index outside the list, and
            // renumbering happens only after a successful removal.
            Items.RemoveRange(index, 1);
            IndexArray();
        }

        public void Clear()
        {
            // Assigns a fresh list rather than clearing the current one, so any caller still
            // holding the old Items list keeps its contents. The cursor returns to the not-started
            // state.
            Items = new List<PlayItem>();
            PlayIndex = -1;
        }

        #endregion

        #region Play Methods

        /// <summary>Renumbers the index of every item in the play list</summary>
        public void IndexArray()
        {
            try
            {
                // Sets each item's Index to its position. Removing the item and inserting it back
                // at i leaves the order as it was when no earlier element is equal to it. An
                // exception is logged and leaves the items not yet reached with their old Index
                // values.
                for (int i = 0; i < Items.Count; i++)
                {
                    PlayItem playItem = Items[i];
                    playItem.Index = i;
                    Items.Remove(playItem);
                    Items.Insert(i, playItem);
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(ex.ToString(), LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>Requests the next track to play.</summary>   
        public PlayItem RequestNextTrack(int channelIndex)
        {
            PlayItem returnValue = new PlayItem();
            try
            {
                // Advances before reading, so from -1 the first call returns item 0. There is no
                // wrap and no check of Enabled or the file. Past the end, a blank PlayItem is
                // returned and PlayIndex keeps growing on each further call.
                PlayIndex += 1;

                if (PlayIndex <= Items.Count - 1)
                {
                    return Items[PlayIndex];
                }

                return returnValue;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "RequestNextTrack() " + ex.Message, LogMode.Error, SourceThread.Player);
                return returnValue;
            }
        }

        /// <summary>Requests the next track to play.</summary>   
        public PlayItem NextTrack(int channelIndex)
        {
            PlayItem returnValue = new PlayItem();
            try
            {
                // Peeks at the item after the cursor without moving it; from -1 that is item 0. At
                // or past the last item, or with an empty list, a blank PlayItem comes back.
                if (PlayIndex < Items.Count - 1)
                {
                    return Items[PlayIndex + 1];
                }

                return returnValue;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "NextTrack() " + ex.Message, LogMode.Error, SourceThread.Player);
                return returnValue;
            }
        }

        public PlayItem RequestNextTrack(int channelIndex, bool encryption, bool disabled)
        {
            // The flag is stored on the playlist and stays in force for later two-argument calls
            // until it is set again.
            LicenceKeyDisabled = disabled;
            return RequestNextTrack(channelIndex, encryption);
        }

        /// <summary>Requests the next track to play.</summary>   
        public PlayItem RequestNextTrack(int channelIndex, bool encryption)
        {
            PlayItem returnValue = new PlayItem();

            // The settings screen may request a music skip which will cause the PlayIndex to be overridden - more global than other modes
            if (OverrideIndex != 0)
            {
                // An override of 0 is read as none, so it cannot place the cursor at 0. The search
                // below increments first, so the first track tried is the one after OverrideIndex.
                // An override beyond the list is reset to -1 further down, which starts the search
                // at item 0.
                PlayIndex = OverrideIndex;
                OverrideIndex = 0;
            }

            try
            {
                // With a single item, the cursor is always rewound, so that item is reconsidered
                // on every call. A SILENCE item is returned at once, skipping the Enabled and file
                // checks; any other single item goes through the normal search below.
                if (Items.Count == 1)
                {
                    PlayIndex = -1;
                    if (Items[0].Genre1 == "SILENCE")
                    {
                        return Items[0];
                    }
                }

                if (LicenceKeyDisabled)
                {
                    if (PlayIndex > MaxTracksIfDisabled)
                    {
                        LogWriter.WriteLine(channelIndex, "LicenseKey Disabled resetting play index.", LogMode.Information, SourceThread.Player);
                        PlayIndex = -1;
                    }
                }

                // Wraps a cursor that has run past the end, from an earlier search that found
                // nothing or from an override, back to -1.
                if (PlayIndex > Items.Count - 1)
                {
                    PlayIndex = -1;
                }

                // The foreach only counts passes, one per item; the cursor moves forward on each
                // pass and does not wrap within the call. Example: 4 items, PlayIndex 1, item 2
                // disabled and item 3's file missing. The passes try items 2 and 3, then two
                // passes fall past the end, and a blank PlayItem is returned with PlayIndex at 5;
                // the next call wraps and starts again at item 0. Items is not modified in the
                // loop, so the enumeration stays valid.
                foreach (PlayItem item in Items)
                {
                    PlayIndex += 1;
                    if (PlayIndex > Items.Count - 1)
                    {
                        continue;
                    }

                    if (Items[PlayIndex] == null)
                    {
                        continue;
                    }

                    PlayItem music = Items[PlayIndex];

                    if (!music.Enabled)
                        continue;

                    // The item builds its full path from RootDirectory combined with the media
                    // folder, and the encryption flag is passed along. An item whose file is
                    // absent is passed over, not removed.
                    string fileName = music.LongFileName(Path.Combine(RootDirectory, Torrino.Shared.Common.Folders.DirMedia), encryption);
                    if (!File.Exists(fileName))
                        continue;                   

                    // Valid track found.
                    try
                    {
                        // Logging is wrapped in an empty catch, so a failure while formatting the
                        // playback line cannot stop the chosen track from being returned. With the
                        // licence flag set, the selection is logged at Error level; otherwise it
                        // is logged at Debug level.
                        if (LicenceKeyDisabled)
                        {
                            LogWriter.WriteLine(channelIndex, "LicenseKey Disabled selected item " + PlayIndex + " of " + Items.Count + " item " + music.ToPlayBackLog(ProfileTypeId), LogMode.Error, SourceThread.Player);
                        }
                        else
                        {
                            LogWriter.WriteLine(channelIndex, "RequestNextTrack() selected item " + PlayIndex + " of " + Items.Count + " item " + music.ToPlayBackLog(ProfileTypeId), LogMode.Debug, SourceThread.Player);
                        }
                    }
                    catch { }

                    return music;

                }
                // Reached when no pass found a playable item. The cursor is left where the last
                // pass put it, and once it is past the end the next call starts over from item 0.
                return returnValue;
            }
            catch (IndexOutOfRangeException)
            {
                LogWriter.WriteLine(channelIndex, "RequestNextTrack() No Tracks Available", LogMode.Warning, SourceThread.Player);
                return returnValue;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "RequestNextTrack() " + ex.Message, LogMode.Error, SourceThread.Player);
                return returnValue;
            }
        }

        /// <summary>Requests the previous track to play.</summary>
        public PlayItem RequestPreviousTrack()
        {            
            PlayItem returnValue = new PlayItem();

            if (Items.Count == 0)
            {
                return returnValue;
            }
            
            // Steps back one place and wraps to the last item. From -1 (nothing played), the
            // cursor goes to -2 and so also lands on the last item. The cursor moves even when the
            // item there is disabled; a blank PlayItem is then returned, and the next call steps
            // back again from that position.
            PlayIndex -= 1;
            if (PlayIndex < 0)
            {
                PlayIndex = Items.Count - 1;
            }

            if (Items[PlayIndex] != null)
            {
                PlayItem music = Items[PlayIndex];
                if (music.Enabled)
                    return music;
            }
            else
            {
                return returnValue;
            }

            return returnValue;
        }

        public PlayItem RequestPreviousTrackNoIndexChange()
        {
            PlayItem returnValue = new PlayItem();

            if (Items.Count == 0)
            {
                return returnValue;
            }

            // Same step-back and wrap as RequestPreviousTrack, computed on a local copy so
            // PlayIndex is left alone.
            int playIndex = PlayIndex - 1;

            if (playIndex < 0)
            {
                playIndex = Items.Count - 1;
            }

            if (Items[playIndex]!=null)
            {
                PlayItem music = Items[playIndex];

                if (music.Enabled)
                    return music;
            }
            else
            {
                return returnValue;
            }

            return returnValue;
        }

        /// <summary>Request a playback track by index.</summary>  
        public PlayItem RequestTrackByIndex(int index)
        {
            PlayItem returnValue = new PlayItem();

            if (Items.Count == 0)
            {
                return returnValue;
            }

            PlayIndex = index;

            // Out-of-range targets fold to 0 in two steps: a value of 0 or below is first set to
            // Count, then anything at or above Count becomes 0. Example with 5 items: 3 stays 3, 0
            // becomes 5 and then 0, and -2 and 7 both become 0. The item is returned without
            // checking Enabled.
            if (PlayIndex <= 0)
            {
                PlayIndex = Items.Count;
            }

            if (PlayIndex >= Items.Count)
            {
                PlayIndex = 0;
            }

            if (Items[PlayIndex] != null)
            {
                return Items[PlayIndex];
            }

            return returnValue;
        }

        public PlayItem RequestTrackByIndexNoIndexChange(int index)
        {
            PlayItem returnValue = new PlayItem();
            
            if (Items.Count == 0)
            {
                return new PlayItem();
            }

            // Validates the index instead of folding it, and returns a blank PlayItem when it is
            // outside 0 to Count - 1. PlayIndex is never touched.
            if ((index >= Items.Count) || (index < 0))
            {
                return new PlayItem();
            }

            if (Items[index] != null)
            {
                return Items[index];
            }

            return returnValue;
        }

        public PlayItem RequestTrackByIdNoIndexChange(int trackId)
        {
            PlayItem returnValue = new PlayItem();
            foreach(PlayItem item in Items)
            {
                // Each TrackId goes through Convert.ToInt32 before the comparison, and nothing
                // here catches a conversion failure, so it reaches the caller. The first match
                // wins; no match, or an empty list, gives a blank PlayItem.
                if (Convert.ToInt32(item.TrackId) != trackId)
                {
                    continue;
                }

                return item;
            }
            
            return returnValue;
        }

        public PlayItem RequestTrackByFileNameNoIndexChange(string fileName)
        {
            if(Items.Count == 0)
            {
                return new PlayItem();
            }

            // Returns the first item whose FileName equals the argument. Both an empty list and a
            // missing match give a blank PlayItem.
            foreach (PlayItem item in Items)
            {
                if (item.FileName.Equals(fileName))
                {
                    return item;
                }
            }

            return new PlayItem();
        }

        /// <summary>Request a playback track by PlayTime.</summary>  
        public PlayItem RequestTimedTrackNoIndexChange(int seconds)
        {
            try
            {
                if (Items.Count == 0)
                    return null;

                // Scans in list order for the first Timed item whose start time is at or after
                // seconds, ignoring Played. Unlike most lookups here, it returns null, not a blank
                // PlayItem, for an empty list, no match or an exception.
                for (int x = 0; x < Items.Count; x++)
                {
                    PlayItem item = Items[x];

                    if (item == null)
                        continue;

                    if (!item.Timed)
                        continue;

                    if (item.PlayTimeInSeconds >= seconds)
                    {
                        return item;
                    }
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>Request a playback track by PlayTime.</summary>  
        public PlayItem RequestTrackByTime(int seconds)
        {
            try
            {
                if (Items.Count == 0)
                    return null;

                // With the cursor at -1, this searches by time. Once a track has been chosen, the
                // else branch just advances to the next item and ignores seconds.
                if (PlayIndex == -1)
                {
                    for (int x = 0; x < Items.Count; x++)
                    {
                        PlayItem item = Items[x];

                        if (item == null)
                            continue;

                        if (item.Played)
                            continue;

                        // Skips unplayed items that start before seconds; the first unplayed item
                        // starting at or after seconds becomes the candidate.
                        if (item.PlayTimeInSeconds < seconds)
                            continue;

                        // Look behind a song to see if there is a fitting that is not played?
                        int lookBehind = x - 1;

                        // The item before the candidate wins when it is still running at seconds,
                        // that is, when its start plus duration is at or after seconds; this check
                        // looks only at timing, not at Played. Example: the previous item starts
                        // at 3600 and lasts 240 s, so it ends at 3840; with seconds at 3700 it is
                        // returned, and PlayIndex becomes x - 1.
                        if (lookBehind >= 0)
                        {
                            PlayItem previous = Items[lookBehind];

                            int previousListCompareTime = (int)previous.PlayTimeInSeconds + previous.DurationInSeconds;
                            
                            if (seconds <= previousListCompareTime)
                            {
                                PlayIndex = lookBehind;

                                // Marks the pick as played so later time lookups pass over it.
                                // Removing and reinserting it at the same slot keeps the list
                                // order.
                                previous.Played = true;
                                Items.Remove(previous);
                                Items.Insert(lookBehind, previous);

                                return previous;
                            }
                        }

                        // No running predecessor, so the candidate itself becomes the cursor
                        // position.
                        PlayIndex = x;

                        item.Played = true;
                        Items.Remove(item);
                        Items.Insert(x, item);

                        return item;
                    }
                }
                else
                {
                    // Simple way to further back down the list. Dirty only to allow one jump like this.

                    if (PlayIndex + 1 >= Items.Count)
                        return null;

                    // Moves on to the next slot only if it exists and is unplayed; otherwise null
                    // is returned and the cursor stays where it is.
                    PlayItem item = Items[PlayIndex + 1];

                    if (item == null)
                        return null;

                    if (item.Played)
                        return null;

                    PlayIndex = PlayIndex + 1;

                    item.Played = true;
                    Items.Remove(item);
                    Items.Insert(PlayIndex, item);

                    return item;
                }
                // Reached when the time search found no unplayed item at or after seconds; the
                // cursor stays at -1.
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>Request a playback track by PlayTime.</summary>  
        public PlayItem RequestTrackByTimeNoIndexChange(int seconds)
        {
            try
            {
                // Same candidate rule as the time search in RequestTrackByTime, but without the
                // look-behind, without marking anything played and without moving PlayIndex.
                foreach (PlayItem item in Items)
                {
                    if (item == null)
                        continue;

                    if (item.Played)
                        continue;

                    if(item.PlayTimeInSeconds >= seconds)
                    {
                        return item;                        
                    }
                }
            }
            catch
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Request the previous scene for the scene to jump back to.
        /// </summary>
        /// <param name="channelIndex">The player channel index</param>
        public PlayItem RequestPreviousScene(int channelIndex)
        {
            try
            {
                // The current clock time is formatted as HH:mm:ss and turned into seconds by
                // TimeUtils.FormatToSeconds, so it can be compared with the items'
                // PlayTimeInSeconds.
                int secs = TimeUtils.FormatToSeconds(DateTime.Now.ToString("HH:mm:ss"));

                int nowPlaying = 0;

                // Compare all the play time values against the secs value, this will determine what is now playing in the playlist
                for (int index = 0; index < Items.Count; index++)
                {
                    PlayItem item = Items[index];                   

                    // Stops at the first item whose start time has not yet passed. If every item
                    // has already started, nowPlaying stays 0, the backward search below does not
                    // run, and a blank PlayItem is returned.
                    if (item.PlayTimeInSeconds < secs)
                        continue;

                    nowPlaying = index;
                    break;
                }

                // Walks backward from the item before that index and returns the nearest item with
                // neither HasAudio nor HasVideo set.
                for (int i = nowPlaying - 1; i >= 0; i--)
                {
                    var playItem = Items[i];

                    if (!playItem.HasAudio && !playItem.HasVideo)
                    {
                        return playItem;
                    }
                }

                return new PlayItem();
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "RequestPreviousScene() " + ex.Message, LogMode.Error, SourceThread.Player);
                return new PlayItem();
            }
        }


        #endregion

        #region Playlist Manipulation

        /// <summary>Retrieves the Bpm average of the current play list</summary>
        public int AverageBpm { get; private set; }

        /// <summary>Retrieves the Bpm average of the current play list</summary>
        public void CalculateAverageBpm(int channelIndex)
        {
            try
            {
                // Reset first, so an empty list or a failure leaves 0 rather than the previous
                // playlist's value.
                AverageBpm = 0;

                if (Items.Count < 1)
                {
                    return;
                }

                int runningTotal = 0;
                foreach (PlayItem item in Items)
                {
                    runningTotal += item.Bpm;
                }
                // Integer division truncates: Bpm values 120, 125 and 128 sum to 373 and average
                // to 124.
                AverageBpm = runningTotal/Items.Count;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "CalculateAverageBPM() " + ex.Message, LogMode.Error, SourceThread.Player);
                AverageBpm = 0;
            }
        }

        /// <summary>Retrievs the total play time of the current play list</summary>
        public int TotalTime(int channelIndex)
        {
            // Zero is treated as not yet computed, so an empty or all-zero-duration playlist is
            // summed again on every call. Add, Insert and Remove do not update the stored total;
            // CalculateTotalTime does, and several load methods call it.
            if (TotalTimeFromPlaylist == 0)
            {
                CalculateTotalTime(channelIndex);
            }
            return TotalTimeFromPlaylist;
        }

        /// <summary>Retrievs the total play time of the current play list</summary>
        public void CalculateTotalTime(int channelIndex)
        {
            try
            {
                // Sums DurationInSeconds over all items into TotalTimeFromPlaylist, the value
                // TotalTime returns while it is nonzero.
                TotalTimeFromPlaylist = 0;

                if (Items.Count < 1)
                {
                    return;
                }

                foreach (PlayItem item in Items)
                {
                    TotalTimeFromPlaylist += item.DurationInSeconds;
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "CalculateTotalTime() " + ex.Message, LogMode.Error, SourceThread.Player);
                TotalTimeFromPlaylist = 0;
            }
        }

        /// <summary>
        /// Shuffles the current play array
        /// </summary>
        public List<PlayItem> ShuffleArray(int channelIndex, List<PlayItem> playListToShuffle, int artistCollisionDepth, int trackCollisionDepth, bool evenChristmasEnabled, int insertRatioAudio)
        {
            List<PlayItem> shuffledList = new List<PlayItem>();
            List<PlayItem> remainingList = new List<PlayItem>();
            Random randomNumber = new Random();

            int count = 0;

            // A list of zero or one item is returned as the same list instance, not a copy.
            if (playListToShuffle.Count == 0 | playListToShuffle.Count == 1)
            {
                LogWriter.WriteLine(channelIndex, "ShuffleArray() Playlist was empty.", LogMode.Warning, SourceThread.Player);
                return playListToShuffle;
            }

            // Counts the leading run of tracks that share the first track's ArtistId, stopping at
            // the first different one. The artist rule is switched off only when that run covers
            // the whole list, for example three tracks with the same ArtistId; [A, A, B] gives a
            // run of 2 and keeps the rule. CheckCollision itself compares the Artist value, not
            // ArtistId.
            int firstTrackArtistId = playListToShuffle[0].ArtistId;
            int numberOfArtistInPlaylist = 0;

            //Iterate through the first x tracks in playlist to see how many artists we have.
            foreach (PlayItem track in playListToShuffle)
            {
                if(track.ArtistId == firstTrackArtistId)
                {
                    numberOfArtistInPlaylist++;
                }
                else
                {
                    break;
                }
            }

            // If number of artists is greater or equal to number of track in the playlist, we can't enforce this rule, otherwise we can't ever populate the list
            if(numberOfArtistInPlaylist >= playListToShuffle.Count)
            {
                artistCollisionDepth = 0;
            }

            // If track collision depth is greater than track count in the playlist, we can't enfroce this rule, otherwise we can't ever populate the list
            if(trackCollisionDepth >= playListToShuffle.Count)
            {
                trackCollisionDepth = 0;
            }

            try
            {                
                // First pass: draws random positions from the source list and removes each one, so
                // the caller's list is empty afterwards. Each draw is checked against the tracks
                // kept so far; accepted tracks are appended, and rejected ones wait in
                // remainingList.
                while (playListToShuffle.Count != 0)
                {
                    int itemToRemove = randomNumber.Next(playListToShuffle.Count);
                    PlayItem itemToAdd = playListToShuffle[itemToRemove];
                    // Index is assigned before the collision check; a rejected track gets its
                    // final Index only if the second pass accepts it.
                    itemToAdd.Index = count;
                    playListToShuffle.Remove(playListToShuffle[itemToRemove]);

                    if (CheckCollision(channelIndex, shuffledList, itemToAdd, artistCollisionDepth, trackCollisionDepth))
                    {
                        shuffledList.Add(itemToAdd);
                        count++;
                    }
                    else
                    {
                        remainingList.Add(itemToAdd);
                    }
                }

                if (remainingList.Count >= 1)
                {
                    // Second pass: each waiting track, drawn in random order, gets one more check
                    // against the now longer shuffled list. A track that still collides is dropped
                    // with a warning, so the result can be shorter than the input.
                    while (remainingList.Count != 0)
                    {
                        int itemToRemove = randomNumber.Next(remainingList.Count);
                        PlayItem itemToAdd = remainingList[itemToRemove];
                        itemToAdd.Index = count;
                        remainingList.Remove(remainingList[itemToRemove]);

                        if (CheckCollision(channelIndex, shuffledList, itemToAdd, artistCollisionDepth, trackCollisionDepth))
                        {
                            shuffledList.Add(itemToAdd);
                            count++;
                        }
                        else
                        {
                            LogWriter.WriteLine(channelIndex, "Artist Collision Detected, Track Dropped " + itemToAdd.Artist + " - " + itemToAdd.Title, LogMode.Warning, SourceThread.Player);
                        }
                    }
                }

                // Christmas spreading and then audio/video interleaving reorder the shuffled list.
                // Afterwards, Index values reflect the order before these steps, not the final
                // positions.
                if (evenChristmasEnabled)
                {
                    shuffledList = EvenChristmasFunction(channelIndex, shuffledList);
                }

                // An insertRatioAudio of 0 turns the interleaving off. Any other value is the
                // number of video items placed between consecutive non-video items, when enough
                // video items exist.
                if (insertRatioAudio != 0)
                {
                    shuffledList = EvenAudioVideoFunction(channelIndex, shuffledList, insertRatioAudio);
                }

                return shuffledList;
            }
            catch (Exception ex)
            {
                // On failure, the partly built shuffled list is returned, and the source list has
                // already lost the tracks drawn so far.
                LogWriter.WriteLine(channelIndex, "ShuffleArray() " + ex.Message, LogMode.Error, SourceThread.Player);
                return shuffledList;
            }
        }

        /// <summary>
        /// Checks for artist and track collision
        /// </summary>
        public static bool CheckCollision(int channelIndex, List<PlayItem> shuffledList, PlayItem itemToAdd, int artistDepth, int trackDepth)
        {
            try
            {
                // Anything can go into an empty list, and depths of 0 for both artist and track
                // disable all checks. A SILENCE item is also always allowed.
                if (shuffledList.Count <= 0)
                {
                    return true;
                }

                if ((artistDepth == 0) && (trackDepth == 0))
                {
                    return true;
                }

                bool artistCollisionDepthOk = false;
                bool trackCollisionDepthOk = false;

                if (itemToAdd.Genre1 == "SILENCE")
                {
                    return true;
                }

                // Artist rule: while the kept list is no longer than artistDepth, every kept track
                // is compared; beyond that, only the last artistDepth tracks are. Example: 5 kept
                // tracks and artistDepth 3 compare indices 2, 3 and 4. Exactly one of the two
                // branches runs, and artists are compared with == on the Artist value.
                if ((shuffledList.Count - artistDepth) <= 0)
                {
                    foreach (PlayItem item in shuffledList)
                    {
                        if (item.Artist == itemToAdd.Artist)
                            return false;
                    }
                    artistCollisionDepthOk = true;
                }

                if (shuffledList.Count > artistDepth)
                {
                    for (int i = shuffledList.Count - artistDepth; i < shuffledList.Count; i++)
                    {
                        PlayItem item = shuffledList[i];
                        if (item.Artist == itemToAdd.Artist)
                            return false;
                    }
                    artistCollisionDepthOk = true;
                }

                // Track rule, with the same windowing as the artist rule but matching on TrackId.
                // A depth of 0 gives an empty window, so that rule never rejects anything.
                if ((shuffledList.Count - trackDepth) <= 0)
                {
                    foreach (PlayItem item in shuffledList)
                    {
                        if (item.TrackId == itemToAdd.TrackId)
                            return false;
                    }
                    trackCollisionDepthOk = true;
                }

                if (shuffledList.Count > trackDepth)
                {
                    for (int i = shuffledList.Count - trackDepth; i < shuffledList.Count; i++)
                    {
                        PlayItem item = shuffledList[i];
                        if (item.TrackId == itemToAdd.TrackId)
                            return false;
                    }

                    trackCollisionDepthOk = true;
                }

                if ((artistCollisionDepthOk) && (trackCollisionDepthOk))
                {
                    return true;
                }

                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and treated as no collision, so the track is kept.
                LogWriter.WriteLine(channelIndex, "CheckCollision() " + ex.Message, LogMode.Error, SourceThread.Player);
                return true;
            }
        }

        /// <summary>
        /// Attempts to schedule the christmas music evenly throughout the playlist
        /// </summary>
        public static List<PlayItem> EvenChristmasFunction(int channelIndex, List<PlayItem> playListToShuffle)
        {
            try
            {
                List<PlayItem> merryChristmas = new List<PlayItem>();
                List<PlayItem> regularPlaylist = new List<PlayItem>();

                // Splits the list by whether Genre1 contains christmas in any letter case. A null
                // Genre1 throws inside the try, and the unchanged input is returned.
                foreach (PlayItem item in playListToShuffle)
                {
                    if(item.Genre1.ToLower().Contains("christmas"))
                    {
                        merryChristmas.Add(item);
                    }
                    else
                    {
                        regularPlaylist.Add(item);
                    }
                }

                // If either group is empty, the other is returned as is: a new list, but in the
                // same order as the input.
                if (regularPlaylist.Count == 0)
                {
                    return merryChristmas;

                }

                if (merryChristmas.Count == 0)
                {
                    return regularPlaylist;

                }

                if (regularPlaylist.Count >= merryChristmas.Count)
                {
                    // The larger group is the base, and the smaller one is spread through it. Item
                    // i of the smaller group goes to round(ratio * i + i), where the + i accounts
                    // for items already inserted. Example: 6 regular and 2 Christmas tracks give
                    // ratio 3 and slots 0 and 4, so the result reads C R R R C R R R.
                    // Convert.ToInt32 rounds to the nearest value, with ties going to even.
                    double ratio = Convert.ToDouble(regularPlaylist.Count) / Convert.ToDouble(merryChristmas.Count);

                    for (int i = 0; i < merryChristmas.Count; i++)
                    {
                        double insert = (ratio*i) + i;

                        // An item whose slot is not below the current length is left out of the
                        // result.
                        if (Convert.ToInt32(insert) < regularPlaylist.Count)
                        {
                            regularPlaylist.Insert(Convert.ToInt32(insert), merryChristmas[i]);
                        }
                    }
                    return regularPlaylist;
                }


                if (merryChristmas.Count > regularPlaylist.Count)
                {
                    // Mirror case: Christmas tracks outnumber the rest, so regular tracks are
                    // spread through the Christmas list with the same slot formula.
                    double ratio = Convert.ToDouble(merryChristmas.Count) / Convert.ToDouble(regularPlaylist.Count);

                    for (int i = 0; i < regularPlaylist.Count; i++)
                    {
                        double insert = (ratio * i) + i;

                        if (Convert.ToInt32(insert) < merryChristmas.Count)
                        {
                            merryChristmas.Insert(Convert.ToInt32(insert), regularPlaylist[i]);
                        }
                    }
                    return merryChristmas;
                }

                
                else
                {
                    return playListToShuffle;
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "EvenChristmasFunction() " + ex.Message, LogMode.Error, SourceThread.Player);
                return playListToShuffle;
            }
        }

        /// <summary>
        /// Attempts to schedule the adverts evenly throughout the playlist
        /// </summary>
        public static List<PlayItem> EvenAudioVideoFunction(int channelIndex, List<PlayItem> playListToShuffle, int insertRatio)
        {
            try
            {
                List<PlayItem> adverts = new List<PlayItem>();
                List<PlayItem> regularPlaylist = new List<PlayItem>();

                foreach (PlayItem item in playListToShuffle)
                {
                    // The split is made purely on HasVideo: items without video form the inserted
                    // group, named adverts here, and items with video form the base list.
                    if (!item.HasVideo)
                    {
                        adverts.Add(item);
                    }
                    else
                    {
                        regularPlaylist.Add(item);
                    }
                }

                if (regularPlaylist.Count == 0)
                {
                    return adverts;
                }

                if (adverts.Count == 0)
                {
                    return regularPlaylist;
                }

                for (int i = 0; i < adverts.Count; i++)
                {
                    // Non-video item i goes to slot insertRatio * i + i, which puts insertRatio
                    // video items between consecutive non-video items. Example: ratio 3 with 2
                    // non-video and 6 video items gives slots 0 and 4, so the result is A V V V A
                    // V V V. A slot at or past the current length is skipped and that item is left
                    // out: ratio 3 with 3 non-video and 2 video items gives A V V, with two
                    // non-video items missing.
                    double insert = (insertRatio * i) + i;
                        
                    if (Convert.ToInt32(insert) < regularPlaylist.Count)
                    {
                        regularPlaylist.Insert(Convert.ToInt32(insert), adverts[i]);
                    }
                }
                return regularPlaylist;                
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "EvenChristmasFunction() " + ex.Message, LogMode.Error, SourceThread.Player);
                return playListToShuffle;
            }
        }

        /// <summary>
        /// Copy playlist
        /// </summary>
        public void CopyPlaylist(int channelIndex, Playlist playlistToCopy)
        {
            try
            {
                // Replaces this playlist's contents with the same PlayItem objects as the source,
                // shared rather than cloned, so flag changes such as Played or Enabled show up in
                // both. PlayIndex and the other fields are not copied. Passing this playlist
                // itself leaves it empty, because the clear happens before the copy loop reads the
                // count.
                Items.Clear();

                for (int i = 0; i < playlistToCopy.Items.Count; i++)
                {
                    var item = playlistToCopy.Items[i];
                    Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "CopyPlaylist() " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        /// Sorts a BPM playlist by BPM ascending or descending
        /// </summary>
        public static List<PlayItem> BuildBpm(int channelIndex, List<PlayItem> playListToShuffle, int shuffleDepth, PlaylistSortType bpmDirection, int artistCollisionDepth, int trackCollisionDepth)
        {
            try
            {
                // Sorts the caller's list in place in the requested BPM direction; the jitter and
                // the result below work on that same list.
                PlayItemSorter sorter = new PlayItemSorter(bpmDirection);
                playListToShuffle.Sort(0, playListToShuffle.Count, sorter);

                Random randomNumber = new Random();

                // Jitter: the item at each position moves forward by a random 0 to shuffleDepth -
                // 1 places, or to the end when that runs past it. Example with shuffleDepth 3: the
                // first item lands at position 0, 1 or 2 in this step, and later steps can move it
                // again. A shuffleDepth of 0 or 1 leaves the sorted order; a negative one makes
                // Random.Next throw, which is caught, and the sorted list is returned.
                for (int count = 0; count < playListToShuffle.Count; count++)
                {
                    int newPosition = randomNumber.Next(shuffleDepth);
                    PlayItem itemToMove = playListToShuffle[count];
                    playListToShuffle.Remove(itemToMove);

                    if ((count + newPosition) < playListToShuffle.Count)
                    {
                        playListToShuffle.Insert(count + newPosition, itemToMove);
                    }
                    else
                    {
                        playListToShuffle.Insert(playListToShuffle.Count, itemToMove);
                    }
                }

                List<PlayItem> collisions = new List<PlayItem>();

                // Each track is checked against the tracks already kept before it. Tracks that
                // pass are gathered in list order.
                if (artistCollisionDepth != 0 || trackCollisionDepth != 0)
                {
                    foreach (PlayItem playItem in playListToShuffle)
                    {
                        if (CheckCollision(channelIndex, collisions, playItem, artistCollisionDepth, trackCollisionDepth))
                        {
                            collisions.Insert(collisions.Count, playItem);
                        }
                    }
                }

                // The filtered list is used only when it keeps more tracks than
                // trackCollisionDepth; otherwise the jittered list is returned unfiltered. With
                // both depths at 0, no filtering happens, and the empty collisions list always
                // falls through to the jittered list.
                if (collisions.Count > trackCollisionDepth)
                {
                    return collisions;
                }
                else
                {
                    return playListToShuffle;
                }                
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "BuildBPM() " + ex.Message, LogMode.Error, SourceThread.Player);
                return playListToShuffle;
            }
        }

        public double LengthInSeconds(int channelIndex)
        {
            try
            {
                // Same sum as CalculateTotalTime, but returned as a double and not stored, so
                // every call reflects the current Items.
                double totalTime = 0;

                foreach (PlayItem track in Items)
                {
                    totalTime += track.DurationInSeconds;
                }

                return totalTime;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "LengthInSeconds() " + ex.Message, LogMode.Error, SourceThread.Player);
                return 0;
            }
        }

        /// <summary>
        /// Checks whether every track in the playlist has the same artist.
        /// </summary>
        public bool IsSingleArtist()
        {
            try
            {
                // Compares every artist with the first one, ignoring case. An empty list counts as
                // single-artist, and a null Artist makes the catch return false.
                string firstArtist = "";
                for (int i = 0; i < Items.Count; i++)
                {
                    PlayItem playItem = Items[i];

                    if (i == 0)
                    {
                        firstArtist = playItem.Artist;
                    }

                    if (firstArtist.ToLower() != playItem.Artist.ToLower())
                    {
                        return false;
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static List<PlayItem> FeaturedArtist(int channelIndex, List<PlayItem> playListToShuffle, bool evenChristmas, int maxArtistDepth)
        {
            try
            {
                // Sorts the caller's list by artist in place, so each artist's tracks are
                // consecutive for the grouping pass; if anything later fails, this sorted list is
                // what gets returned.
                PlayItemSorter sorter = new PlayItemSorter(PlaylistSortType.Artist);
                playListToShuffle.Sort(0, playListToShuffle.Count, sorter);

                List<PlayItem> returnList = new List<PlayItem>();

                List<List<PlayItem>> artists = new List<List<PlayItem>>();
                List<List<PlayItem>> cleaned = new List<List<PlayItem>>();

                List<PlayItem> tracks = new List<PlayItem>();
                // The starting blank PlayItem makes the first track always begin a new group. A
                // group is added to artists when the next artist starts, the last one after the loop.
                PlayItem itemCompare = new PlayItem();
               
                foreach (PlayItem item in playListToShuffle)
                {
                    if (item.Artist != itemCompare.Artist)
                    {
                        if (tracks.Count >= 1)
                        {
                            artists.Add(tracks);
                        }

                        tracks = new List<PlayItem>();
                        itemCompare = item;
                        tracks.Add(item);                        
                    }
                    else
                    {
                        // Within a group, a track is kept only if its Title differs from the
                        // group's first track. Repeats of that first title are dropped, but
                        // repeats of other titles are not: titles x, x, y, y give x, y, y.
                        if (item.Title != itemCompare.Title)
                        {
                            tracks.Add(item);
                        }
                    }
                }

                if (tracks.Count >= 1)
                {
                    artists.Add(tracks);
                }

                foreach (List<PlayItem> list in artists)
                {
                    // Each artist group is passed to ListManipulation.Randomise with
                    // maxArtistDepth, and the order of the groups is then passed through it with
                    // 0. Flattening adds each returned group's tracks one after another, so each
                    // artist's tracks stay together.
                    cleaned.Add(ListManipulation.Randomise(list, maxArtistDepth));
                }

                cleaned = ListManipulation.Randomise(cleaned, 0);


                foreach (List<PlayItem> list in cleaned)
                {
                    foreach (var track in list)
                    {
                        returnList.Add(track);
                    }
                }



                // Christmas spreading runs after grouping and inserts one genre group into the
                // other, so it can split the artist blocks.
                if (evenChristmas)
                {
                    returnList = EvenChristmasFunction(channelIndex, returnList);
                }
                return returnList;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "FeaturedArtist() " + ex.Message, LogMode.Error, SourceThread.Player);
                return playListToShuffle;
            }
        }

        public bool CheckExceptions(string[] exceptList, string checkItem)
        {
            // A null list holds nothing, and the value 0 never matches even if the list contains
            // it. Any other value needs an exact string match with ==.
            if (exceptList == null)
            {
                return false;
            }

            if (checkItem == "0")
            {
                return false;
            }

            foreach (string listedItem in exceptList)
            {
                if (listedItem == checkItem)
                {
                    return true;
                }
            }
            return false;
        }

        public PlayItem EnableTrack(int channelIndex, int index)
        {
            try
            {
                // Enabling also clears Favorite. Writing the item back with Remove and Insert
                // keeps it at the same index. An index outside the list is caught and logged, and
                // a blank PlayItem is returned.
                var item = Items[index];
                item.Enabled = true;
                item.Favorite = false;
                Items.Remove(item);
                Items.Insert(index, item);
                return item;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "EnableTrack() " + ex.Message, LogMode.Error, SourceThread.Player);
                return new PlayItem();
            }
        }

        public PlayItem DisableTrack(int channelIndex, int index)
        {
            try
            {
                // Disabling also clears Favorite, so this method never leaves a track both
                // disabled and a favourite.
                var item = Items[index];
                item.Enabled = false;
                item.Favorite = false;
                Items.Remove(item);
                Items.Insert(index, item);
                return item;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "DisableTrack() " + ex.Message, LogMode.Error, SourceThread.Player);
                return new PlayItem();
            }
        }

        public PlayItem FavoritesAdd(int channelIndex, int index)
        {
            try
            {
                // Marking a favourite also enables the track.
                var item = Items[index];
                item.Enabled = true;
                item.Favorite = true;
                Items.Remove(item);
                Items.Insert(index, item);
                return item;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "FavoritesAdd() " + ex.Message, LogMode.Error, SourceThread.Player);
                return new PlayItem();
            }
        }

        public PlayItem FavoritesRemove(int channelIndex, int index)
        {
            try
            {
                // Leaves the item enabled and not a favourite, the same end state as EnableTrack.
                var item = Items[index];
                item.Enabled = true;
                item.Favorite = false;
                Items.Remove(item);
                Items.Insert(index, item);
                return item;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "FavoritesRemove() " + ex.Message, LogMode.Error, SourceThread.Player);
                return new PlayItem();
            }
        }

        public List<PlayItem> LoadPlaylistFromReferenceFile(int channelIndex, string fileName, IDataSource database, MusicExceptionType musicType)
        {
            // Tracks are gathered in a temporary Playlist with the same root, and that playlist's
            // list is returned. This playlist's Items is not changed, though its PlayIndex is
            // reset.
            Playlist returnPlaylist = new Playlist(RootDirectory);
            PlayIndex = -1;

            if (File.Exists(fileName))
            {
                string[] files;
                using (StreamReader sr = new StreamReader(fileName))
                {
                    // Splitting on both carriage return and line feed, with empty entries removed,
                    // accepts CRLF, LF or CR line endings and drops blank lines. A missing file
                    // gives an empty list without an error.
                    files = sr.ReadToEnd().Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                }

                foreach (string reference in files)
                {
                    try
                    {
                        // Each line is looked up in the data source. A null result is skipped and
                        // an exception is logged, so one bad reference does not stop the rest.
                        PlayItem refPlayer = database.LoadReference(reference);
                        if (refPlayer != null)
                        {
                            // The list type decides the marking: favourites get Favorite set,
                            // exceptions are loaded disabled, and other types are added unchanged.
                            if (musicType == MusicExceptionType.Favorites)
                            {
                                refPlayer.Favorite = true;
                            }

                            if (musicType == MusicExceptionType.Exceptions)
                            {
                                refPlayer.Enabled = false;
                            }
                            returnPlaylist.Add(refPlayer);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogWriter.WriteLine(channelIndex, "LoadPlaylistFromReferenceFile " + ex.Message, LogMode.Error, SourceThread.Player);
                    }
                }
            }
            return returnPlaylist.Items;
        }

        public List<PlayItem> LoadPlaylistFromReferenceList(int channelIndex, List<string> trackList, IDataSource database)
        {
            Playlist returnPlaylist = new Playlist(RootDirectory);
            // Same lookup as LoadPlaylistFromReferenceFile, for references already in memory, and
            // without marking favourites or exceptions.
            PlayIndex = -1;

            foreach (string reference in trackList)
            {
                try
                {
                    PlayItem refPlayer = database.LoadReference(reference);
                    if (refPlayer != null)
                    {
                        returnPlaylist.Add(refPlayer);
                    }
                }
                catch (Exception ex)
                {
                    LogWriter.WriteLine(channelIndex, "LoadPlaylistFromReferenceFile " + ex.Message, LogMode.Error, SourceThread.Player);
                }
            }
            return returnPlaylist.Items;
        }

        public List<string> LoadReferenceFile(string fileName)
        {
            List<string> returnList = new List<string>();
            
            if (File.Exists(fileName))
            {
                using (StreamReader sr = new StreamReader(fileName))
                {
                    // Reads line by line and skips only empty lines; lines holding only whitespace
                    // are kept untrimmed. A missing file gives an empty list.
                    while (!sr.EndOfStream)
                    {
                        string track = sr.ReadLine();

                        if (!string.IsNullOrEmpty(track))
                        {
                            returnList.Add(track);
                        }
                    }
                }
            }
            return returnList;
        }

        #endregion

        #region Load Playlist

        /// <summary>Loads an playlist from the database</summary>
        /// <param name="playlistId">Database id for loading a playlist from the database</param>
        public void LoadPlaylist(int channelIndex, IDataSource database, int playlistId)
        {
            try
            {
                ProfileId = playlistId;
                PlayIndex = -1;

                // Items takes the data source result directly. The BPM average and the total time
                // are recomputed afterwards, so TotalTime reflects the new list.
                Items = database.LoadPlaylist(playlistId);
                CalculateAverageBpm(channelIndex);
                CalculateTotalTime(channelIndex);
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "LoadPlaylist() " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>Loads an playlist from the database</summary>
        /// <param name="profileId">Database id for loading a playlist from the database</param>
        /// <param name="profileTypeId">The type of play list to generate</param>
        public void LoadPlaylist(int channelIndex, IDataSource database, int profileId, bool shuffle, ProfileType profileTypeId, bool distinct, int artistCollisionDepth, int trackCollisionDepth, bool evenChristmas, int playOrderId, int insertRatioAudio)
        {
            try
            {                
                ProfileId = profileId;
                PlayOrderId = playOrderId;
                ProfileTypeId = profileTypeId;
                PlayIndex = -1;

                PlaylistIo io = new PlaylistIo(channelIndex, RootDirectory);
                // The channel's exception and favourite lists are read before the tracks load and
                // are stored on the playlist; this method does not apply them to Items.
                ExceptionsList = io.ReadChannelExceptions(channelIndex, MusicExceptionType.Exceptions);
                FavoritesList = io.ReadChannelExceptions(channelIndex, MusicExceptionType.Favorites); 
                
                // A null result is turned into an exception, so it ends as a logged failure. Items
                // is already null at that point, which the Count property handles.
                Items = database.LoadPlaylist(ProfileId, ProfileTypeId, distinct, PlayOrderId);

                if (Items == null)
                {
                    throw new Exception("Failed to generate playlist");
                }
                if (shuffle)
                {
                    // Shuffling replaces Items with a new list, may drop colliding tracks, and
                    // empties the list the data source returned.
                    Items = ShuffleArray(channelIndex, Items, artistCollisionDepth, trackCollisionDepth, evenChristmas, insertRatioAudio);
                }
                CalculateAverageBpm(channelIndex);
                CalculateTotalTime(channelIndex);
                // TotalCount is taken after shuffling, so it counts the tracks actually queued.
                TotalCount = Items.Count;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "LoadPlaylist() " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>Loads the distinct adverts from the database</summary>
        public void LoadAdvertsDistinct(int channelIndex, IDataSource database)
        {
            try
            {
                PlayIndex = -1;

                Items = database.LoadDistinctAdverts();

                TotalCount = Items.Count;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "LoadAdvertsDistinct() " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>Loads the available skins from the database</summary>
        public void LoadSkins(int channelIndex, IDataSource database)
        {
            try
            {
                PlayIndex = -1;

                Items = database.LoadSkins();
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "LoadSkins() " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>Loads an playlist based on the selection type</summary>
        public void LoadPlaylist(int channelIndex, string @params, IDataSource database)
        {
            try
            {
                PlayIndex = -1;

                PlaylistIo io = new PlaylistIo(channelIndex, RootDirectory);
                ExceptionsList = io.ReadChannelExceptions(channelIndex, MusicExceptionType.Exceptions);
                FavoritesList = io.ReadChannelExceptions(channelIndex, MusicExceptionType.Favorites); 

                // Only Skin, Artist, Title, Genre and Era replace Items. For any other
                // SelectionType, Items keeps its previous contents, while PlayIndex is still reset
                // and the BPM average is recomputed from those contents.
                switch (SelectionType)
                {
                    case PlaylistQueryType.Skin:
                        Items = database.LoadSkins();
                        break;
                    case PlaylistQueryType.Artist:
                        Items = database.LoadArtist(@params);
                        break;
                    case PlaylistQueryType.Title:
                        Items = database.LoadTitle(@params);
                        break;
                    case PlaylistQueryType.Genre:
                        Items = database.LoadGenre(@params);
                        break;
                    case PlaylistQueryType.Era:
                        Items = database.LoadEra(@params);
                        break;
                    case PlaylistQueryType.EraBasic:
                        break;
                    case PlaylistQueryType.BpmBasic:
                        int start;
                        int end;

                        Bpm.ConvertStringToBpm(@params, out start, out end);
                        break;
                    case PlaylistQueryType.Bpm:
                        break;
                    case PlaylistQueryType.All:
                        break;
                }


                CalculateAverageBpm(channelIndex);
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "LoadPlaylist() " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }

        public void LoadPlaylist(int channelIndex, int generationMode, IDataSource database, int profileId, bool shuffle, ProfileType profileTypeId, bool distinct, int artistCollisionDepth, int trackCollisionDepth, bool evenChristmas, string playOrder, int bpmDirection, bool featuredArtist, int featuredArtistMax, ref PlayHistory playback, int insertRatioAudio, string mediaPath, int playlistDuration, bool encryption)
        {
            try
            {
                PlayIndex = -1;

                ProfileId = profileId;
                ProfileTypeId = profileTypeId;               

                PlaylistGenerator generator = new PlaylistGenerator(channelIndex, RootDirectory);

                // The integer mode is cast to the generator's enum. RetainPreviousState first asks
                // for a state-based list and falls back to normal generation when that list comes
                // back empty; every other mode generates normally.
                switch ((PlaylistGenerator.PlaylistGeneratorMode)generationMode)
                {
                    case PlaylistGenerator.PlaylistGeneratorMode.RetainPreviousState:
                        Items = generator.GenerateState(channelIndex, database, ProfileId, shuffle, ProfileTypeId, distinct, artistCollisionDepth, trackCollisionDepth, evenChristmas, playOrder, bpmDirection, playback, featuredArtist, featuredArtistMax, insertRatioAudio, mediaPath, playlistDuration, encryption);
                        if (Items.Count <= 0)
                        {
                            LogWriter.WriteLine(channelIndex, "LoadPlaylist() GenerateState returned no music, running normal mode.", LogMode.Error, SourceThread.Player);
                            Items = generator.Generate(channelIndex, database, ProfileId, shuffle, ProfileTypeId, distinct, artistCollisionDepth, trackCollisionDepth, evenChristmas, playOrder, bpmDirection, playback, featuredArtist, featuredArtistMax, insertRatioAudio, mediaPath, playlistDuration, encryption);
                        }
                        break;
                    default:
                        Items = generator.Generate(channelIndex, database, ProfileId, shuffle, ProfileTypeId, distinct, artistCollisionDepth, trackCollisionDepth, evenChristmas, playOrder, bpmDirection, playback, featuredArtist, featuredArtistMax, insertRatioAudio, mediaPath, playlistDuration, encryption);
                        break;
                }
                
                // DailyPlaylist is copied from the generator once generation has run.
                DailyPlaylist = generator.DailyPlaylist;

                CalculateTotalTime(channelIndex);
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "LoadPlaylist() " + ex.Message, LogMode.Error, SourceThread.Player);
            }
            finally
            {
                // The finally block resets the cursor again, whether generation succeeded or
                // threw.
                PlayIndex = -1;
            }
        }

        /// <summary>Loads the complete song library from the database</summary>
        public void LoadLibrary(int channelIndex, IDataSource database)
        {
            try
            {
                PlayIndex = -1;

                // Loads the library into Items and then the downloads into DownloadItems. If the
                // library load throws, DownloadItems is not refreshed.
                Items = database.LoadLibrary();               

                DownloadItems = database.LoadDownloads();
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "Load() " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }

        public void LoadEventTracks(int channelIndex, IDataSource database)
        {
            try
            {
                PlayIndex = -1;

                // Event tracks go into DownloadItems only; Items is left as it was, although
                // PlayIndex is reset.
                DownloadItems = database.LoadEventTracks();
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "Load() " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>Loads the complete list of adverts from the database</summary>
        public void LoadAdverts(int channelIndex, IDataSource database)
        {
            try
            {
                PlayIndex = -1;
                // Items is emptied before the load, so a failure leaves an empty or partly filled
                // list rather than the old adverts.
                Items = new List<PlayItem>();

                List<PlayItem> ads = database.LoadAdverts();

                foreach (PlayItem ad in ads)
                {
                    // Only adverts whose seven weekday flags pass TimeUtils.ValidToday are kept.
                    if (TimeUtils.ValidToday(ad.ValidMonday, ad.ValidTuesday, ad.ValidWednesday, ad.ValidThursday, ad.ValidFriday, ad.ValidSaturday, ad.ValidSunday))
                    {
                        Items.Add(ad);
                    }
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "LoadAdverts() " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>Loads the complete list of timed adverts from the database</summary>
        public void LoadTimedAdverts(int channelIndex, IDataSource database)
        {
            try
            {
                PlayIndex = -1;
                // Same day filtering as LoadAdverts, applied to the timed adverts; the list is
                // emptied first for the same reason.
                Items = new List<PlayItem>();

                List<PlayItem> ads = database.LoadTimedAdverts();

                foreach (PlayItem ad in ads)
                {
                    if (TimeUtils.ValidToday(ad.ValidMonday, ad.ValidTuesday, ad.ValidWednesday, ad.ValidThursday, ad.ValidFriday, ad.ValidSaturday, ad.ValidSunday))
                    {
                        Items.Add(ad);
                    }
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "LoadAdverts() " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>Loads the visuals of a profile from the database</summary>
        public void LoadVisuals(int channelIndex, IDataSource database, ProfileType visualType, bool shuffle, int profileId)
        {
            try
            {
                Items = new List<PlayItem>();
                PlayIndex = -1;
                // A profileId of 0 leaves an empty list and skips the data source.
                if (profileId == 0)
                {
                    return;
                }

                Items = database.LoadVisuals(visualType, profileId);

                if (shuffle)
                {
                    // Shuffling with both depths at 0, no Christmas spreading and an insert ratio
                    // of 0 makes every collision check pass, so the result is a plain random order
                    // with no track dropped.
                    Items = ShuffleArray(channelIndex, Items, 0, 0, false, 0);
                }
                CalculateTotalTime(channelIndex);
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "LoadVisuals() " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }

        #endregion
    }
}
