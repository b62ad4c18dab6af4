/*
 * Holds one channel's schedule state: the loaded timetable, the active timeslot, the in-memory
 * playlist and the current and next play items, and decides when the playlist must be rebuilt. A
 * caller first runs one of the Load variants, which reads the timetable for the current moment,
 * picks the active slot and builds either a music playlist or a visuals list depending on
 * TimeTableType. During playback the caller polls CheckTimeSlotChanged, which wraps or reshuffles
 * at the end of the list and then, according to OverrideProfile and ResumeProfileType, may hand
 * over to CheckIfTimeSlotChanged to reload the slot's playlist. A user-chosen playlist comes in
 * through the public LoadPlaylist, which leaves the timetable until the resume rule brings it
 * back. Playing and PrepareNextPlayItem pick the item to play, and IsVisualFinished reports when a
 * visual's duration has elapsed. Errors are logged and swallowed, so callers see false, null or an
 * error item instead of exceptions.
 */
using Torrino.Shared.Configuration;
using Torrino.Shared.Database;
using Torrino.Shared.Logging;
using System;
using System.IO;
using Torrino.Shared.Utilities;

namespace Torrino.Shared.Player
{
    /// <summary>
    /// A wrapper class for the Playlist and Profile TimeTable.
    /// 
    /// Encapsulates everything to do with the playlist and timetable, allowing end users 
    /// to just call LoadWeeklyTimeTable, LoadPlaylist, StartTimer and so on.
    /// 
    /// TimeTable is the main implementation.
    /// </summary>
    public class TimeTableBase
    {
        /// <summary>
        /// Timetable for this channel; created in the constructor, refreshed by each Load variant,
        /// and asked for the active slot through CurrentProfile and for lookups by name through
        /// SelectProfileByName.
        /// </summary>
        public Profile CurrentTimeTable { get; set; }
        /// <summary>
        /// Slot whose playlist is loaded; set by the Load variants, CheckIfTimeSlotChanged and the
        /// public LoadPlaylist, and compared by ProfileId to detect a slot change.
        /// </summary>
        public ProfileItem CurrentTimeSlot { get; set; }
        /// <summary>
        /// CurrentTimeSlot can be overriden and will not reflect the scheduled profile timeslot.
        /// Use ScheduledTimeSlot to obtain the scheduled profile item.
        /// </summary>
        /// <returns></returns>
        public ProfileItem ScheduledTimeSlot { get; set; }
        public Playlist PlayList { get; set; }
        public PlayItem CurrentItem { get; set; }
        /// <summary>
        /// Item after CurrentItem; reset to empty on loads and filled by Playing for its
        /// time-window test.
        /// </summary>
        private PlayItem NextItem { get; set; }
        public ProfileType TimeTableType { get; set; }

        /// <summary>
        /// Resume timetable at specified time when profile overriden.
        /// </summary>
        /// <returns></returns>
        public ProfileResumeType ResumeProfileType { get; set; }
        /// <summary>
        /// Overrride the profile mode. 
        /// Timetable - play profile as per timetable.
        /// User - play user selected playlist.
        /// Event - play special profile.
        /// </summary>
        /// <returns></returns>
        public ProfileOverrideType OverrideProfile { get; set; }
        /// <summary>
        /// Clock time, parsed with Convert.ToDateTime, at which CheckTimeSlotChanged returns to the
        /// timetable when ResumeProfileType is Time.
        /// </summary>
        public string ProfileResumeTime { get; set; }
        /// <summary>
        /// Last second of the day; used as the resume time whenever none or midnight is given, so a
        /// Time resume waits until the day ends.
        /// </summary>
        private const string DefaultResumeTime = "23:59:59";
        private const string DefaultMidNightTime = "00:00:00";

        /// <summary>
        /// Playlist short name.
        /// When shuffled, will return shuffled short name.
        /// </summary>
        /// <returns></returns>
        public string PlaylistName
        {
            get
            {
                // A daily playlist is named by today's date (two-digit day, full month name,
                // four-digit year, in the current culture), and this check wins over the override
                // mode.
                if (PlayList.DailyPlaylist == true)
                {
                    return DateTime.Now.ToString("dd MMMM yyyy");
                }
                else if (OverrideProfile == ProfileOverrideType.Profile)
                {
                    // In Profile mode the name is read from CurrentTimeSlot, so it follows
                    // whichever slot was last applied.
                    return CurrentTimeSlot.PlaylistName;
                }
                else
                {
                    return PlayList.ShortName;
                }
            }
        }


        // Constructor sets defaults 
        public TimeTableBase(int channelIndex, string applicationPath, ProfileType loadType)
        {
            // Failures are logged and swallowed; members assigned before the failing step keep
            // their values and the rest stay null or default, so a partly built object can be
            // returned.
            try
            {
                CurrentTimeTable = new Profile(channelIndex, applicationPath);

                CurrentTimeSlot = new ProfileItem();
                PlayList = new Playlist(applicationPath);
                CurrentItem = new PlayItem();
                NextItem = new PlayItem();

                TimeTableType = loadType;
                // Starts in timetable mode with slot-based resume, so CheckTimeSlotChanged reloads
                // whenever the active slot's ProfileId changes.
                OverrideProfile = ProfileOverrideType.Profile;
                ResumeProfileType = ProfileResumeType.TimeSlot;
                ProfileResumeTime = DefaultResumeTime;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelIndex, "TimeTable " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        /// Schedules a specific ProfileItem to be loaded when requested.
        /// For example LoadTimeSlotChanged.  This is useful if you want to temporary
        /// change a standard timetable event momentarily to another.  Useful for background
        /// TTS messaging.
        /// </summary>
        /// <param name="profileItem"></param>
        public void ScheduleProfileItem(ProfileItem profileItem)
        {
            // Stores the item without touching CurrentTimeSlot, so the scheduled and current slots
            // can differ.
            ScheduledTimeSlot = profileItem;
        }
        #region Load Time Table Variants 

        /// <summary>
        /// Loads the time table, current profile item and backgound playlist in memory.
        /// Uses the TimeTableType i.e. music or visuals.
        /// </summary>
        public void LoadMusic(ChannelConfiguration settings, GeneralConfiguration general, IDataSource database,
            ProfileOverrideType overrideProfile, ref PlayHistory history)
        {
            try
            {
                // Each call resets the override mode to the caller's choice and the resume rule to
                // TimeSlot with the end-of-day time, discarding resume settings left by an earlier
                // user playlist.
                OverrideProfile = overrideProfile;
                ResumeProfileType = ProfileResumeType.TimeSlot;
                ProfileResumeTime = DefaultResumeTime;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(settings.Index, "Load Error " + ex.Message + " using default resume type.", LogMode.Error, SourceThread.Player);
                ResumeProfileType = ProfileResumeType.TimeSlot;
                OverrideProfile = ProfileOverrideType.Profile;
                ProfileResumeTime = DefaultResumeTime;
            }

            try
            {
                // Reads the timetable for this moment, so the slot chosen next is the one active
                // now.
                CurrentTimeTable.Load(settings.Index, database, this.TimeTableType, System.DateTime.Now);

                CurrentTimeSlot = CurrentTimeTable.CurrentProfile(false);
                // Builds a music playlist whatever TimeTableType is, passing the slot's shuffle,
                // order and BPM settings, the channel's collision and insert settings, and the
                // play history by reference so the generator can update it.
                PlayList.LoadPlaylist(settings.Index, settings.PlaylistGenerationMode, database, CurrentTimeSlot.ProfileId, CurrentTimeSlot.Shuffle, TimeTableType,
                    true, settings.ArtistCollisionDepth, settings.TrackCollisionDepth, settings.EvenChristmas, CurrentTimeSlot.PlayOrder, CurrentTimeSlot.BpmOrder, settings.FeaturedArtist,
                    settings.FeaturedArtistMaxDepth, ref history, settings.InsertRatioAudio, general.MediaPath, CurrentTimeTable.PlaylistDuration(CurrentTimeSlot.ProfileId, true), general.EncryptionEnabled);
                // Names the list after the slot so PlaylistName reports it outside Profile mode
                // too.
                PlayList.ShortName = CurrentTimeSlot.PlaylistName;
                // Fresh empty items so the next Playing or PrepareNextPlayItem call starts from
                // the new list.
                CurrentItem = new PlayItem();
                NextItem = new PlayItem();
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(settings.Index, "Load " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        /// Loads the time table, current profile item and backgound playlist in memory 
        /// Uses the TimeTableType i.e. music or visuals.
        /// </summary>
        public void Load(ChannelConfiguration settings, IDataSource database, GeneralSettings general, ref PlayHistory history)
        {
            try
            {
                CurrentTimeTable.Load(settings.Index, database, this.TimeTableType, System.DateTime.Now);  //timeslot events must always get latest
                CurrentTimeSlot = CurrentTimeTable.CurrentProfile(false);

                // Unlike LoadMusic, the build is routed through LoadPlaylist by TimeTableType, and
                // OverrideProfile and the resume settings are left unchanged.
                LoadPlaylist(settings, database, general, ref history);

                CurrentItem = new PlayItem();
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(settings.Index, "Load " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        /// Loads the time table, current profile item and backgound playlist in memory 
        /// Uses the TimeTableType i.e. music or visuals.
        /// </summary>
        public void Load(ChannelConfiguration settings, IDataSource database)
        {
            try
            {
                CurrentTimeTable.Load(settings.Index, database, this.TimeTableType, System.DateTime.Now);  //timeslot events must always get latest
                CurrentTimeSlot = CurrentTimeTable.CurrentProfile(false);

                // This variant only rebuilds visuals lists; for music types the slot is updated
                // but the previous playlist stays in place.
                LoadPlaylist(settings, database);

                CurrentItem = new PlayItem();
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(settings.Index, "Load " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        /// Loads the background playlist in memory.
        /// </summary>
        private void LoadPlaylist(ChannelConfiguration settings, IDataSource database, GeneralSettings general, ref PlayHistory history)
        {
            try
            {
                // Visual types get a visuals list, Music and Profile get a generated music list,
                // and any other type leaves the playlist as it was.
                switch (this.TimeTableType)
                {
                    case ProfileType.PrimaryVisuals:
                    case ProfileType.SecondaryVisuals:
                        PlayList.LoadVisuals(settings.Index, database, TimeTableType, CurrentTimeSlot.Shuffle, CurrentTimeSlot.ProfileId);
                        break;
                    case ProfileType.Music:
                    case ProfileType.Profile:
                        PlayList.LoadPlaylist(settings.Index, settings.PlaylistGenerationMode, database, CurrentTimeSlot.ProfileId, CurrentTimeSlot.Shuffle, TimeTableType, 
                            true, settings.ArtistCollisionDepth, settings.TrackCollisionDepth, settings.EvenChristmas, CurrentTimeSlot.PlayOrder, CurrentTimeSlot.BpmOrder, settings.FeaturedArtist,
                            settings.FeaturedArtistMaxDepth, ref history, settings.InsertRatioAudio, general.MediaPath, CurrentTimeTable.PlaylistDuration(CurrentTimeSlot.ProfileId, true), general.EncryptionEnabled);
                        CurrentItem = new PlayItem();
                        NextItem = new PlayItem();
                        // Marks the list for reshuffling, so with repeat on CheckTimeSlotChanged
                        // reshuffles it at the end instead of replaying the same order.
                        PlayList.ShufflePlaylist = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(settings.Index, "LoadPlaylist " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }


        /// <summary>
        /// Loads the background playlist in memory.
        /// </summary>
        private void LoadPlaylist(ChannelConfiguration settings, IDataSource database)
        {
            try
            {
                // Only visual types are handled; any other TimeTableType leaves the playlist
                // untouched.
                switch (this.TimeTableType)
                {
                    case ProfileType.PrimaryVisuals:
                    case ProfileType.SecondaryVisuals:
                        PlayList.LoadVisuals(settings.Index, database, TimeTableType, CurrentTimeSlot.Shuffle, CurrentTimeSlot.ProfileId);
                        break;
                }                
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(settings.Index, "LoadPlaylist " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }
        #endregion
        /// <summary>
        /// Loads a user selected playlist in playlist memory
        /// </summary>
        /// <param name="profileItem"></param>        
        public void LoadPlaylist(ProfileItem profileItem, bool shuffle, ChannelConfiguration channelSettings, IDataSource channelDatabase,
            ref PlayHistory playerMusicHistory, GeneralConfiguration general, ProfileResumeType resumeProfileBehavior, string resumePlaylistTime, bool repeat)
        {
            try
            {
                // A null item leaves all state unchanged.
                if (profileItem == null)
                {
                    return;
                }

                LogWriter.WriteLine(channelSettings.Index, "Loading Playlist " + profileItem.PlaylistName, LogMode.Information, SourceThread.Player);

                // Music and Unknown use the full generator, Events a shorter overload without play
                // history, and User a reference file; any other type changes nothing except the
                // resume-time normalization below.
                switch (profileItem.ProfileTypeId)
                {                    
                    case ProfileType.Unknown:
                    case ProfileType.Music:
                        OverrideProfile = ProfileOverrideType.Profile;
                        // An id of zero means only the name is known, so the profile is looked up
                        // by name and replaces the passed item, including the slot stored below.
                        if (profileItem.ProfileId == 0)
                        {
                            profileItem = CurrentTimeTable.SelectProfileByName(profileItem.PlaylistName);
                        }
                        
                        PlayList.LoadPlaylist(channelSettings.Index, channelSettings.PlaylistGenerationMode, channelDatabase, profileItem.ProfileId, shuffle, ProfileType.Music, true,
                            channelSettings.ArtistCollisionDepth, channelSettings.TrackCollisionDepth, channelSettings.EvenChristmas, profileItem.PlayOrder, 
                            profileItem.BpmOrder, channelSettings.FeaturedArtist, channelSettings.FeaturedArtistMaxDepth, ref playerMusicHistory, channelSettings.InsertRatioAudio,
                            general.MediaPath, CurrentTimeTable.PlaylistDuration(profileItem.ProfileId, true), general.EncryptionEnabled);
                        PlayList.ShortName = profileItem.PlaylistName;
                        // With a TimeSlot resume rule, the next CheckTimeSlotChanged compares this
                        // id with the timetable's active slot and reloads the scheduled playlist
                        // as soon as they differ.
                        CurrentTimeSlot = profileItem;
                        this.ProfileResumeTime = resumePlaylistTime;
                        this.ResumeProfileType = resumeProfileBehavior;
                        PlayList.RepeatPlaylist = repeat;
                        PlayList.ShufflePlaylist = shuffle;
                        break;

                    case ProfileType.Events:
                        OverrideProfile = ProfileOverrideType.UserEvent;
                        // Clearing the daily flag makes PlaylistName use ShortName and lets
                        // CheckIfTimeSlotChanged reload later without forcing.
                        PlayList.DailyPlaylist = false;
                        if (profileItem.ProfileId == 0)
                        {
                            profileItem = CurrentTimeTable.SelectProfileByName(profileItem.PlaylistName);
                        }

                        PlayList.LoadPlaylist(channelSettings.Index, channelDatabase, profileItem.ProfileId, shuffle, profileItem.ProfileTypeId, true, 
                            channelSettings.ArtistCollisionDepth, channelSettings.TrackCollisionDepth, channelSettings.EvenChristmas, 0, channelSettings.InsertRatioAudio);
                        PlayList.ShortName = profileItem.PlaylistName;
                        CurrentTimeSlot = profileItem;
                        this.ProfileResumeTime = resumePlaylistTime;
                        this.ResumeProfileType = resumeProfileBehavior;
                        PlayList.RepeatPlaylist = repeat;
                        PlayList.ShufflePlaylist = shuffle;
                        break;
                    case ProfileType.User:
                        OverrideProfile = ProfileOverrideType.User;
                        PlayList.DailyPlaylist = false;
                        // Items come straight from the playlist's reference file rather than the
                        // generator, so shuffling and the total time are applied here by hand.
                        PlayList.Items = PlayList.LoadPlaylistFromReferenceFile(channelSettings.Index, profileItem.PlaylistFileName, channelDatabase, MusicExceptionType.Normal);
                        PlayList.ShortName = profileItem.PlaylistName;
                        PlayList.ProfileId = profileItem.ProfileId;

                        if (shuffle)
                        {
                            // Shuffled with the channel's artist and track collision depths, as in
                            // the end-of-list reshuffle.
                            PlayList.Items = PlayList.ShuffleArray(channelSettings.Index, PlayList.Items, channelSettings.ArtistCollisionDepth, channelSettings.TrackCollisionDepth, 
                                channelSettings.EvenChristmas, channelSettings.InsertRatioAudio);
                        }

                        CurrentTimeSlot = profileItem;
                        this.ProfileResumeTime = resumePlaylistTime;
                        this.ResumeProfileType = resumeProfileBehavior;
                        PlayList.RepeatPlaylist = repeat;
                        PlayList.ShufflePlaylist = shuffle;
                        // Recomputes the total because Items was replaced directly.
                        PlayList.CalculateTotalTime(channelSettings.Index);
                        break;
                }

                // An empty resume time falls back to the last second of the day.
                if (string.IsNullOrEmpty(ProfileResumeTime))
                {
                    ProfileResumeTime = DefaultResumeTime;
                }

                // Midnight is replaced too, because TimeOfDay is never below 00:00:00 and a Time
                // resume set to it would fire on the very next check.
                if (ProfileResumeTime == DefaultMidNightTime)
                {
                    ProfileResumeTime = DefaultResumeTime;
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(channelSettings.Index, "LoadPlaylist " + ex.Message, LogMode.Error, SourceThread.Player);
            }
        }
        /// <summary>
        /// Prepares the next queue item.
        /// returns the prepared play item.
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="general"></param>
        /// <param name="parentDurationInSeconds"></param>
        /// <returns></returns>
        public PlayItem PrepareNextPlayItem(ChannelConfiguration settings, GeneralConfiguration general, int parentDurationInSeconds)
        {
            try
            {                
                // Only visual types are prepared; for music types the existing CurrentItem is
                // returned unchanged.
                switch (TimeTableType)
                {
                    case ProfileType.PrimaryVisuals:
                    case ProfileType.SecondaryVisuals:
                        CurrentItem = PlayList.RequestNextTrack(settings.Index, general.EncryptionEnabled);

                        // An empty file name means there is nothing to play, so the item is
                        // returned without its timing fields.
                        if (String.IsNullOrEmpty(CurrentItem.FileName)) return CurrentItem;

                        // Absolute end in seconds since the DateTime epoch; for a 30-second item
                        // it is the current tick count divided by ten million, plus 30.
                        CurrentItem.EndTimeInSeconds = DateTime.Now.Ticks / TimeSpan.TicksPerSecond + CurrentItem.DurationInSeconds;
                        CurrentItem.DateTimePlayed = DateTime.Now;
                        CurrentItem.PlayTime24Hrs = DateTime.Now.ToString("HH:mm:ss");
                        // The end time is formatted as a clock string and wraps past midnight with
                        // no date, so IsVisualFinished adds the duration to DateTimePlayed instead.
                        CurrentItem.EndTime24Hrs = TimeUtils.FormatToHourMinutesSeconds(TimeUtils.FormatToSeconds(CurrentItem.PlayTime24Hrs) + TimeUtils.FormatToSeconds(CurrentItem.Duration), false);
                        // Media type is parsed from the item's folder under the media path, with
                        // the licence, zone and store ids and the parent duration handed through.
                        CurrentItem.ParseMediaType(Path.GetDirectoryName(CurrentItem.LongFileName(general.MediaPath, false)), general.LicenceKey, settings.ZoneId.ToString(), general.StoreId, parentDurationInSeconds);
                        CurrentItem.IsParent = false;

                        LogWriter.WriteLine(settings.Index, "PrepareNextPlayItem Items: " + PlayList.Count + " Index: " + PlayList.PlayIndex, LogMode.Verbose, SourceThread.Player);
                        break;
                }                
                return CurrentItem;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(settings.Index, "PrepareNextPlayItem " + ex.Message, LogMode.Error, SourceThread.Player);
                // Null on failure, unlike the empty-named item returned when the list has nothing
                // to give.
                return null;
            }
        }
        /// <summary>
        /// Use this routine to Abort the next prepared playitem.
        /// Will decrement the playindex so that it will be played the next time, PrepareTrack is called.
        /// </summary>
        public void AbortNextPreparePlayItem()
        {
            // From 0 this goes to -1, which Playing and CheckTimeSlotChanged treat as not started;
            // at -1 nothing changes.
            if (PlayList.PlayIndex > -1)
                PlayList.PlayIndex--;
        }
        /// <summary>
        /// Checks if the current profileitem is different from the one already playing.
        /// If it is, load the background music.
        /// Otherwise don't do anything.
        /// </summary>
        /// <returns></returns>
        public bool CheckIfTimeSlotChanged(ChannelConfiguration settings, IDataSource database, bool forceResume, GeneralSettings general, ref PlayHistory history)
        {
            try
            {
                // Asks the already loaded timetable, without reloading it, which slot is active
                // now.
                ProfileItem tempProfileItem = CurrentTimeTable.CurrentProfile(false);

                // Same ProfileId and no force means no change; a force reloads even the same slot,
                // which is how the end-of-list and resume-time paths restart the schedule.
                if (tempProfileItem.ProfileId == CurrentTimeSlot.ProfileId && forceResume == false)
                {
                    return false;
                }
                else
                {
                    if (tempProfileItem.PlaylistName != null)
                    {
                        LogWriter.WriteLine(settings.Index, "Loading timetable.  " + tempProfileItem.PlaylistName, LogMode.Information, SourceThread.Player);
                    }

                    CurrentTimeSlot = tempProfileItem;

                    //when Daily Mix resume time passes, fields will not be null.
                    //just resume time on the daily playlist from where we left off.
                    if (PlayList.DailyPlaylist == false || forceResume)
                    {
                        //default behaviour, load the right playlist
                        LoadPlaylist(settings, database, general, ref history);
                    }
                    // Otherwise a running daily playlist just continues; forcing the profile is all that matters.

                    OverrideProfile = ProfileOverrideType.Profile;
                    // Back to timetable mode with slot resume, so later checks follow the schedule
                    // again; true tells the caller a new slot was applied.
                    ResumeProfileType = ProfileResumeType.TimeSlot;
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(settings.Index, "CheckIfTimeSlotChanged " + ex.Message, LogMode.Error, SourceThread.Player);
                return false;
            }        
        }

        /// <summary>
        /// Checks if the current profileitem is different from the one already playing.
        /// If it is, load the background music.
        /// Otherwise don't do anything.
        /// </summary>
        /// <returns></returns>
        public bool CheckIfTimeSlotChanged(ChannelConfiguration settings, IDataSource database, bool forceResume)
        {
            try
            {
                ProfileItem tempProfileItem = CurrentTimeTable.CurrentProfile(false);

                if (tempProfileItem.ProfileId == CurrentTimeSlot.ProfileId && forceResume == false)
                {
                    return false;
                }
                else
                {
                    // Same flow as the overload above, but with the visuals-only loader and no
                    // daily-playlist check or log line.
                    CurrentTimeSlot = tempProfileItem;

                    LoadPlaylist(settings, database);                    

                    OverrideProfile = ProfileOverrideType.Profile;
                    ResumeProfileType = ProfileResumeType.TimeSlot;
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(settings.Index, "CheckIfTimeSlotChanged " + ex.Message, LogMode.Error, SourceThread.Player);
                return false;
            }
        }

        /// <summary>
        /// Checks to see if the current track needs to be stopped and the next track scheduled.
        /// Also checks if a new time slot needs to be loaded.
        /// If so, load the new time slot.
        /// </summary>
        public bool CheckTimeSlotChanged(ChannelConfiguration settings, IDataSource database, bool forceResume, GeneralSettings general, ref PlayHistory history)
        {
            try
            {
                if (ScheduledTimeSlot != null)
                {
                }

                // Repeat mode wraps at the end; with PlayIndex -1 nothing is reset because
                // playback has not started.
                if (PlayList.RepeatPlaylist == true)
                {
                    if (PlayList.PlayIndex == -1)
                    { 
                    }
                    else if (PlayList.PlayIndex + 1 >= PlayList.Items.Count)
                    {
                        if (this.PlayList.ShufflePlaylist)
                        {
                            // Collision depths are kept only if the list is longer than both; for
                            // example 10 items with an artist depth of 12 is reshuffled with both
                            // depths set to 0.
                            if (PlayList.Items.Count > settings.ArtistCollisionDepth
                                && PlayList.Items.Count > settings.TrackCollisionDepth)
                            {
                                LogWriter.WriteLine(settings.Index, "End of Playlist, Shuffling Playlist.", LogMode.Information, SourceThread.Player);
                                PlayList.Items = PlayList.ShuffleArray(settings.Index, PlayList.Items, settings.ArtistCollisionDepth, settings.TrackCollisionDepth, 
                                    settings.EvenChristmas, settings.InsertRatioAudio);
                                // Back to -1 so Playing restarts at index 0 of the reshuffled
                                // list.
                                PlayList.PlayIndex = -1;                                
                            }
                            else
                            {
                                LogWriter.WriteLine(settings.Index, "End of Playlist, Artist or Track Collision is greater than playlist, disabling for shuffle.", LogMode.Information, SourceThread.Player);                                
                                PlayList.Items = PlayList.ShuffleArray(settings.Index, PlayList.Items, 0, 0, settings.EvenChristmas, settings.InsertRatioAudio);
                                PlayList.PlayIndex = -1;
                            }
                        }
                        else
                        {
                            // Without shuffle the same order simply starts again.
                            PlayList.PlayIndex = -1;
                        }
                    }
                }
                else
                {
                    // Without repeat, a list that has items but no started index is left alone; an
                    // empty list with index -1 gives 0 >= 0 and is treated as finished.
                    if (PlayList.Items.Count != 0 && PlayList.PlayIndex == -1)
                    {                        
                    }
                    // so if the index is greater than or equal to the play list size lead the timetable
                    else if (PlayList.PlayIndex + 1 >= PlayList.Items.Count)
                    {                        
                        LogWriter.WriteLine(settings.Index, "End of Playlist, PlayIndex: " + PlayList.PlayIndex + " Items: " + PlayList.Items.Count + " resuming timetable forced.", LogMode.Information, SourceThread.Player);

                        // Reaching the end forces the timetable slot back regardless of override
                        // mode or resume rule.
                        return CheckIfTimeSlotChanged(settings, database, true, general, ref history);
                    }
                }

                // Every listed mode is handled the same way; any other override mode returns
                // false.
                switch (OverrideProfile)
                {
                    case ProfileOverrideType.TimeTable:
                    case ProfileOverrideType.UserLoopProfile:
                    case ProfileOverrideType.Profile:
                    case ProfileOverrideType.User:
                    case ProfileOverrideType.UserEvent:
                        switch (this.ResumeProfileType)
                        {
                            // Day and Never keep the current playlist, so the timetable only
                            // returns through the end-of-list path of a non-repeating list.
                            case ProfileResumeType.Day:
                                return false;
                            case ProfileResumeType.Never:
                                return false;
                            case ProfileResumeType.Time:
                                // Compares only the time of day, so with 14:00:00 a check at
                                // 14:00:05 resumes while one at 13:59:59 waits.
                                if (System.DateTime.Now.TimeOfDay >= System.Convert.ToDateTime(ProfileResumeTime).TimeOfDay)
                                {
                                    LogWriter.WriteLine(settings.Index, "Resume time reached, loading timetable.", LogMode.Information, SourceThread.Player);
                                    return CheckIfTimeSlotChanged(settings, database, true, general, ref history);
                                }
                                break;
                            case ProfileResumeType.TimeSlot:
                                // Slot resume passes the caller's force flag through, so an
                                // unforced check only reloads when the active slot has changed.
                                return CheckIfTimeSlotChanged(settings, database, forceResume, general, ref history);
                        }
                        break;
                }
                return false;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(settings.Index, "CheckTimeSlotChanged " + ex.Message, LogMode.Error, SourceThread.Player);
                return false;
            }
        }
        /// <summary>
        /// This replaces the timer which was too inaccurate.  It takes the position of the next song being played and waits
        /// for that time before returning that the current track to stop and the next one to play.
        /// </summary>
        /// <returns></returns>
        public PlayItem Playing(int buffer, long timeNowInSeconds)
        {
            // Returned for a missing or empty list and on failure, so callers can test for the
            // Error artist and title.
            PlayItem errorItem = new PlayItem() { Artist = "Error", Title = "Error" };

            if (PlayList == null)
            {
                return errorItem;
            }
            else if (PlayList.Count <= 0)
            {
                return errorItem;
            }
            else
            {
                if (PlayList.PlayIndex == -1)
                {
                    // A list that has not started begins the search at the first item.
                    PlayList.PlayIndex = 0;
                }

                try
                {
                    // Stops one short of the end so each item can be paired with the one after it.
                    for (int i = PlayList.PlayIndex; i < PlayList.Items.Count - 1; i++)
                    {
                        CurrentItem = PlayList.Items[i];

                        NextItem = new PlayItem();
                        
                        if (i < PlayList.Items.Count)
                        {
                            NextItem = PlayList.Items.Count > 1 ? PlayList.Items[i + 1] : new PlayItem();
                        }
                        else
                        {
                            return CurrentItem;
                        }

                        // An item is chosen when now lies in its window, from its start to the
                        // next item's start, both moved earlier by buffer; with starts 3600 and
                        // 3780, buffer 5 and now 3630, item i is picked with Seek 30.
                        if (timeNowInSeconds >= CurrentItem.PlayTimeInSeconds - buffer
                        && timeNowInSeconds <= NextItem.PlayTimeInSeconds - buffer)
                        {
                            PlayList.PlayIndex = i;
                            // Seek is the distance in seconds between now and the item's start,
                            // telling the player how far in to begin.
                            CurrentItem.Seek = (int)Math.Abs(timeNowInSeconds - CurrentItem.PlayTimeInSeconds);
                            return CurrentItem;
                        }
                    }

                    // When no window matches, the item at the current index is returned as it is,
                    // without Seek being set.
                    if (PlayList.PlayIndex < PlayList.Items.Count)
                    {
                        return PlayList.Items[PlayList.PlayIndex];
                    }
                    else
                    {
                        return errorItem;
                    }                    
                }
                catch (Exception ex)
                {                    
                    LogWriter.WriteLine(1, "Playing " + ex.Message, LogMode.Verbose, SourceThread.Player);
                    return errorItem;
                }
            }
        }

        /// <summary>
        /// Check visuals for finish.
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public bool IsVisualFinished(ChannelConfiguration settings)
        {
            try
            {
                // No item counts as finished, so the caller moves on to prepare one.
                if (CurrentItem == null)
                {
                    return true;
                }
                else if (DateTime.Now >= CurrentItem.DateTimePlayed.AddSeconds(TimeUtils.FormatToSeconds(CurrentItem.Duration)))
                {
                    // Finished once the duration, converted from its clock string to seconds, has
                    // passed since DateTimePlayed as set in PrepareNextPlayItem.
                    LogWriter.WriteLine(settings.Index, "IsVisualFinished " + CurrentItem.FileName, LogMode.Verbose, SourceThread.Player);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(settings.Index, "IsVisualFinished " + ex.Message, LogMode.Error, SourceThread.Player);
                // A failure also reports finished, so a bad item cannot hold the visual slot.
                return true;
            }
        }
    }
}
