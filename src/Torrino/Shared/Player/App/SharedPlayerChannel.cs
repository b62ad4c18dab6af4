/*
 * Runs one playback channel on its own background thread. The thread waits until the channel
 * database exists and the licence, downloader and audio device are ready, loads every playlist
 * through Init, then loops until the application shuts down. Each pass checks for updates once,
 * then runs ten 100 ms ticks that execute any queued command and advance playback, then handles
 * jukebox snapshots, day or time-zone changes, hourly stream tasks and time-slot changes. Other
 * threads queue work through RequestCommand into one shared command slot; the player thread runs
 * it through RunCommand, which maps the command to a nested ICommand class in CommandTable. Play
 * is the central step that validates an item, chooses crossfade and cue-out, updates now-playing
 * state and raises the events the host renderer listens to, while a separate update thread sets a
 * flag that makes the player thread call Init again.
 */
namespace Torrino.Shared.Player.App
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using Shared.Configuration;
    using Shared.Database;
    using Shared.Device;
    using Shared.Discover;
    using Shared.Downloader;
    using Shared.EventArg;
    using Shared.Logging;
    using Shared.Models.Common;
    using Shared.Models.Ui;
    using Shared.Player.Command;
    using Shared.Server;
    using Shared.Utilities;
    using Shared.Video;
    using Shared.Web;
    using ProfileType = Shared.Database.ProfileType;
    using DateTime = System.DateTime;
    using TimeUtils = Shared.Utilities.TimeUtils;

    /// <summary>
    ///     Controller for playback of a playlist.
    /// </summary>
    public class SharedPlayerChannel
    {
        /// <summary>
        /// Crossfade values handed to Play. Zero is used for adverts and visuals, One is set on a
        /// music track when an advert is due before it ends, and Interrupt is passed for timed
        /// adverts, interrupts and returning to the timetable. Play overwrites the crossfade of
        /// non-visual items, so an advert ends up with CrossfadeZero whatever value the caller
        /// passed.
        /// </summary>
        private const int CrossfadeZero = 0;
        private const int CrossfadeOne = 1;
        private const int CrossfadeInterrupt = -1;

        /// <summary>
        /// Scene preset names are built as prefix + channel index + preset, so channel 2 looks up
        /// "Channel2PresetScene1.xml" in the branding playlist. Preset 1 is used at Init and for
        /// visual items, preset 2 for adverts with audio and video, and preset 3 for audio-only
        /// music.
        /// </summary>
        private const string FileScenePrefix = "Channel";
        private const string FileScenePreset1 = "PresetScene1.xml";
        private const string FileScenePreset2 = "PresetScene2.xml";
        private const string FileScenePreset3 = "PresetScene3.xml";
        /// <summary>
        /// Created by Init as a SQLite database for this channel index only when still null, so a
        /// host may assign it before Start. Dispose releases it.
        /// </summary>
        public IDataSource Database;

        /// <summary>
        /// Polled once per loop pass in CheckTimedTasks; when Changed() reports true the channel
        /// reinitialises.
        /// </summary>
        private readonly TimeZoneChanged _timeZone = new TimeZoneChanged();

        /// <summary>
        /// One-slot command mailbox shared between caller threads and the player thread.
        /// RequestCommand replaces the object while holding the current object's CommandLock, and
        /// CheckCommands runs the captured object and calls Complete on it. A second request made
        /// before the next tick replaces the first one.
        /// </summary>
        private ChannelCommand _channelCommand = new ChannelCommand(PlayerCommands.None, new object());
        /// <summary>
        /// Next scheduled advert chosen by time of day. Init and CheckAdvert fill it;
        /// PlayNextContent clears it after playing so the following check requests the next advert
        /// by time.
        /// </summary>
        protected PlayItem CurrentAdvert;
        /// <summary>
        /// Next timed advert, found without moving the timed playlist's index. CheckTimedMessages
        /// clears it after playing so the next tick looks up the following one.
        /// </summary>
        protected PlayItem CurrentTimedAdvert;
        /// <summary>
        /// Set by the playlist loading commands to ask for an immediate advance; CheckPlayback
        /// consumes and clears it in non-daily mode on the next tick.
        /// </summary>
        protected bool NextTrack;
        /// <summary>
        /// PlayingNow is the item Play last made current; PlayingNowParent is the parent item it
        /// belongs to. NowPlaying picks between them, preferring whichever is not a visual.
        /// </summary>
        protected PlayItem PlayingNow = new PlayItem();
        protected PlayItem PlayingNowParent = new PlayItem();
        /// <summary>
        /// CheckPlayback only advances content in the Playing state; any other state just reports
        /// the position. CheckChannelCanStart sets Waiting, and commands switch between Playing and
        /// Paused.
        /// </summary>
        public PlayerState CurrentState = PlayerState.Playing;
        /// <summary>
        /// Counts main loop passes, each roughly one second plus the time spent in Play. When it
        /// reaches Settings.CheckForUpdatesInSeconds an update check starts and the count resets to
        /// 0.
        /// </summary>
        private int _checkForUpdatesCount;
        /// <summary>
        /// Set to true by the update thread when new data was downloaded. CheckForUpdates consumes
        /// it on the player thread by clearing it and calling Init with newUpdateReady true; Init
        /// also clears it on entry.
        /// </summary>
        private bool _checkForUpdatesReady;
        /// <summary>
        /// Countdowns for the logo and track-info overlays. A positive value is decremented once
        /// per playback tick while video is on, and at 0 the overlay is hidden and the counter
        /// parked at -1 so the hide is sent once.
        /// </summary>
        private int _osdOnScreenCounter;
        private int _textOnScreenCounter;
        /// <summary>
        /// Calendar day the channel last initialised for; CheckTimedTasks compares it with today to
        /// trigger a daily Init.
        /// </summary>
        private DateTime _todaysDate;

        /// <summary>
        /// Visual timetables for the primary and secondary screens, created once by Init when the
        /// channel has video and reloaded on every Init.
        /// </summary>
        private TimeTableBase _visualsTimeTablePrimary;
        private TimeTableBase _visualTimeTableSecondary;
        /// <summary>
        /// Off while the playing parent item carries its own video or a visual advert owns the
        /// screen. While off, CheckVideoPlaylist stops advancing primary visuals and both visual
        /// now-playing properties return empty items.
        /// </summary>
        public bool VisualModeOn = true;
        /// <summary>
        /// Advert and branding playlists are recreated on every Init, so after a reload they hold
        /// only the latest database contents.
        /// </summary>
        private Playlist _advertPlaylist;
        private Playlist _timedAdvertPlaylist;
        private Playlist _playerBranding;
        /// <summary>
        /// Library of downloaded tracks for this channel. Jukebox requests and the file-name
        /// commands resolve tracks from it; it is reloaded only when null or when Init runs after a
        /// downloaded update.
        /// </summary>
        private Playlist _playerDownloads;
        private Playlist _playerEventDownloads;
        /// <summary>
        /// User-built preview list behind the Preview property; LoadPreviewPlaylist shuffles it
        /// into the music playlist and the preview save commands store it.
        /// </summary>
        private Playlist _playerPreview;
        private RssFeeds _rssFeeds;
        /// <summary>
        /// Play history shared by reference with the timetable loaders, which may replace it, and
        /// used for collision checks on jukebox requests and for play logging.
        /// </summary>
        public PlayHistory PlayBack;
        public PlaylistIo PlaylistHandler;
        /// <summary>
        /// Receives the list from BuildPlaybackList before each Play reaches the renderer, so the
        /// current, next and pending advert files are cached ahead of use.
        /// </summary>
        private RamDiskFileSystem _ramDiskManager;
        /// <summary>
        /// The player thread runs PlayerProcess; the update thread runs CheckForUpdatesSync and is
        /// aborted and replaced whenever a new check starts.
        /// </summary>
        private Thread _playerThread;
        private Thread _playerUpdateThread;
        /// <summary>
        /// Per-channel configuration; Index identifies the channel in logs, events, file names and
        /// database paths.
        /// </summary>
        public PlayerSettings Settings;

        /// <summary>
        ///     Creates a new player.
        /// </summary>
        /// <param name="settings">configuration required for operations.</param>
        public SharedPlayerChannel(PlayerSettings settings)
        {
            // Only stores the settings; nothing is loaded until Start launches the player thread,
            // which calls Init.
            try
            {
                Settings = settings;
                // ZoneNo mirrors Index from the start.
                Settings.ZoneNo = Settings.Index;

                // Stays true until the finally block of Init clears it.
                Initalising = true;
            }
            catch (Exception exception)
            {
                LogMessage("SharedPlayerChannel " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        #region Status Messages

        /// <summary>
        /// Loaded by Init. While null, NowPlaying returns a placeholder item; Play dereferences it
        /// first, so Play fails and logs before Init has loaded it.
        /// </summary>
        public PlayerInterrupts Interrupts;

        /// <summary>
        ///     OnMessage was called last
        /// </summary>
        public string LastMessage { get; set; }

        /// <summary>
        ///     OnMessage mode was called last.
        /// </summary>
        public LogMode LastMessageMode { get; set; }

        #endregion

        /// <summary>
        /// True from construction until the first Init completes, and again while each later Init
        /// runs.
        /// </summary>
        public bool Initalising { get; private set; } = true;
        /// <summary>
        /// Hour at which a pending stream or timetable resume fires, or -1 for none. The on-hour
        /// commands store the current hour + 1, so at 23:xx the value is 24, which CheckTimedTasks
        /// matches at hour 0. StreamUrlNow stores the current hour so it fires on the next check.
        /// </summary>
        public int NextHour { get; set; } = -1;

        /// <summary>
        /// CheckRssEvent only sends a ticker message in the Request state and then switches to
        /// Playing, so it must be set back to Request before another message is shown.
        /// </summary>
        public RSSState RssState { get; set; } = RSSState.Request;

        /// <summary>
        /// Replaced with a newly loaded timetable on every Init.
        /// </summary>
        public TimeTableBase MusicTimeTable { get; private set; }

        /// <summary>
        /// Every advert once, loaded by Init regardless of daily mode; PlayAdvertByName resolves
        /// names against it.
        /// </summary>
        public Playlist DistinctAdverts { get; set; }
        /// <summary>
        /// Becomes true at the end of the first Init; while false, Init asks the downloader to
        /// restart a second time at its end.
        /// </summary>
        public bool PlayerInitRunFirstTime { get; set; }

        /// <summary>
        /// These pass-through properties return null until Init has created the playlist handler or
        /// timetable.
        /// </summary>
        public List<ProfileItem> UserLists => PlaylistHandler?.UserPlaylists;

        public ZoneJukebox Jukebox { get; private set; }
        public PlayerState StatusId => CurrentState;

        /// <summary>
        /// Fixed tempo labels; a new array is built on every read.
        /// </summary>
        public string[] Tempo => new[] { "High", "Medium", "Low" };
        public List<QueryRecord> Styles { get; set; }
        public List<QueryRecord> Eras { get; set; }
        public List<QueryRecord> BpMs { get; set; }

        public List<PlayItem> PlayListItems => MusicTimeTable?.PlayList?.Items;

        public Profile Events => PlaylistHandler?.PlayerEvents;

        public List<ProfileItem> UserEvents => PlaylistHandler?.PlayerEvents?.Items;

        public List<ProfileItem> Playlists => PlaylistHandler?.UserPlaylists;

        public Profile Profile => MusicTimeTable?.CurrentTimeTable;

        public List<PlayItem> Favorites => PlaylistHandler?.PlayerFavorites;

        public List<PlayItem> Disabled => PlaylistHandler?.PlayerDisabled;

        public List<PlayItem> Skipped => PlaylistHandler?.PlayerSkipped;

        /// <summary>
        /// These read their playlists without null checks, so they throw until Init has created the
        /// history, advert, branding and download playlists.
        /// </summary>
        public List<PlayItem> History => PlayBack.Items;
        public List<PlayItem> Adverts => _advertPlaylist.Items;
        public List<PlayItem> AdvertsTimed => _timedAdvertPlaylist.Items;

        public List<PlayItem> Branding => _playerBranding.Items;

        /// <summary>
        /// Download queues; EventDownloads stays null unless dynamic downloads are enabled.
        /// </summary>
        public List<TrackInfo> Downloads => _playerDownloads?.DownloadItems;

        public List<TrackInfo> EventDownloads => _playerEventDownloads?.DownloadItems;

        public List<PlayItem> Library => _playerDownloads.Items;

        /// <summary>
        /// IsProfile and ProfilePlaying throw until Init has created the timetable.
        /// </summary>
        public ProfileOverrideType IsProfile => MusicTimeTable.OverrideProfile;

        public ProfileItem ProfilePlaying => MusicTimeTable.CurrentTimeSlot;

        /// <summary>
        /// Item lists of the visual timetables, null when the channel has no video.
        /// </summary>
        public List<PlayItem> PrimaryVisuals => _visualsTimeTablePrimary?.PlayList?.Items;
        public List<PlayItem> SecondaryVisuals => _visualTimeTableSecondary?.PlayList?.Items;
        /// <summary>
        /// Set by Play for music sources by peeking the previous playlist track without moving the
        /// play index; reported in StatusBase.
        /// </summary>
        public PlayItemBase PreviousPlaying { get; set; }

        #region Streaming on Demand

        /// <summary>
        /// StreamOnHour, ResumeOnHour and StreamUrl are filled by the stream commands and consumed
        /// by CheckTimedTasks when NextHour is reached.
        /// </summary>
        public bool StreamOnHour { get; set; }

        public bool ResumeOnHour { get; set; }

        public PlayItem StreamUrl { get; set; }

        #endregion

        /// <summary>
        /// Events for the host renderer and user interface. Most are raised with a null sender;
        /// IsPlayerPlaying passes the channel index as sender and returns the renderer's answer.
        /// </summary>
        public event PositionChanged PositionChangedEvent;

        public event IsPlayerPlaying IsPlayerPlayingEvent;

        public event TrackChanged TrackChangedEvent;

        public event SettingsChanged SettingsChangedEvent;

        public event JukeboxRequestsChanged JukeboxRequestsChangedEvent;

        public event PlaylistChanged PlaylistChangedEvent;

        public event PlaylistChanged PlaylistLoadingEvent;

        public event UserPlaylistChanged UserPlaylistChangedEvent;

        public event PlayVisualItem PlayVisualItemEvent;

        public event MediaRatingChanged PlaylistItemChangedEvent;

        public event InterruptChanged InterruptChangedEvent;

        public event UnableToPlayTrack UnableToPlayTrackEvent;

        public event PlayTrack PlayTrackEvent;

        public event ChangePlayState ChangePlayStateEvent;

        public event UserSeekChanged UserSeekChangedEvent;

        public event ToggleVideoWindowChanged ToggleVideoWindowChangedEvent;

        /// <summary>
        /// The channel index is added to the arguments so a host serving several channels can route
        /// the position update.
        /// </summary>
        public void OnPositionChanged(PlayItem mediaItem)
        {
            PositionChangedEvent?.Invoke(null, new PlayItemEventArgs(mediaItem) { Index = Settings.Index });
        }

        public void OnTrackChanged(PlayItemEventArgs e)
        {
            TrackChangedEvent?.Invoke(null, e);
        }

        public void OnToggleVideoWindow(object sender, EventArgs e)
        {
            ToggleVideoWindowChangedEvent?.Invoke(sender, e);
        }

        public void OnSettingsChanged(EventArgs e)
        {
            SettingsChangedEvent?.Invoke(null, e);
        }

        public void OnJukeboxRequestsChanged(EventArgs e)
        {
            JukeboxRequestsChangedEvent?.Invoke(null, e);
        }

        /// <summary>
        /// Restarts the downloader unless it is mid-download so it can fetch files for the new
        /// playlist; this happens even when nobody listens to the event.
        /// </summary>
        public void OnPlaylistChanged(PlaylistEventArgs e)
        {
            if (DownloadPlayer.Downloader != null)
            {
                if (DownloadPlayer.Downloader.DaemonStatus != DownloadDaemonStatus.Downloading)
                    //Update Downloads
                    DownloadPlayer.Downloader.Restart();
            }

            // With no subscriber the method stops here, so the per-track check-in below is only
            // requested when the event has a listener.
            if (PlaylistChangedEvent == null)
                return;

            if (DownloadPlayer.GeneralSettings.CheckInStatusPerTrack)
            {
                DownloadPlayer.Server.RequestCheckIn();
            }

            PlaylistChangedEvent(null, e);
        }

        public void OnPlaylistLoading(PlaylistEventArgs e)
        {
            PlaylistLoadingEvent?.Invoke(null, e);
        }

        protected virtual void OnUserPlaylistChanged(EventArgs e)
        {
            UserPlaylistChangedEvent?.Invoke(null, e);
        }

        public void OnPlayVisualItem(PlayItem mediaItem)
        {
            PlayVisualItemEvent?.Invoke(null, new PlayItemEventArgs(mediaItem));
        }

        /// <summary>
        /// Besides the local event, the global player status is refreshed for this channel.
        /// </summary>
        public void OnPlaylistItemChanged(PlayItem mediaItem)
        {
            PlaylistItemChangedEvent?.Invoke(null, new PlayItemEventArgs(mediaItem));
            PlayerEventHandler.OnPlayerStatus(Settings.Index);
        }

        /// <summary>
        /// Called after a Play gets through its checks. The played file name is looked up among the
        /// interrupt assets, and a match raises InterruptChangedEvent and runs the asset's command
        /// straight away on the current thread through RunCommand, bypassing the command slot.
        /// </summary>
        private void OnPlayItemInterrupt(PlayItem mediaItem)
        {
            if (!Settings.InterruptEnabled)
                return;

            var interrupt = Interrupts?.FindAsset(mediaItem.FileName);

            if (interrupt == null)
                return;

            InterruptChangedEvent?.Invoke(null, new InterruptItemEventArgs(interrupt));
            RunCommand(this, new ChannelCommand(interrupt.CommandId, interrupt.Args()));
            return;
        }

        public void OnUnableToPlayTrack(PlayItem mediaItem)
        {
            UnableToPlayTrackEvent?.Invoke(null, new PlayItemEventArgs(mediaItem));
        }
        
        /// <summary>
        /// Marks the channel Playing before anything else. The finally block raises PlayTrackEvent
        /// even when the item has no end time or the log line fails, so the renderer always
        /// receives the item.
        /// </summary>
        public void OnPlayTrack(PlayItem mediaItem, PlaylistSource playlistSource)
        {
            CurrentState = PlayerState.Playing;

            try
            {
                // EndTimeInSeconds is seconds since DateTime.MinValue; formatting it as a TimeSpan
                // with hh:mm:ss shows only the hour-of-day part, so an item ending at 14:05:30
                // logs "End=14:05:30".
                if (mediaItem.EndTimeInSeconds <= 0) return;
                var time = TimeSpan.FromSeconds(mediaItem.EndTimeInSeconds);

                LogMessage("Start=" + DateTime.Now.ToString("HH:mm:ss") + " End=" + time.ToString(@"hh\:mm\:ss") + " " + mediaItem.Duration + " " + mediaItem.Artist + ", " + mediaItem.Title + ", " + mediaItem.FileName, LogMode.Verbose, SourceThread.Player);
            }

            catch (Exception e)
            {
                LogMessage("PlayerJukebox_MusicZoneRequestEvent " + e, LogMode.Error, SourceThread.Player);
            }
            finally
            {
                PlayTrackEvent?.Invoke(null, new PlayItemEventArgs(mediaItem, playlistSource));
            }
        }

        /// <summary>
        /// Returns false when no renderer is subscribed, which in non-daily mode makes
        /// CheckPlayback request the next content on every tick. With several subscribers, the
        /// language returns the last handler's result.
        /// </summary>
        public bool OnIsPlayerPlaying(PlayItem mediaItem)
        {
            if (IsPlayerPlayingEvent == null)
            {
                return false;
            }

            return IsPlayerPlayingEvent(Settings.Index, new PlayItemEventArgs(mediaItem) { Index = Settings.Index });
        }

        public void OnChangePlayState(PlayerState state)
        {
            ChangePlayStateEvent?.Invoke(null, new PlayStateEventArgs(state));
        }

        public void OnUserSeekChanged(float position)
        {
            UserSeekChangedEvent?.Invoke(null, position);
        }

        #region Core processes

        /// <summary>
        ///     Dispose of the object.
        /// </summary>
        public void Dispose()
        {
            // Standard dispose pattern: stops the threads and releases the database and ram disk,
            // then suppresses finalisation.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Forces a restart of the player.
        /// </summary>
        public void Restart()
        {
            // Stop aborts both threads before Start creates a new player thread, so the new thread
            // begins again with the prerequisite checks and Init.
            Stop();
            Start();
        }

        /// <summary>
        ///     Actually starts the player, played in a new thread.
        /// </summary>
        public void Start()
        {
            // Each call creates a fresh thread named after the channel index; Thread.Sleep(0)
            // yields so it can begin running.
            try
            {
                LogMessage("Start() Channel", LogMode.Information, SourceThread.Player);

                _playerThread = new Thread(PlayerProcess)
                {
                    Name = "Player" + Settings.Index.ToString(),
                    Priority = ThreadPriority.Normal
                };

                _playerThread.Start();
                Thread.Sleep(0);
            }
            catch (Exception exception)
            {
                LogMessage("Start " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        public void Stop()
        {
            try
            {
                // The renderer is told to dispose before the threads are aborted; PlayerProcess
                // catches ThreadAbortException without logging.
                OnChangePlayState(PlayerState.Dispose);
                _playerThread?.Abort();
                _playerUpdateThread?.Abort();
            }
            catch (Exception exception)
            {
                LogMessage("Stop " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        ///     Initialises all the databases that has been changed.
        /// </summary>
        /// <param name="rootDirectory"></param>
        /// <param name="newUpdateReady"></param>
        /// <param name="firstInit"></param>
        protected virtual void Init(string rootDirectory, bool newUpdateReady, bool firstInit)
        {
            // Called at startup, after a downloaded update (newUpdateReady true), at a day or
            // time-zone change and by the Reinit command. Each section has its own try block so
            // one failing source still lets the rest load. Objects created only when null persist
            // across calls, interrupts and the library reload only when null or updated, and the
            // timetable, adverts, branding and dynamic downloads are rebuilt every time.
            Initalising = true;
            // Init consumes any pending update; an update thread that sets the flag again later
            // triggers another Init on a later pass.
            _checkForUpdatesReady = false;

            try
            {
                // The downloader is asked to restart for this channel so it picks up the data
                // about to be loaded.
                DownloadPlayer.Downloader?.RequestRestart(Settings.Index);
                LogMessage("Player Init() ZoneIndex " + Settings.Index.ToString(), LogMode.Information, SourceThread.Player);

                if (Database == null)
                {
                    Database = new SqliteDatabase(Settings.Index, DownloadDatabase.DatabasePathFile(rootDirectory, Settings.Index));
                }

                if (_playerPreview == null)
                {
                    _playerPreview = new Playlist(rootDirectory);
                }

                if (PlayBack == null)
                {
                    PlayBack = new PlayHistory();
                }

                if (_ramDiskManager == null)
                {
                    _ramDiskManager = new RamDiskFileSystem(Settings.Index, DownloadPlayer.GeneralSettings.MediaPath, Settings.RamDiskMediaPath, DownloadPlayer.GeneralSettings.EncryptionEnabled);
                }

                if (PlaylistHandler == null)
                {
                    PlaylistHandler = new PlaylistIo(Settings.Index, rootDirectory);
                }

                // When Check0KDatabase reports true for this channel's database, loading stops
                // here; the finally block below still runs.
                if (DownloadDatabase.Check0KDatabase(DownloadPlayer.GeneralSettings.ApplicationPath, Settings.Index))
                    return; // restart method

                #region Discover

                try
                {
                    if (Jukebox == null)
                    {
                        LogMessage("Loading Discover", LogMode.Information, SourceThread.Player);

                        // Built once with a clone of the downloader settings. The handler is
                        // removed before being added, so repeated subscription can never register
                        // it twice.
                        Jukebox = new ZoneJukebox(rootDirectory, Settings.ZoneId, DownloadPlayer.DownloaderSettings.Clone());
                        Jukebox.MusicZoneRequestEvent -= PlayerJukebox_MusicZoneRequestEvent;
                        Jukebox.MusicZoneRequestEvent += PlayerJukebox_MusicZoneRequestEvent;
                    }
                }
                catch (Exception exception)
                {
                    LogMessage(exception.Message, LogMode.Error, SourceThread.Player);
                }

                #endregion

                #region Interrupts

                try
                {
                    // Interrupt assets reload only on the first run or after a downloaded update.
                    if (Interrupts == null || newUpdateReady)
                    {
                        LogMessage("Loading Interrupts", LogMode.Debug, SourceThread.Player);

                        Interrupts = new PlayerInterrupts(Settings.Index, rootDirectory);
                        Interrupts.Load(Database);

                        LogMessage("Loading Interrupts " + Interrupts.Count, LogMode.Information, SourceThread.Player);
                    }
                }
                catch (Exception exception)
                {
                    LogMessage(exception.Message, LogMode.Error, SourceThread.Player);
                }

                #endregion

                #region Timetable

                try
                {
                    LogMessage("Loading TimeTable", LogMode.Debug, SourceThread.Player);

                    // A new timetable is loaded on every Init; PlayBack goes by reference so the
                    // loader can replace the history object.
                    MusicTimeTable = new TimeTableBase(Settings.Index, rootDirectory, ProfileType.Music);
                    MusicTimeTable.LoadMusic(Settings, DownloadPlayer.GeneralSettings, Database, ProfileOverrideType.Profile, ref PlayBack);

                    // Daily playlists are time-synchronised, so remote pause is switched off for
                    // them.
                    if (MusicTimeTable.PlayList.DailyPlaylist)
                    {
                        // Sync playlists, no pause allowed.
                        Settings.RemotePauseAllowed = false;
                    }

                    LogMessage("TimeTable Playlist " + MusicTimeTable.PlayList.Items.Count, LogMode.Information, SourceThread.Player);
                }
                catch (Exception exception)
                {
                    LogMessage("Loading " + exception.Message, LogMode.Error, SourceThread.Player);
                }

                #endregion

                #region Adverts

                try
                {
                    // Both advert playlists are recreated empty first, so in daily mode they stay
                    // empty and CheckAdvert and CheckTimedAdverts return false on their count
                    // checks.
                    _advertPlaylist = new Playlist(rootDirectory);
                    _timedAdvertPlaylist = new Playlist(rootDirectory);

                    if (!MusicTimeTable.PlayList.DailyPlaylist)
                    {
                        LogMessage("Loading Adverts", LogMode.Debug, SourceThread.Player);

                        _advertPlaylist.LoadAdverts(Settings.Index, Database);
                        // The time of day is passed as seconds since midnight, e.g. 14:30:00
                        // becomes 52200, to find the advert due at or after now.
                        CurrentAdvert = _advertPlaylist.RequestTrackByTime(TimeUtils.FormatToSeconds(DateTime.Now.ToString("HH:mm:ss")));

                        LogMessage("Loading Adverts " + _advertPlaylist.Items.Count, LogMode.Information, SourceThread.Player);

                        foreach (var item in _advertPlaylist.Items)
                        {
                            LogMessage("Normal: " + item.ToPlayBackLog(ProfileType.Adverts), LogMode.Debug, SourceThread.Player);
                        }

                        LogMessage("Loading Timed Adverts", LogMode.Debug, SourceThread.Player);

                        _timedAdvertPlaylist.LoadTimedAdverts(Settings.Index, Database);
                        // The timed advert is located without changing the timed playlist's index.
                        CurrentTimedAdvert = _timedAdvertPlaylist.RequestTimedTrackNoIndexChange(TimeUtils.FormatToSeconds(DateTime.Now.ToString("HH:mm:ss")));

                        LogMessage("Loading Timed Adverts " + _timedAdvertPlaylist.Items.Count, LogMode.Information, SourceThread.Player);

                        foreach (var item in _timedAdvertPlaylist.Items)
                        {
                            LogMessage("Timed: " + item.ToPlayBackLog(ProfileType.Adverts), LogMode.Debug, SourceThread.Player);
                        }
                    }
                    else
                    {
                        LogMessage("Daily playlist mode enabled, not loading advert playlist.", LogMode.Information, SourceThread.Player);
                    }

                    LogMessage("Loading Distinct Adverts", LogMode.Debug, SourceThread.Player);

                    // Loaded in both modes, so PlayAdvertByName works even for daily playlists.
                    DistinctAdverts = new Playlist(rootDirectory);
                    DistinctAdverts.LoadAdvertsDistinct(Settings.Index, Database);

                    LogMessage("Loading Distinct Adverts " + DistinctAdverts.Items.Count, LogMode.Information, SourceThread.Player);
                }
                catch (Exception exception)
                {
                    LogMessage("Loading Adverts " + exception.Message, LogMode.Error, SourceThread.Player);
                }
                #endregion

                #region Playlists

                try
                {
                    // Loads the user playlists and event profiles that the playlist commands
                    // select by name.
                    PlaylistHandler.LoadPlaylists(Database);
                    LogMessage("Loading Playlists ", LogMode.Information, SourceThread.Player);
                }
                catch (Exception exception)
                {
                    LogMessage("Loading Playlists " + exception.Message, LogMode.Error, SourceThread.Player);
                }
                #endregion

                #region Branding

                try
                {
                    LogMessage("Loading Branding", LogMode.Debug, SourceThread.Player);

                    // Branding must be loaded before the video section, which looks up scene
                    // preset files in it.
                    _playerBranding = new Playlist(rootDirectory);
                    _playerBranding.LoadSkins(Settings.Index, Database);

                    LogMessage("Loading Branding " + _playerBranding.Count, LogMode.Information, SourceThread.Player);
                }
                catch (Exception exception)
                {
                    LogMessage("Loading Branding " + exception.Message, LogMode.Error, SourceThread.Player);
                }

                #endregion

                #region Dynamic Downloads

                try
                {
                    // Event tracks are loaded only when dynamic downloads are enabled; otherwise
                    // the field keeps its previous value.
                    if (DownloadPlayer.DownloaderSettings.DynamicDownloads)
                    {
                        LogMessage("Loading Dynamic Downloads", LogMode.Debug, SourceThread.Player);

                        _playerEventDownloads = new Playlist(rootDirectory);
                        _playerEventDownloads.LoadEventTracks(Settings.Index, Database);

                        LogMessage("Loading Dynamic Downloads " + _playerEventDownloads.Count, LogMode.Information, SourceThread.Player);
                    }
                }
                catch (Exception exception)
                {
                    LogMessage("Loading Downloads " + exception.Message, LogMode.Error, SourceThread.Player);
                }

                #endregion

                #region Downloads

                try
                {
                    // The library is reloaded only on first run or after an update because it can
                    // be large and changes only when new downloads arrive.
                    if (_playerDownloads == null || newUpdateReady)
                    {
                        LogMessage("Loading Downloads", LogMode.Debug, SourceThread.Player);

                        _playerDownloads = new Playlist(rootDirectory);
                        _playerDownloads.LoadLibrary(Settings.Index, Database );

                        LogMessage("Loading Downloads " + _playerDownloads.Count, LogMode.Information, SourceThread.Player);
                    }
                }
                catch (Exception exception)
                {
                    LogMessage("Loading Downloads " + exception.Message, LogMode.Error, SourceThread.Player);
                }

                #endregion

                #region Video

                try
                {
                    // get the current day, and begin the playback
                    if (Settings.HasVideo)
                    {
                        LogMessage("Video Mode Enabled", LogMode.Information, SourceThread.Player);

                        // The RSS reader is created once per channel with a clone of the
                        // downloader settings and the licence key.
                        if (_rssFeeds == null)
                        {
                            _rssFeeds = new RssFeeds(Settings.Index, Settings.ZoneId, DownloadPlayer.DownloaderSettings.Clone(), DownloadPlayer.GeneralSettings.LicenceKey);
                        }

                        if (_visualsTimeTablePrimary == null)
                        {
                            _visualsTimeTablePrimary = new TimeTableBase(Settings.Index, rootDirectory, ProfileType.PrimaryVisuals);
                        }

                        if (_visualTimeTableSecondary == null)
                        {
                            _visualTimeTableSecondary = new TimeTableBase(Settings.Index, rootDirectory, ProfileType.SecondaryVisuals);
                        }

                        // Both visual timetables reload on every Init so a new day or update takes
                        // effect.
                        _visualsTimeTablePrimary.Load(Settings, Database);
                        LogMessage("Loading Primary Visuals " + _visualsTimeTablePrimary.PlayList.Count, LogMode.Information, SourceThread.Player);

                        _visualTimeTableSecondary.Load(Settings, Database);
                        LogMessage("Loading Secondary Visuals " + _visualTimeTableSecondary.PlayList.Count, LogMode.Information, SourceThread.Player);

                        if (Settings.LayoutPresetEnabled)
                        {
                            // On startup the preset 1 scene is sent straight to the renderer when
                            // the branding holds it; the empty FileName check skips sending when
                            // the lookup yields no file.
                            var fileScene = FileScenePrefix + Settings.Index.ToString() + FileScenePreset1;

                            var play = _playerBranding.RequestTrackByFileNameNoIndexChange(fileScene);

                            if (!string.IsNullOrEmpty(play.FileName))
                            {
                                // OnPlayTrack is called directly instead of Play, so the scene is
                                // not added to history, logging or now-playing state.
                                OnPlayTrack(play, PlaylistSource.Scenes);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    LogMessage("Loading Video " + exception.Message, LogMode.Error, SourceThread.Player);
                }

                #endregion

                #region Extra Playback setup

                try
                {
                    // Style, era and BPM filters back the library selection; ClearLibrarySelection
                    // and the preview save commands need them loaded.
                    LogMessage("Loading Filters", LogMode.Information, SourceThread.Player);

                    // Scane filters
                    Styles = Database.GetStyles();
                    Eras = Database.GetEras();
                    BpMs = Database.GetBpms();
                }
                catch (Exception e)
                {
                    LogMessage(e.Message, LogMode.Information, SourceThread.Player);
                }

                // On the very first Init the downloader receives a second restart request after
                // everything is loaded.
                if (!PlayerInitRunFirstTime)
                {
                    DownloadPlayer.Downloader?.RequestRestart(Settings.Index);
                }

                #endregion

                LogMessage("Init() Complete.", LogMode.Information, SourceThread.Player);
            }
            catch (Exception exception)
            {
                LogMessage("Init() " + exception.Message, LogMode.Error, SourceThread.Player);
            }
            finally
            {
                // Runs even after the early return or an exception, so Initalising is cleared and
                // listeners hear about the playlist in every case.
                PlayerInitRunFirstTime = true;
                Initalising = false;

                // Raising this also restarts the downloader, as OnPlaylistChanged does on every
                // call.
                OnPlaylistChanged(new PlaylistEventArgs(MusicTimeTable.PlayList.ShortName, MusicTimeTable.PlayList.Items.Count));
            }
        }

        /// <summary>
        ///     Resets the configuration file with the new setting.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void UpdateSetting(string name, object value)
        {
            try
            {
                // The property is found by exact name; an unknown name yields null and nothing
                // changes. No conversion is done, so the value must already have the property's
                // type or SetValue throws and the error is logged.
                var member = typeof(PlayerSettings).GetProperty(name);

                member?.SetValue(Settings, value, null);
            }

            catch (Exception exception)
            {
                LogMessage("Set Player Setting " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        /// Null until both the playlist handler and settings exist; otherwise asks the handler for
        /// this channel's playlists to synchronise.
        /// </summary>
        public List<ZonePlaylist> GetPlaylistsForSync => 
            PlaylistHandler == null || Settings == null ? null : PlaylistHandler.GetPlaylistsForSync(Settings.Index);

        /// <summary>
        /// Builds a new list on each read containing only user playlists not flagged Deleted; null
        /// before Init.
        /// </summary>
        public List<ProfileItem> UserListsLessDeleted
        {
            get
            {
                if (PlaylistHandler == null)
                {
                    return null;
                }

                var results = new List<ProfileItem>();

                foreach (var profile in PlaylistHandler.UserPlaylists)
                {
                    if (!profile.Deleted)
                    {
                        results.Add(profile);
                    }
                }

                return results;
            }
        }

        /// <summary>
        /// Empty string while the timetable or its playlist is missing.
        /// </summary>
        public string PlaylistName => MusicTimeTable?.PlayList == null ? string.Empty : MusicTimeTable.PlaylistName;

        /// <summary>
        /// Zero while the timetable or playlist is missing.
        /// </summary>
        public int PlaylistCount => MusicTimeTable?.PlayList?.Count ?? 0;

        /// <summary>
        /// Snapshot for remote status. It reads NextPlaying, the playlist index and the jukebox
        /// queue without null checks, so it only works after Init has created the timetable and
        /// jukebox.
        /// </summary>
        public ChannelStatus StatusBase => new ChannelStatus
        {
            Name = Settings.ZoneName,
            Index = Settings.Index,
            NowPlaying = PlayingNowParent,
            NextPlaying = NextPlaying,
            PreviousPlaying = PreviousPlaying,
            Playlist = PlaylistName,
            PlayIndex = MusicTimeTable.PlayList.PlayIndex,
            Volume = Settings.MasterVolume,
            RemoteVolumeAllowed = Settings.RemoteVolumeAllowed,
            RemotePauseAllowed = Settings.RemotePauseAllowed,
            PlayState = CurrentState,
            UiMode = Settings.UserInterfaceMode,
            Requests = Jukebox.Requests.Items.Count
    };

        /// <summary>
        /// With no interrupts loaded, or on any error, a placeholder item built from "0" and empty
        /// strings with an empty FileName is returned. While an interrupt is being read, its item
        /// wins.
        /// </summary>
        public PlayItem NowPlaying
        {
            get
            {
                try
                {
                    if (Interrupts == null)
                    {
                        return new PlayItem("0", string.Empty, string.Empty) { FileName = string.Empty };
                    }

                    if (Interrupts.ReadInterrupt == false)
                    {
                        // Otherwise the first non-visual wins: PlayingNow, then the parent, then a
                        // parent flagged IsParent; e.g. a visual advert over a music track reports
                        // the music track.
                        if (PlayingNow.IsVisual == false)
                        {
                            return PlayingNow;
                        }

                        if (PlayingNowParent.IsVisual == false)
                        {
                            return PlayingNowParent;
                        }

                        if (PlayingNowParent.IsParent)
                        {
                            return PlayingNowParent;
                        }

                        return new PlayItem("0", string.Empty, string.Empty) { FileName = string.Empty };
                    }

                    return Interrupts.PlayingInterrupt;
                }
                catch
                {
                    return new PlayItem("0", string.Empty, string.Empty) { FileName = string.Empty };
                }
            }
        }

        /// <summary>
        /// The first jukebox request is reported when the jukebox is enabled and has one; otherwise
        /// the timetable playlist's NextTrack for this channel.
        /// </summary>
        public PlayItem NextPlaying
        {
            get
            {
                var nextPlaying = new PlayItem();

                try
                {
                    // Only if Discover is on and it has requests.

                    if (Jukebox.Requests.Count >= 1 && Jukebox.Enabled)
                    {
                        nextPlaying = Jukebox.Requests.Items[0];
                    }
                    else
                    {
                        nextPlaying = MusicTimeTable.PlayList.NextTrack(Settings.Index);
                    }

                    // An item with an empty FileName is reported as null; after an exception the
                    // empty PlayItem created above is returned instead.
                    if (string.IsNullOrEmpty(nextPlaying.FileName)) return null;

                }
                catch (Exception exception)
                {
                    LogMessage("NextPlaying " + exception.Message, LogMode.Error, SourceThread.Player);
                }

                return nextPlaying;
            }
        }

        /// <summary>
        /// Progress of whatever NowPlaying reports, or 0 when that throws.
        /// </summary>
        public int Progress
        {
            get
            {
                try
                {
                    return NowPlaying.Progress;
                }
                catch
                {
                    return 0;
                }
            }
        }

        public string Position
        {
            get
            {
                try
                {
                    // Position of NowPlaying formatted as a clock string; an empty string is
                    // returned when that fails.
                    return TimeUtils.FormatToHourMinutesSeconds(NowPlaying.PositionInSeconds, false);
                }
                catch
                {
                    return "";
                }
            }
        }

        public int PlayIndex => MusicTimeTable?.PlayList?.PlayIndex ?? 0;

        /// <summary>
        /// The setter writes straight into the preview playlist, so it throws before Init has
        /// created it.
        /// </summary>
        public List<PlayItem> Preview
        {
            get => _playerPreview?.Items;
            set => _playerPreview.Items = value;
        }

        /// <summary>
        /// An empty item while visual mode is off; null when the primary timetable or its playlist
        /// does not exist.
        /// </summary>
        public PlayItem PrimaryVisualNowPlaying
        {
            get
            {
                if (VisualModeOn == false)
                {
                    return new PlayItem();
                }
                return _visualsTimeTablePrimary?.PlayList == null ? null : _visualsTimeTablePrimary.CurrentItem;
            }
        }

        public PlayItem SecondaryVisualNowPlaying
        {
            get
            {
                // Both conditions are evaluated; an empty item is returned when visual mode is off
                // or the secondary playlist is disabled.
                if (VisualModeOn == false | Settings.SecondaryPlaylistEnabled == false)
                {
                    return new PlayItem();
                }
                return _visualTimeTableSecondary?.PlayList == null ? null : _visualTimeTableSecondary.CurrentItem;
            }
        }

        /// <summary>
        /// True when the loaded playlist is a daily, time-synchronised one.
        /// </summary>
        public bool TimedPlaylist => MusicTimeTable?.PlayList?.DailyPlaylist ?? false;

        /// <summary>
        ///     Writes a message to the log and keeps it as the last message; serious messages are also sent as remote notifications.
        /// </summary>
        public void LogMessage(string message, LogMode mode, SourceThread thread)
        {
            // Every message becomes LastMessage, including ones written from command classes
            // through channel.LogMessage.
            try
            {
                LastMessage = message;
                LastMessageMode = mode;

                LogWriter.WriteLine(Settings.Index, message, mode, thread);

                // Modes that compare at or below Warning also go out as a remote notification for
                // this channel.
                if (mode <= LogMode.Warning)
                {
                    PlayerEventHandler.OnRemoteNotification(this, new NotificationEventArgs(Settings.Index, 1, DownloadPlayer.ApplicationName, message));
                }
            }
            catch (Exception exception)
            {
                // Any failure, such as missing settings, is written to the console instead of
                // reaching the caller.
                Console.WriteLine(exception);
            }
        }

        /// <summary>
        /// Handles a batch of jukebox requests for this zone. Nothing is done without requested
        /// tracks, with the jukebox disabled, or outside the allowed days and hours. Each request
        /// either joins Jukebox.Requests or goes to Jukebox.Rejects with a reason, and the finally
        /// block asks remote clients to refresh in every case.
        /// </summary>
        private void PlayerJukebox_MusicZoneRequestEvent(object sender, JukeboxEventArgs e)
        {
            try
            {
                if (e.ZoneRequest?.RequestedTracks == null)
                {
                    return;
                }

                if (!Settings.JukeboxEnabled)
                {
                    return;
                }

                if (!DownloadHelper.DownloadTimeReady(Settings.JukeboxAllowedDays, Settings.JukeboxAllowedHours))
                {
                    return;
                }

                // In daily playlist mode every request is rejected as UserDisabled, with one
                // warning logged per request.
                if (MusicTimeTable.PlayList.DailyPlaylist)
                {
                    foreach (var request in e.ZoneRequest.RequestedTracks)
                    {
                        LogMessage("All Discover request rejected in timed playlist mode.", LogMode.Warning, SourceThread.Player);
                        request.TrackRejectionMessageId = TrackRejectionMessage.UserDisabled;
                        Jukebox.Rejects.Add(request);
                    }

                    return;
                }

                foreach (var request in e.ZoneRequest.RequestedTracks)
                {
                    var rejected = false;
                    var accepted = false;
                    var rejection = TrackRejectionMessage.NotApplicable;

                    // A track already queued is rejected as AlreadyRequested. TrackId is converted
                    // from text, so a non-numeric id throws, the outer catch logs it and the rest
                    // of the batch is skipped.
                    foreach (var queued in Jukebox.Requests.Items)
                    {
                        if (Convert.ToInt32(queued.TrackId) == request.TrackId)
                        {
                            rejected = true;
                            rejection = TrackRejectionMessage.AlreadyRequested;
                            break;
                        }
                    }

                    // The currently playing track and tracks in the playlist's exceptions list are
                    // also rejected; when several checks match, the last one sets the reason.
                    if (request.TrackId == Convert.ToInt32(NowPlaying.TrackId))
                    {
                        rejected = true;
                        rejection = TrackRejectionMessage.CurrentlyPlaying;
                    }

                    if (MusicTimeTable.PlayList.ExceptionsList != null)
                    {
                        foreach (var exceptionId in MusicTimeTable.PlayList.ExceptionsList)
                        {
                            if (exceptionId == request.TrackId.ToString())
                            {
                                rejected = true;
                                rejection = TrackRejectionMessage.UserDisabled;
                            }
                        }
                    }

                    if (rejected)
                    {
                        request.TrackRejectionMessageId = rejection;
                        Jukebox.Rejects.Add(request);
                        continue;
                    }

                    // The request is matched by id against the downloaded library. PlayBack.Add
                    // acts as the collision test, using the request's own history depth; passing
                    // it and having the media file present accepts the track.
                    foreach (var track in _playerDownloads.Items)
                    {
                        if (Convert.ToInt32(track.TrackId) != request.TrackId)
                        {
                            continue;
                        }

                        track.ChannelTrackRequestId = request.ChannelTrackRequestId;

                        if (PlayBack.Add(track, Settings.TrackCollisionDepth, Settings.ArtistCollisionDepth, true, false, false, MusicTimeTable.PlayList.Count, e.ZoneRequest.MaxNumberOfPreviousTracks, out _))
                        {
                            if (File.Exists(track.LongFileName(DownloadPlayer.GeneralSettings.MediaPath, DownloadPlayer.GeneralSettings.EncryptionEnabled)))
                            {
                                rejection = TrackRejectionMessage.NotApplicable;
                                accepted = true;
                                track.TrackRequestStatusId = TrackRequestStatus.RequestRetrieved;
                                Jukebox.Requests.Add(track);
                            }
                            else
                            {
                                rejection = TrackRejectionMessage.MissingFromPlayer;
                            }
                        }
                        else
                        {
                            rejection = TrackRejectionMessage.FailedOnCollision;
                        }
                    }

                    // A request with no library match keeps NotApplicable, which becomes
                    // MissingFromZoneCollection; e.g. a requested id absent from _playerDownloads
                    // is rejected with that reason.
                    if (!accepted)
                    {
                        if (rejection == TrackRejectionMessage.NotApplicable)
                        {
                            rejection = TrackRejectionMessage.MissingFromZoneCollection;
                        }

                        request.TrackRejectionMessageId = rejection;
                        Jukebox.Rejects.Add(request);
                    }
                }
            }
            catch (Exception exception)
            {
                LogMessage("PlayerJukebox_MusicZoneRequestEvent " + exception, LogMode.Error, SourceThread.Player);
            }
            finally
            {
                PlayerEventHandler.OnRemoteRefresh(Settings.Index);
            }
        }

        /// <summary>
        ///     Dispose of the object calls Stop and Dispose on the encapsulated player.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only managed disposal is done: threads stop, then the database and ram disk manager
            // are released.
            if (disposing)
            {
                Stop();

                Database?.Dispose();
                _ramDiskManager?.Dispose();
            }
        }

        #endregion

        #region Process thread

        /// <summary>
        /// Body of the player thread in four phases: wait every 5 s until the database exists, run
        /// Init, wait every second until the channel can start while still executing commands, then
        /// loop until shutdown. Aborting the thread ends it quietly; any other exception that
        /// escapes a loop pass is logged and the loop continues.
        /// </summary>
        private void PlayerProcess()
        {
            try
            {
                while (DownloadPlayer.ModeShutdownApp == false)
                {
                    if (CheckPrerequisites())
                    {
                        break;
                    }

                    Thread.Sleep(5000);
                }

                //timer to check and update the playlist based on the current time
                _todaysDate = DateTime.Now;

                // firstInit is true only for this call.
                Init(DownloadPlayer.GeneralSettings.ApplicationPath, false, true);

                while (DownloadPlayer.ModeShutdownApp == false)
                {
                    if (CheckChannelCanStart())
                    {
                        break;
                    }

                    CheckCommands();
                    Thread.Sleep(1000);
                }

                // Start checking for updates, then log activity

                _checkForUpdatesCount = Settings.CheckForUpdatesInSeconds;
                CurrentState = PlayerState.Playing;

                while (DownloadPlayer.ModeShutdownApp == false)
                {
                    try
                    {
                        CheckForUpdates();

                        // Commands and playback are checked about ten times a second, while
                        // updates, jukebox snapshots and timed tasks run once per pass; Play's own
                        // sleeps stretch each pass.
                        for (var i = 0; i < 10; i++)
                        {
                            Thread.Sleep(100);
                            CheckCommands();
                            CheckPlayback(TimeUtils.FormatToSeconds(DateTime.Now.ToString("HH:mm:ss")));
                        }

                        CheckJukebox();
                        CheckTimedTasks();
                        CheckForTimeSlotChanged();
                    }
                    catch (ThreadAbortException)
                    {
                        //  No logging required.
                        return;
                    }
                    catch (Exception exception)
                    {
                        LogMessage("PlayerProcess " + exception.Message, LogMode.Error, SourceThread.Player);
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exception)
            {
                LogMessage("PlayerProcess " + exception.Message, LogMode.Critical, SourceThread.Player);
            }
        }

        /// <summary>
        /// The counter counts loop passes, so with CheckForUpdatesInSeconds at 300 a check starts
        /// after about 300 passes, or later when Play sleeps lengthen them.
        /// </summary>
        private void CheckForUpdates()
        {
            try
            {
                _checkForUpdatesCount++;

                if (_checkForUpdatesCount >= Settings.CheckForUpdatesInSeconds)
                {
                    _checkForUpdatesCount = 0;
                    // The check runs on its own thread; starting it aborts any check still
                    // running.
                    CheckForUpdatesAsync(false);
                }

                if (_checkForUpdatesReady == false)
                    return;

                // The flag is cleared before Init so only one reinitialisation happens per
                // downloaded update.
                _checkForUpdatesReady = false;

                // Init runs here on the player thread, between playback ticks, rather than on the
                // update thread.
                Init(DownloadPlayer.GeneralSettings.ApplicationPath, true, false);
            }
            catch (Exception exception)
            {
                LogMessage("CheckForUpdates " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        private void CheckForUpdatesAsync(bool force)
        {
            try
            {
                // Only one update thread exists per channel: the previous one is aborted before
                // its replacement starts.
                _playerUpdateThread?.Abort();
                _playerUpdateThread = null;

                _playerUpdateThread = new Thread(CheckForUpdatesSync)
                {
                    Name = "UpdateCheck" + Settings.Index.ToString()
                };

                // force travels as a boxed object through the parameterised thread start and is
                // converted back with Convert.ToBoolean.
                _playerUpdateThread.Start(force);
                Thread.Sleep(0);
            }
            catch (Exception exception)
            {
                LogMessage("CheckForUpdatesAsync " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        /// Runs on the update thread, or directly on the player thread when CheckPrerequisites
        /// finds the database missing. A missing database forces the check. When an update arrives,
        /// the zone details are copied into Settings, the settings are written and announced, and
        /// the ready flag is raised for the player thread.
        /// </summary>
        private void CheckForUpdatesSync(object force)
        {
            try
            {
                LogMessage("Checking for Updates", LogMode.Information, SourceThread.Player);

                var forceCheck = DownloadDatabase.Check0KDatabase(DownloadPlayer.GeneralSettings.ApplicationPath, Settings.Index) || Convert.ToBoolean(force);

                var downloadManager = new DownloadDatabase();

                // Check if downloads are complete
                if (!downloadManager.CheckforUpdate(forceCheck, DownloadPlayer.GeneralSettings.ApplicationPath, Settings, DownloadPlayer.DownloaderSettings, DownloadPlayer.GeneralSettings))
                {
                    // No update means the ready flag is cleared so the player thread does not
                    // reinitialise.
                    LogMessage("Updates completed, no updates found.", LogMode.Information, SourceThread.Player);
                    _checkForUpdatesReady = false;
                    return;
                }

                // Copy incremental update only when player has stopped
                try
                {
                    LogMessage("Update Downloaded", LogMode.Information, SourceThread.Player);

                    //Update with response
                    Settings.LastUpdated = downloadManager.Zone.LastUpdated.ToUniversalTime();
                    Settings.ChannelGroupId = downloadManager.Zone.ChannelGroupId;
                    Settings.ZoneId = downloadManager.Zone.ZoneId;
                    Settings.ZoneName = downloadManager.Zone.ZoneName;
                    Settings.LastDistributionProjectId = downloadManager.Zone.LastDistributionProjectId;
                }
                catch (Exception exception)
                {
                    LogMessage("SaveSettings " + exception.Message, LogMode.Error, SourceThread.Player);
                }

                Settings.Write();
                OnSettingsChanged(EventArgs.Empty);

                _checkForUpdatesReady = true;

                LogMessage("Updates completed.", LogMode.Information, SourceThread.Player);

            }
            catch (Exception exception)
            {
                LogMessage("CheckForUpdatesSync " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        /// timeNowInSeconds is the time of day in seconds, e.g. 14:30:05 is 52205. When not Playing
        /// only the position is reported and nothing advances. A timed advert that starts ends this
        /// tick before music or video are examined.
        /// </summary>
        private void CheckPlayback(int timeNowInSeconds)
        {
            try
            {
                if (CurrentState != PlayerState.Playing)
                {
                    OnPositionChanged(NowPlaying);
                    return;
                }

                if (CheckTimedMessages(timeNowInSeconds))
                {
                    return;
                }

                // In daily mode the timetable decides what belongs at this second; a new item is
                // played only when its start time differs from the current item's. Items with
                // BaseMediaType 2 take the advert path with zero crossfade.
                if (MusicTimeTable.PlayList.DailyPlaylist)
                {
                    var timedTask = MusicTimeTable.Playing(Settings.CrossFade.Duration, timeNowInSeconds);

                    if (timedTask.PlayTimeInSeconds != NowPlaying.PlayTimeInSeconds)
                    {
                        if (timedTask.BaseMediaType == 2)
                        {
                            Play(timedTask, CrossfadeZero, PlaylistSource.Adverts);
                        }
                        else
                        {
                            Play(timedTask, Settings.CrossFade.Duration, PlaylistSource.Music);
                        }
                    }

                    OnIsPlayerPlaying(NowPlaying);
                }
                else
                {
                    // Otherwise content advances when the renderer says nothing is playing or a
                    // command set NextTrack.
                    if (OnIsPlayerPlaying(NowPlaying) == false || NextTrack)
                    {
                        NextTrack = false;
                        PlayNextContent();
                    }
                }

                // Visuals and the track-changed event are refreshed on every playing tick, after
                // any music change.
                CheckVideoPlaylist();

                OnTrackChanged(new PlayItemEventArgs(PlayingNow, MusicTimeTable.PlayList.ShortName, MusicTimeTable.PlayList.Count));
            }
            catch (Exception exception)
            {
                LogMessage("CheckPlayback " + exception.Message, LogMode.Critical, SourceThread.Player);
            }
        }

        /// <summary>
        /// Priority order: a due scheduled advert, then the first jukebox request, then the next
        /// timetable track. A disabled licence is passed on to RequestNextTrack.
        /// </summary>
        private void PlayNextContent()
        {
            try
            {
                if (CheckAdvert())
                {
                    Play(CurrentAdvert, CrossfadeZero, PlaylistSource.Adverts);
                    // Clearing the advert makes CheckAdvert look up the next one by time on the
                    // following advance.
                    CurrentAdvert = null;
                    return;
                }

                if (Jukebox.Requests.Count >= 1)
                {
                    Play(Jukebox.NextPlay(), Settings.CrossFade.Duration, PlaylistSource.Music);
                    return;
                }

                var licenceDisabled = DownloadPlayer.GeneralSettings.LicenceStatus == LicenceStatus.Disabled;
                var nextTrack = MusicTimeTable.PlayList.RequestNextTrack(Settings.Index, DownloadPlayer.GeneralSettings.EncryptionEnabled, licenceDisabled);

                Play(nextTrack, Settings.CrossFade.Duration, PlaylistSource.Music);
            }
            catch (Exception exception)
            {
                LogMessage("PlayNextContent " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        /// Loads a fresh music profile for the given date from the database without touching the
        /// running timetable; returns null when that fails.
        /// </summary>
        public List<ProfileItem> GetTimeSlotForDay(DateTime date)
        {
            try
            {
                var profile = new Profile(Settings.Index, DownloadPlayer.GeneralSettings.ApplicationPath);
                profile.Load(Settings.Index, Database, ProfileType.Music, date);
                return profile.Items;
            }
            catch (Exception exception)
            {
                LogMessage("GetTimeSlotForDay " + exception.Message, LogMode.Error, SourceThread.Player);
                return null;
            }
        }

        /// <summary>
        ///     OnTimed Adverts helper and process started methods.
        /// </summary>
        /// <param name="timeNowInSeconds"></param>
        /// <returns></returns>
        private bool CheckTimedMessages(int timeNowInSeconds)
        {
            try
            {
                // A due timed advert interrupts whatever plays. If it carries video, the secondary
                // visual's current item is cleared; the advert is then cleared so the next tick
                // finds the following one.
                if (CheckTimedAdverts(timeNowInSeconds))
                {
                    Play(CurrentTimedAdvert, CrossfadeInterrupt, PlaylistSource.Adverts);

                    if (CurrentTimedAdvert.HasVideo)
                        _visualTimeTableSecondary.CurrentItem = null;

                    CurrentTimedAdvert = null;
                    return true;
                }

                return false;

            }
            catch (Exception exception)
            {
                LogMessage("CheckTimedMessages " + exception.Message, LogMode.Error, SourceThread.Player);
                return false;
            }
        }

        private void CheckForTimeSlotChanged()
        {
            try
            {
                // Time-slot changes are not checked in SPA mode.
                if (Settings.UserInterfaceMode == UserInterfaceType.SpaMode)
                {
                    return;
                }
                // When the timetable moves to a new time slot, listeners are told the playlist
                // changed, which also restarts the downloader.
                if (MusicTimeTable.CheckTimeSlotChanged(Settings, Database, false, DownloadPlayer.GeneralSettings, ref PlayBack))
                {
                    OnPlaylistChanged(new PlaylistEventArgs(MusicTimeTable.PlayList.ShortName, MusicTimeTable.PlayList.Items.Count));
                }
            }
            catch (Exception exception)
            {
                LogMessage("CheckForTimeSlotChanged " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        private void CheckVideoPlaylist()
        {
            try
            {
                // Only channels with video run the overlay countdowns, the RSS ticker and visual
                // playlists.
                if (Settings.HasVideo == false)
                {
                    return;
                }

                // sets the suface to black if an invalid surface is detected
                CheckVideoSurface();

                // checks the time in seconds of the OSD, signals playlist to display
                CheckArtistTitleOsdEvent(); // OSD

                // checks the time in seconds of the OSD, signals playlist to display
                CheckOsdEvent(); //TOP LEFT (LOGOS/FLAGS)

                // Process the RSS object
                CheckRssEvent();

                // A new primary visual is chosen only when visual mode is on and the current one
                // has finished; the time slot is checked first so the visual comes from the right
                // slot.
                if (VisualModeOn)
                {
                    if (_visualsTimeTablePrimary != null)
                        if (_visualsTimeTablePrimary.IsVisualFinished(Settings))
                        {
                            _visualsTimeTablePrimary.CheckIfTimeSlotChanged(Settings, Database, false);

                            // The parent track's duration is handed to the visual timetable when
                            // preparing the next visual.
                            var nextVisual = _visualsTimeTablePrimary.PrepareNextPlayItem(Settings, DownloadPlayer.GeneralSettings, PlayingNowParent.DurationInSeconds);
                            Play(nextVisual, CrossfadeZero, PlaylistSource.VisualPrimary);
                        }
                }
                // The secondary screen advances the same way, but only when enabled and its
                // current visual has finished.
                if (Settings.SecondaryPlaylistEnabled == false)
                {
                    return;
                }

                if (_visualTimeTableSecondary.IsVisualFinished(Settings) == false)
                {
                    return;
                }

                _visualTimeTableSecondary.CheckIfTimeSlotChanged(Settings, Database, false);

                var next = _visualTimeTableSecondary.PrepareNextPlayItem(Settings, DownloadPlayer.GeneralSettings, PlayingNowParent.DurationInSeconds);
                Play(next, CrossfadeZero, PlaylistSource.VisualSecondary);
            }
            catch (Exception exception)
            {
                LogMessage("CheckVideoPlaylist " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        ///     Check if day has changed, resyncs playlist for new day, also re-inintialises to include any Artist and title changes.
        /// </summary>
        private void CheckTimedTasks()
        {
            try
            {
                // The dates are compared as formatted day, month and year text, so the first pass
                // on a new day reinitialises and records the new day.
                if (DateTime.Now.ToString("dd MMMM yyyy") != _todaysDate.ToString("dd MMMM yyyy"))
                {
                    Init(DownloadPlayer.GeneralSettings.ApplicationPath, false, false);
                    _todaysDate = DateTime.Now;
                }
            }

            catch (Exception exception)
            {
                LogMessage("CheckDailyTasks " + exception.Message, LogMode.Error, SourceThread.Player);
            }

            try
            {
                // A time-zone change reinitialises so that time-of-day schedules use the new local
                // time.
                if (_timeZone.Changed())
                {
                    LogMessage("TimeZone changed", LogMode.Error, SourceThread.Player);
                    Init(DownloadPlayer.GeneralSettings.ApplicationPath, false, false);
                }
            }

            catch (Exception exception)
            {
                LogMessage("CheckForTimeAdjustments " + exception.Message, LogMode.Error, SourceThread.Player);
            }

            // Stream on hour
            try
            {
                if (NextHour >= 0)
                {
                    // && binds tighter than ||: it fires once the hour reaches NextHour, or at
                    // hour 0 when NextHour is 24, e.g. a command at 23:10 fires at 00:00. NextHour
                    // returns to -1 so it fires once.
                    if (DateTime.Now.Hour >= NextHour || NextHour == 24 && DateTime.Now.Hour == 0)
                    {
                        NextHour = -1;

                        if (ResumeOnHour)
                        {
                            ResumeOnHour = false;
                            // The resume goes through the command slot and runs on a later tick,
                            // while the stream plays immediately.
                            RequestCommand(PlayerCommands.ResumeTimetable);
                        }

                        if (StreamOnHour)
                        {
                            StreamOnHour = false;
                            // The stream is played as an advert source, so Play rejects it while a
                            // different stream is already playing and only refreshes timing when
                            // the same stream runs.
                            Play(StreamUrl, Settings.CrossFade.Duration, PlaylistSource.Adverts);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                LogMessage("Stream Program " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }


        /// <summary>
        /// Sets Waiting and reports whether playback can begin: a licence key is needed, the
        /// downloader must exist and have downloaded something, and on Windows an audio renderer
        /// must be set. Each failed check sleeps before returning false, on top of the caller's
        /// one-second pause.
        /// </summary>
        private bool CheckChannelCanStart()
        {
            try
            {
                CurrentState = PlayerState.Waiting;

                if (string.IsNullOrEmpty(DownloadPlayer.GeneralSettings.LicenceKey))
                {
                    LogMessage("LicenseNotFoundException", LogMode.Warning, SourceThread.Player);
                    Thread.Sleep(1000);
                    return false;
                }

                //Have Downloader start, also checks for new playlist, because it restarts.

                if (DownloadPlayer.Downloader == null)
                {
                    Thread.Sleep(1000);
                    return false;
                }

                if (DownloadPlayer.Downloader.TotalDownloaded == 0)
                {
                    Thread.Sleep(1000);
                    return false;
                }

                // Its result is not used; the call only triggers a synchronous update check if the
                // database has gone missing.
                CheckPrerequisites();

                if (DownloadPlayer.Platform == SupportedPlatforms.Windows)
                {
                    if (string.IsNullOrEmpty(Settings.AudioRenderer))
                    {
                        LogMessage("No audio device set", LogMode.Warning, SourceThread.Player);
                        Thread.Sleep(5000);
                        return false;
                    }
                }

                // Start checking for updates, then log activity
                return true;
            }
            catch (Exception exception)
            {
                LogMessage("CheckChannelCanStart " + exception.Message, LogMode.Error, SourceThread.Player);
                return false;
            }
        }

        /// <summary>
        /// True only when the database exists. Otherwise a forced update check runs synchronously
        /// on the calling thread and false makes the caller retry; errors also give false.
        /// </summary>
        private bool CheckPrerequisites()
        {
            try
            {
                if (DownloadDatabase.Check0KDatabase(DownloadPlayer.GeneralSettings.ApplicationPath, Settings.Index))
                {
                    LogMessage("Database not found, Checking for Updates", LogMode.Warning, SourceThread.Player);
                    CheckForUpdatesSync(true);
                }
                else
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                LogMessage("CheckPrerequisites " + exception.Message, LogMode.Error, SourceThread.Player);
            }

            return false;
        }

        /// <summary>
        /// Counts loop passes in Jukebox.SnapshotTimer and submits a status snapshot when it
        /// reaches PushSnapshotInSeconds, then restarts the count. Nothing is counted while the
        /// jukebox is disabled or missing, during SILENCE, or outside the allowed days and hours.
        /// </summary>
        private void CheckJukebox()
        {
            try
            {
                if (!Settings.JukeboxEnabled)
                {
                    return;
                }

                if (Jukebox == null)
                {
                    return;
                }
                // Genre 1 is always the style

                if (NowPlaying.Genre1 == "SILENCE")
                {
                    // Nothing to snapshot
                    return;
                }

                if (!DownloadHelper.DownloadTimeReady(Settings.JukeboxAllowedDays, Settings.JukeboxAllowedHours))
                {
                    return;
                }
                Jukebox.SnapshotTimer++;

                if (Jukebox.SnapshotTimer >= Jukebox.PushSnapshotInSeconds)
                {
                    Jukebox.SnapshotTimer = 0;

                    // The last argument is false here, while Play passes true when a parent track
                    // starts.
                    Jukebox.SubmitSnapshot(Jukebox.CreateSnapshot(
                            Settings.Index,
                            Convert.ToInt32(Settings.ZoneId),
                            Settings.JukeboxSubmitPreviousOnChangeTrack,
                            Settings.JukeboxInteractivity,
                            PlayingNow,
                            MusicTimeTable.PlayList,
                            PlayBack,
                            MusicTimeTable.OverrideProfile,
                            MusicTimeTable.PlaylistName,
                            false));
                }
            }
            catch (Exception exception)
            {
                LogMessage("CheckJukebox " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        ///     CheckCommands looks at the command pipe and removes commands for RunCommand.
        /// </summary>
        private void CheckCommands()
        {
            // The command that runs is the one completed; one it queues runs on a later tick.
            var command = _channelCommand;
            // The lock belongs to the captured object, and RequestCommand takes the current
            // object's lock, so a request arriving while this command runs waits until it
            // finishes. Monitor locks are reentrant, so a command that calls RequestCommand on
            // this thread does not deadlock.
            try
            {
                lock (command.CommandLock)
                {
                    CheckCommandsUnlocked(command);
                }
            }

            catch (Exception exception)
            {
                LogMessage("CheckCommands " + exception, LogMode.Error, SourceThread.Player);
            }
            finally
            {
                // Complete is called on the captured object whether the command ran, was None or
                // threw.
                lock (command.CommandLock)
                {
                    command.Complete();
                }
            }
        }

        private void CheckCommandsUnlocked(ChannelCommand command)
        {
            try
            {
                // None means nothing is queued; any other command is logged with its parameters
                // and dispatched. RunCommand's false result for an unmapped command is ignored.
                if (command.Command == PlayerCommands.None)
                {
                    return;
                }

                LogMessage("Executing " + command.Command + " with parameters " + command.PrintParameters(), LogMode.Information, SourceThread.Player);
                RunCommand(this, command);
            }

            catch (Exception exception)
            {
                LogMessage("PlayerCommand " + exception, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        /// Values become the command's parameters; a call with none gives an empty array. The lock
        /// is the current command's, so the call blocks while the player thread runs that command.
        /// </summary>
        public void RequestCommand(PlayerCommands command, params object[] value)
        {
            try
            {
                lock (_channelCommand.CommandLock)
                {
                    _channelCommand = new ChannelCommand(command, value);
                }
            }
            catch (Exception exception)
            {
                LogMessage("RequestCommand " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        /// Queues a prepared command object in place of whatever is waiting.
        /// </summary>
        public void RequestCommand(ChannelCommand command)
        {
            try
            {
                lock (_channelCommand.CommandLock)
                {
                    _channelCommand = command;
                }
            }
            catch (Exception exception)
            {
                LogMessage("RequestCommand " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        /// Queues an interrupt's command id and its arguments.
        /// </summary>
        public void RequestCommand(InterruptItem interrupt)
        {
            try
            {
                lock (_channelCommand.CommandLock)
                {
                    _channelCommand = new ChannelCommand(interrupt.CommandId, interrupt.Args());
                }
            }
            catch (Exception exception)
            {
                LogMessage("RequestCommand " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        ///     Checks for a new RSS Feed if one exists
        /// </summary>
        private void CheckRssEvent()
        {
            try
            {
                // Only channels with video have a feed reader.
                if (_rssFeeds == null)
                {
                    return;
                }

                // Feed messages take precedence; with no feeds the default ticker message is shown
                // instead, and nothing is shown when that is empty too.
                if (RssState == RSSState.Request)
                {
                    if (_rssFeeds.Feeds.Count >= 1)
                    {
                        //feeds
                        var message = _rssFeeds.Next;

                        if (string.IsNullOrEmpty(message) == false)
                        {
                            RssState = RSSState.Playing;

                            // Process to screen
                            OnPlayVisualItem(new PlayItem(string.Empty, message, PlayItemType.Rss));
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(Settings.DefaultTickerMessage) == false)
                        {
                            RssState = RSSState.Playing;

                            // Process to screen
                            OnPlayVisualItem(new PlayItem(string.Empty, Settings.DefaultTickerMessage,
                                PlayItemType.Rss));
                        }
                    }
                }
            }

            catch (Exception exception)
            {
                LogMessage("CheckRSSEvent " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        ///     Checks OSD for a new logo to display.
        /// </summary>
        private void CheckOsdEvent()
        {
            try
            {
                // A timeout of 0 disables the countdown. With the counter at 3, three ticks later
                // the logo is hidden and the counter parks at -1.
                if (Settings.OsdLogoTimeOut != 0)
                {
                    if (_osdOnScreenCounter > 0)
                    {
                        _osdOnScreenCounter--;

                        if (_osdOnScreenCounter == 0)
                        {
                            _osdOnScreenCounter = -1;
                            OnPlayVisualItem(new PlayItem(PlayItemType.Osd) { IsVisible = false });
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                LogMessage("CheckOSDEvent " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        ///     Check if a new artist/title needs to be updated in the OSD
        /// </summary>
        private void CheckArtistTitleOsdEvent()
        {
            try
            {
                // Same countdown for the artist and title overlay; the hide item is flagged
                // IsParent.
                if (Settings.OsdTrackInfoTimeOut != 0)
                {
                    if (_textOnScreenCounter > 0)
                    {
                        _textOnScreenCounter--;

                        if (_textOnScreenCounter == 0)
                        {
                            _textOnScreenCounter = -1;

                            OnPlayVisualItem(new PlayItem(PlayItemType.TrackInfo) { IsParent = true, IsVisible = false });
                        }
                    }
                }
            }

            catch (Exception exception)
            {
                LogMessage("CheckArtistTitleOSD " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        ///     Checks the visual surface for any issues.
        /// </summary>
        private void CheckVideoSurface()
        {
            try
            {
            }
            catch (Exception exception)
            {
                LogMessage("CheckVideoSurface " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        #endregion

        #region play operations

        /// <summary>
        ///     The main play process method
        /// </summary>
        /// <param name="playRequest">The item to play</param>
        /// <param name="crossFadeInSeconds"></param>
        /// <param name="playlistSource"></param>
        public void Play(PlayItem playRequest, int crossFadeInSeconds, PlaylistSource playlistSource)
        {
            try
            {
                // Reset on every call; interrupt commands set it back to true after Play returns.
                // Play throws here and only logs when Interrupts is not loaded yet.
                Interrupts.InterruptPlaying = false;

                // An item without a file blocks the player thread for 10 s and returns; commands
                // and playback are not checked meanwhile.
                if (string.IsNullOrEmpty(playRequest.FileName))
                {
                    LogMessage("Waiting for content to be downloaded.", LogMode.Warning, SourceThread.Player);
                    Thread.Sleep(10000);
                    return;
                }

                // Disabled tracks are skipped with a remote notification; the caller does not pick
                // a replacement.
                if (PlaylistHandler.IsDisabled(Settings.Index, playRequest))
                {
                    PlayerEventHandler.OnRemoteNotification(this, new NotificationEventArgs(Settings.Index, 1, DownloadPlayer.ApplicationName, "Track is disabled."));
                    LogMessage("Skipping disabled track " + playRequest.Artist + " " + playRequest.Title, LogMode.Warning, SourceThread.Player);
                    return;
                }

                // Set the previous item to avoid using index changing methods
                if (playlistSource == PlaylistSource.Music) //Only music src required for previous
                {
                    // Only music sources update PreviousPlaying, read without moving the play
                    // index.
                    PreviousPlaying = MusicTimeTable.PlayList.RequestPreviousTrackNoIndexChange();
                }

                // Only items backed by a file are parsed, from the media path combined with their
                // server path; camera and URL items skip parsing and the existence check below.
                if (playRequest.FileExits)
                    playRequest.ParseMediaType(Path.Combine(DownloadPlayer.GeneralSettings.MediaPath, playRequest.ServerPath), DownloadPlayer.GeneralSettings.LicenceKey, Settings.ZoneId.ToString(), DownloadPlayer.GeneralSettings.StoreId, playRequest.DurationInSeconds);

                // Stream is live, do nothing
                if (NowPlaying.MediaType == PlayItemType.Streaming && playRequest.MediaType == PlayItemType.Streaming)
                {
                    // Requesting the stream that already runs only restamps the current item's
                    // times and logs it, so the renderer is not restarted.
                    if (NowPlaying.ExtraData == playRequest.ExtraData)
                    {
                        LogMessage("Stream running, updating now playing.", LogMode.Information, SourceThread.Player);
                        // Lets simulate it is the same thing
                        PlayingNow = PrepareRequest(PlayingNow);
                        PlayingNowParent = PlayingNow;
                        UpdatePlayLogging(playRequest, playlistSource);
                        return;
                    }
                }

                // Cancel if adverts because stream will be played
                if (NowPlaying.MediaType == PlayItemType.Streaming && playlistSource == PlaylistSource.Adverts)
                {
                    LogMessage("Advert play requests are not allowed during streamed programs.", LogMode.Warning, SourceThread.Player);
                    return;
                }

                // Without the media path the current item is cleared, so on the next tick
                // NowPlaying reports an empty item.
                if (!Directory.Exists(DownloadPlayer.GeneralSettings.MediaPath))
                {
                    LogMessage("Media Path does not exit, make sure it is mounted.", LogMode.Error, SourceThread.Player);
                    PlayingNow = new PlayItem();
                    return;
                }

                if (playRequest.FileExits)
                {
                    // Checked after parsing because parsing may change the file the item points
                    // to.
                    if (!System.IO.File.Exists(playRequest.LongFileName(DownloadPlayer.GeneralSettings.MediaPath, DownloadPlayer.GeneralSettings.EncryptionEnabled)))
                    {
                        // Check again after parsing media type
                        LogMessage("Track Rejected, does not exist. " + playRequest.FileName, LogMode.Error, SourceThread.Player);
                        PlayingNow = new PlayItem();
                        return;
                    }
                }

                // Start and end times are stamped on the item before it becomes current.
                playRequest = PrepareRequest(playRequest);

                // Web and streaming items are refused while the server reports offline, unless
                // their offline setting allows them; with no server object they are allowed.
                if (Settings.UseWebViewOffline == false)
                {
                    if (playRequest.MediaType == PlayItemType.Web)
                    {
                        if (DownloadPlayer.Server != null)
                        {
                            if (DownloadPlayer.Server.Online == false)
                            {
                                LogMessage("Web content Rejected, player is offline. " + playRequest.FileName, LogMode.Error, SourceThread.Player);
                                return;
                            }
                        }
                    }
                }

                if (Settings.UseStreamOffline == false)
                {
                    if (playRequest.MediaType == PlayItemType.Streaming)
                    {
                        if (DownloadPlayer.Server != null)
                        {
                            if (DownloadPlayer.Server.Online == false)
                            {
                                LogMessage("Streaming content Rejected, player is offline. " + playRequest.FileName, LogMode.Error, SourceThread.Player);
                                return;
                            }
                        }
                    }
                }

                // History and play logging happen before the secondary visual path, so secondary
                // visuals are logged as well.
                UpdatePlayLogging(playRequest, playlistSource);

                // Secondary visuals go straight to the renderer, without a scene, crossfade,
                // now-playing change, caching or interrupt lookup.
                if (playlistSource == PlaylistSource.VisualSecondary)
                {
                    OnPlayTrack(playRequest, playlistSource);
                    return;
                }

                //Pick a scene
                if (Settings.HasVideo)
                {
                    if (playlistSource != PlaylistSource.VisualSecondary)
                    {
                        if (Settings.LayoutPresetEnabled)
                        {
                            // The scene is chosen by content: adverts with audio and video use
                            // preset 2, audio-only music preset 3, visual items preset 1, anything
                            // else keeps the current scene.
                            if (playRequest.IsAdvert && playRequest.HasAudio && playRequest.HasVideo)
                            {
                                var fileScene = FileScenePrefix + Settings.Index.ToString() + FileScenePreset2;
                                var play = _playerBranding.RequestTrackByFileNameNoIndexChange(fileScene);
                                OnPlayTrack(play, PlaylistSource.Scenes);
                            }
                            else if (playRequest.IsAdvert == false && playRequest.HasAudio && playRequest.HasVideo == false)
                            {
                                var fileScene = FileScenePrefix + Settings.Index.ToString() + FileScenePreset3;
                                var play = _playerBranding.RequestTrackByFileNameNoIndexChange(fileScene);
                                OnPlayTrack(play, PlaylistSource.Scenes);
                            }
                            else if (playRequest.IsVisual)
                            {
                                var fileScene = FileScenePrefix + Settings.Index.ToString() + FileScenePreset1;
                                var play = _playerBranding.RequestTrackByFileNameNoIndexChange(fileScene);
                                OnPlayTrack(play, PlaylistSource.Scenes);
                            }
                        }
                    }
                }

                // Non-visual items take their crossfade and cue-out from whether they are adverts:
                // advert source or advert flag gives zero crossfade and the advert cue; music gets
                // the caller's crossfade and the music cue.
                if (playRequest.IsVisual == false)
                {
                    if (playlistSource == PlaylistSource.Adverts | playRequest.IsAdvert)
                    {
                        playRequest.CrossFade = CrossfadeZero;
                        playRequest.CueOut = Settings.CueOutAdvert;

                        LogMessage("Advert now crossfade " + playRequest.CrossFade + " cue out " + playRequest.CueOut, LogMode.Information, SourceThread.Player);
                    }
                    else if (playRequest.IsAdvert == false)
                    {
                        playRequest.CrossFade = crossFadeInSeconds;
                        playRequest.CueOut = Settings.CueOutMusic;

                        LogMessage("Track now crossfade " + playRequest.CrossFade + " cue out " + playRequest.CueOut, LogMode.Information, SourceThread.Player);
                    }

                    // Only parent items replace the current and parent item. A parent with its own
                    // video clears the primary visual and switches visual mode off; a parent
                    // without video turns visual mode back on and starts the next primary visual
                    // through a nested Play if the last one has finished.
                    if (playRequest.IsParent)
                    {
                        //Should not be primary, some other way to differentiate
                        PlayingNow = playRequest;
                        PlayingNowParent = PlayingNow;

                        if (PlayingNow.HasVideo)
                        {
                            if (_visualsTimeTablePrimary != null) _visualsTimeTablePrimary.CurrentItem = new PlayItem();
                        }

                        if (Settings.HasVideo)
                        {
                            if (!PlayingNow.HasVideo)
                            {
                                // Requires new video
                                if (VisualModeOn == false)
                                {
                                    VisualModeOn = true;

                                    if (_visualsTimeTablePrimary != null)
                                        if (_visualsTimeTablePrimary.IsVisualFinished(Settings))
                                        {
                                            _visualsTimeTablePrimary.CheckIfTimeSlotChanged(Settings, Database, false);

                                            var nextVisual = _visualsTimeTablePrimary.PrepareNextPlayItem(Settings, DownloadPlayer.GeneralSettings, PlayingNowParent.DurationInSeconds);
                                            Play(nextVisual, CrossfadeZero, PlaylistSource.VisualPrimary);
                                        }
                                }
                            }
                            else
                            {
                                VisualModeOn = false;
                            }
                        }
                    }
                }
                else
                {
                    // Visual adverts take over the screen: they become current, clear the primary
                    // visual and switch visual mode off. Other visual items only switch visual
                    // mode on and leave the current item alone.
                    if (playlistSource == PlaylistSource.Adverts) //visual adverts
                    {
                        if (playRequest.IsParent)
                            PlayingNowParent = playRequest;

                        //The visual layer (live presenter mode).
                        if (_visualsTimeTablePrimary != null) _visualsTimeTablePrimary.CurrentItem = new PlayItem();

                        PlayingNow = playRequest;
                        VisualModeOn = false;
                    }
                    else
                    {
                        // Important for advert playback
                        VisualModeOn = true;
                    }
                }

                // Cross fade set for next advert or if this one is an advert
                if (CheckAdvertNext(playRequest.DurationInSeconds) || playRequest.IsAdvert)
                {
                    // An advert due within this item's duration changes the fade. E.g. a 210 s
                    // track at 52000 with an advert at 52100: 52100 ≤ 52210, so the track gets
                    // CrossfadeOne and the music cue, while adverts themselves keep zero
                    // crossfade.
                    if (playRequest.IsAdvert == false)
                    {
                        playRequest.CrossFade = CrossfadeOne;
                        playRequest.CueOut = Settings.CueOutMusic;

                        LogMessage("Advert next crossfade " + playRequest.CrossFade + " cue out " + playRequest.CueOut, LogMode.Information, SourceThread.Player);
                    }
                    else
                    {
                        playRequest.CrossFade = CrossfadeZero;
                        playRequest.CueOut = Settings.CueOutAdvert;

                        LogMessage("Advert next crossfade " + playRequest.CrossFade + " cue out " + playRequest.CueOut, LogMode.Information, SourceThread.Player);
                    }
                }

                // The request, current, next and pending advert files are handed to the ram disk
                // cache before the renderer starts the item.
                _ramDiskManager.CacheFiles(BuildPlaybackList(playRequest));

                // Listeners hear the item change, the renderer is told to play, and then a
                // matching interrupt asset may run its command synchronously inside this call.
                OnPlaylistItemChanged(NowPlaying);
                OnPlayTrack(playRequest, playlistSource);
                OnPlayItemInterrupt(playRequest);

                // Track-changed events, per-track check-ins and jukebox snapshots only follow
                // non-visual current items; check-ins and snapshots only for parent items.
                if (NowPlaying.IsVisual == false)
                {
                    OnTrackChanged(new PlayItemEventArgs(NowPlaying));

                    if (playRequest.IsParent && DownloadPlayer.GeneralSettings.CheckInStatusPerTrack)
                    {
                        if (DownloadPlayer.Server != null)
                        {
                            DownloadPlayer.Server.RequestNormalCheckIn();
                        }
                    }

                    if (Settings.JukeboxEnabled && playRequest.IsParent)
                    {
                        if (DownloadHelper.DownloadTimeReady(Settings.JukeboxAllowedDays, Settings.JukeboxAllowedHours))
                        {
                            Jukebox?.SubmitSnapshot(Jukebox.CreateSnapshot(Settings.Index, Convert.ToInt32(Settings.ZoneId),
                                Settings.JukeboxSubmitPreviousOnChangeTrack, Settings.JukeboxInteractivity, PlayingNow, MusicTimeTable.PlayList, PlayBack, MusicTimeTable.OverrideProfile, MusicTimeTable.PlaylistName, true));
                        }
                    }
                }
            }

            catch (Exception exception)
            {
                LogMessage("Play " + exception, LogMode.Error, SourceThread.Player);
            }
            finally
            {
                // Remote clients refresh only for music and advert sources; visual changes only
                // raise the item-changed event.
                if (RemoteRefresh(playlistSource))
                {
                    PlayerEventHandler.OnRemoteRefresh(Settings.Index);
                }

                OnPlaylistItemChanged(NowPlaying);
            }

            // The one-second pause follows a completed Play or a logged exception; the early
            // returns skip it.
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Mutates and returns the same item, or null when stamping fails. StartTimeInSeconds is
        /// whole seconds since DateTime.MinValue and the end adds DurationInSeconds, e.g. a 215 s
        /// track ends 215 later.
        /// </summary>
        private PlayItem PrepareRequest(PlayItem playRequest)
        {
            try
            {
                playRequest.StartTimeInSeconds = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
                playRequest.EndTimeInSeconds = (DateTime.Now.Ticks / TimeSpan.TicksPerSecond) + playRequest.DurationInSeconds;

                playRequest.DateTimePlayed = DateTime.Now;
                playRequest.PlayTime24Hrs = DateTime.Now.ToString("HH:mm:ss");
                // The end clock time adds the seconds of the start time and the Duration text,
                // e.g. 14:00:00 (50400) + 00:03:35 (215) = 50615, formatted as 14:03:35.
                playRequest.EndTime24Hrs = TimeUtils.FormatToHourMinutesSeconds(TimeUtils.FormatToSeconds(playRequest.PlayTime24Hrs) + TimeUtils.FormatToSeconds(playRequest.Duration));

                return playRequest;
            }
            catch (Exception exception)
            {
                LogMessage("PrepareRequest " + exception, LogMode.Error, SourceThread.Player);
                return null;
            }
        }

        private void UpdatePlayLogging(PlayItem playRequest, PlaylistSource playlistSource)
        {
            try
            {
                // Every played item goes into the history with the collision and retention
                // settings, then into the playback log.
                PlayBack.Add(playRequest, Settings.TrackCollisionDepth, Settings.ArtistCollisionDepth, false, true, Settings.FeaturedArtist, MusicTimeTable.PlayList.Count, Settings.PlayHistoryRetension, out _);
                LogMessage(playRequest.ToPlayBackLog(ProfileType.Music), LogMode.Information, SourceThread.Playback);

                // The play log file is written for items that force logging or when any playlist
                // source types are configured. The time field is the seconds of the day in
                // invariant culture, e.g. 14:03:35 gives "50615".
                if (playRequest.ForcePlayLogging || string.IsNullOrEmpty(Settings.PlaylistSourceTypes) == false)
                {
                    PlayLog.ToFile(DownloadPlayer.GeneralSettings.ApplicationPath, Settings.ZoneId, playlistSource, playRequest.TrackId, (Convert.ToInt32(DateTime.Now.TimeOfDay.TotalSeconds)).ToString(CultureInfo.InvariantCulture), Settings.PlaylistSourceTriggers, playRequest.FileName);
                }
            }
            catch (Exception exception)
            {
                LogMessage("UpdatePlayLogging " + exception, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        /// True only for the music and advert sources; visual, scene and other sources do not
        /// refresh remote clients.
        /// </summary>
        private bool RemoteRefresh(PlaylistSource playlistSource)
        {
            switch (playlistSource)
            {
                case PlaylistSource.Music:
                case PlaylistSource.Adverts:
                    return true;
            }

            return false;
        }

        private void ClearLibrarySelection()
        {
            try
            {
                // Styles are deselected while BPM and era entries are all marked selected. The
                // lists come from Init, so a failed filter load makes this throw and log.
                foreach (var style in Styles)
                {
                    style.Selected = false;
                }

                foreach (var bpm in BpMs)
                {
                    bpm.Selected = true;
                }

                foreach (var era in Eras)
                {
                    era.Selected = true;
                }
            }
            catch (Exception exception)
            {
                LogMessage("ClearLibrarySelection " + exception, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        /// Collects the request, current and next items and the pending scheduled and timed adverts
        /// in that order, skipping nulls. The same item can appear twice, e.g. when the request is
        /// already current.
        /// </summary>
        private List<PlayItem> BuildPlaybackList(PlayItem playRequest)
        {
            try
            {
                var playback = new List<PlayItem>();

                if (playRequest != null)
                    playback.Add(playRequest);

                if (NowPlaying != null)
                    playback.Add(NowPlaying);

                if (NextPlaying != null)
                    playback.Add(NextPlaying);

                if (CurrentAdvert != null)
                    playback.Add(CurrentAdvert);

                if (CurrentTimedAdvert != null)
                    playback.Add(CurrentTimedAdvert);


                return playback;
            }
            catch (Exception exception)
            {
                LogMessage("BuildPlaybackList " + exception, LogMode.Error, SourceThread.Player);
                return new List<PlayItem>();
            }
        }

        /// <summary>
        /// Updates the enabled and favorite flags of every item with that exact file name in the
        /// playlist, preview and history, using case-sensitive ordinal comparison, then keeps the
        /// exception lists consistent and reloads them so IsDisabled sees the change.
        /// </summary>
        private void SetRating(string filename, bool enabled, bool favorite, bool skipped)
        {
            try
            {
                // Fix play list item ratings
                foreach (var item in PlayListItems)
                {
                    if (item.FileName.Equals(filename))
                    {
                        item.Enabled = enabled;
                        item.Favorite = favorite;
                    }
                }

                foreach (var item in _playerPreview.Items)
                {
                    if (item.FileName.Equals(filename))
                    {
                        item.Enabled = enabled;
                        item.Favorite = favorite;
                    }
                }

                foreach (var item in PlayBack.Items)
                {
                    if (item.FileName.Equals(filename))
                    {
                        item.Enabled = enabled;
                        item.Favorite = favorite;
                    }
                }

                // Save Exception List
                if (favorite)
                {
                    PlaylistHandler.AppendChannelExceptions(Settings.Index, filename, MusicExceptionType.Favorites);
                    PlaylistHandler.RemoveChannelExceptions(Settings.Index, filename, MusicExceptionType.Exceptions);
                }
                else if (!enabled)
                {
                    PlaylistHandler.RemoveChannelExceptions(Settings.Index, filename, MusicExceptionType.Favorites);
                    PlaylistHandler.AppendChannelExceptions(Settings.Index, filename, MusicExceptionType.Exceptions);
                }

                else
                {
                    PlaylistHandler.RemoveChannelExceptions(Settings.Index, filename, MusicExceptionType.Favorites);
                    PlaylistHandler.RemoveChannelExceptions(Settings.Index, filename, MusicExceptionType.Exceptions);
                }

                // Skipped is recorded on its own and never removed here.
                if (skipped)
                {
                    PlaylistHandler.AppendChannelExceptions(Settings.Index, filename, MusicExceptionType.Skipped);
                }
                // Reload disabled list
                PlaylistHandler.LoadExceptionList(Settings.Index, Database);
            }
            catch (Exception exception)
            {
                LogMessage("CheckRating " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        ///     Checks to see if an advert should be player and returns true or false.
        /// </summary>
        /// <returns>true for an advert is next in the playlist, else false.</returns>
        private bool CheckAdvert()
        {
            // Returns true only when a non-timed scheduled advert is due now and its file exists.
            // With no adverts, or the index past the end, it returns false; timed adverts are left
            // to CheckTimedAdverts.
            try
            {
                if (_advertPlaylist?.Items == null)
                {
                    return false;
                }

                if (_advertPlaylist.Items.Count < 1)
                {
                    return false;
                }

                if (_advertPlaylist.PlayIndex >= _advertPlaylist.Items.Count)
                {
                    return false;
                }

                if (CurrentAdvert == null)
                    CurrentAdvert = _advertPlaylist.RequestTrackByTime(TimeUtils.FormatToSeconds(DateTime.Now.ToString("HH:mm:ss")));

                if (CurrentAdvert == null)
                {
                    return false;
                }

                if (CurrentAdvert.Timed)
                {
                    return false;
                }

                // Only play when advert is playable
                if ((CurrentAdvert.PlayTimeInSeconds <= TimeUtils.FormatToSeconds(DateTime.Now.ToString("HH:mm:ss"))))
                {
                    if (System.IO.File.Exists(CurrentAdvert.LongFileName(DownloadPlayer.GeneralSettings.MediaPath, DownloadPlayer.GeneralSettings.EncryptionEnabled)))
                    {
                        return true;
                    }

                    // A missing file is logged and the next advert by time replaces it, so one
                    // absent file does not block the rest.
                    LogMessage("Advert does not exist " + CurrentAdvert.LongFileName(DownloadPlayer.GeneralSettings.MediaPath, DownloadPlayer.GeneralSettings.EncryptionEnabled), LogMode.Warning, SourceThread.Player);
                    CurrentAdvert = _advertPlaylist.RequestTrackByTime(TimeUtils.FormatToSeconds(DateTime.Now.ToString("HH:mm:ss")));
                }
                return false;
            }

            catch (Exception exception)
            {
                LogMessage("CheckAdvert " + exception.Message, LogMode.Error, SourceThread.Player);
                return false;
            }
        }
        
        /// <summary>
        /// Returns true when the current timed advert's time has been reached and its file exists.
        /// Unlike CheckAdvert, a missing file leaves the advert in place, so it is checked again on
        /// each tick.
        /// </summary>
        private bool CheckTimedAdverts(int timeNowInSeconds)
        {
            try
            {
                if (_timedAdvertPlaylist?.Items == null)
                {
                    return false;
                }

                if (_timedAdvertPlaylist.Items.Count == 0)
                {
                    return false;
                }

                if (_timedAdvertPlaylist.PlayIndex > _timedAdvertPlaylist.Items.Count)
                {
                    return false;
                }

                // Looked up without changing the timed playlist's index; clearing after play makes
                // this fetch the next.
                if (CurrentTimedAdvert == null)
                {
                    CurrentTimedAdvert = _timedAdvertPlaylist.RequestTimedTrackNoIndexChange(TimeUtils.FormatToSeconds(DateTime.Now.ToString("HH:mm:ss")));
                }

                if (CurrentTimedAdvert == null)
                {
                    return false;
                }

                // Play if time is here, if the crossfade is 0
                if (timeNowInSeconds >= CurrentTimedAdvert.PlayTimeInSeconds)
                {
                    if (System.IO.File.Exists(CurrentTimedAdvert.LongFileName(DownloadPlayer.GeneralSettings.MediaPath, DownloadPlayer.GeneralSettings.EncryptionEnabled)))
                    {
                        return true;
                    }
                }
                return false;
            }

            catch (Exception exception)
            {
                LogMessage("CheckTimedAdverts " + exception.Message, LogMode.Error, SourceThread.Player);
                return false;
            }
        }

        /// <summary>
        ///     Checks to see if an advert should be player and returns true or false.
        /// </summary>
        /// <returns>true for an advert is going to play on next track, else false.</returns>
        private bool CheckAdvertNext(int offSetInSeconds)
        {
            try
            {
                if (_advertPlaylist?.Items == null)
                {
                    return false;
                }

                if (_advertPlaylist.Items.Count == 0)
                {
                    return false;
                }

                if (_advertPlaylist.Items.Count < 1)
                {
                    return false;
                }

                if (_advertPlaylist.PlayIndex >= _advertPlaylist.Items.Count)
                {
                    return false;
                }

                PlayItem tempAdvert;

                if (CurrentAdvert == null)
                {
                    tempAdvert = _advertPlaylist.RequestTrackByTimeNoIndexChange(TimeUtils.FormatToSeconds(DateTime.Now.ToString("HH:mm:ss")) + offSetInSeconds);
                }
                else
                {
                    // The current advert is used when its time falls before now + offset;
                    // otherwise the playlist is asked for the advert due at that future time.
                    tempAdvert = CurrentAdvert.PlayTimeInSeconds < TimeUtils.FormatToSeconds(DateTime.Now.ToString("HH:mm:ss")) + offSetInSeconds
                        ? CurrentAdvert :
                        _advertPlaylist.RequestTrackByTimeNoIndexChange(TimeUtils.FormatToSeconds(DateTime.Now.ToString("HH:mm:ss")) + offSetInSeconds);
                }

                if (tempAdvert == null)
                {
                    return false;
                }

                if (tempAdvert.Timed)
                {
                    return false;
                }

                // Only play when advert is playable
                if ((tempAdvert.PlayTimeInSeconds <=
                     TimeUtils.FormatToSeconds(DateTime.Now.ToString("HH:mm:ss")) + offSetInSeconds))
                {
                    // Due in that window and present on disk means an advert follows this item.
                    return File.Exists(tempAdvert.LongFileName(DownloadPlayer.GeneralSettings.MediaPath, DownloadPlayer.GeneralSettings.EncryptionEnabled));
                }

                return false;
            }

            catch (Exception exception)
            {
                LogMessage("CheckAdvertNext " + exception.Message, LogMode.Error, SourceThread.Player);
                return false;
            }
        }
        
        #endregion

        #region Commands

        /// <summary>
        /// Maps each command to the full name of the nested class that runs it. Several commands
        /// share a class: the user playlist commands and RefreshUserLists go to LoadUserPlaylist,
        /// both update commands to CheckForInternetUpdates, and ReturnToTimeTable and
        /// ResumeTimetable to the same class. A command missing here makes RunCommand return false.
        /// </summary>
        public static readonly Hashtable CommandTable = new Hashtable
        {
            { PlayerCommands.StreamOnHour, typeof(StreamUrlOnHour).FullName },
            { PlayerCommands.StreamUrlNow, typeof(StreamUrlNow).FullName },
            { PlayerCommands.ResumeTimeTableOnHour, typeof(ResumeTimeTableOnHour).FullName },
            { PlayerCommands.DiscoverRemoveItem, typeof(DiscoverRemoveItem).FullName },
            { PlayerCommands.DiscoverReorderItem, typeof(DiscoverReorderItem).FullName },
            { PlayerCommands.DiscoverClear, typeof(DiscoverClear).FullName },
            { PlayerCommands.DiscoverPause, typeof(DiscoverPause).FullName },
            { PlayerCommands.DiscoverResume, typeof(DiscoverResume).FullName },
            { PlayerCommands.InterruptTouch, typeof(InterruptTouch).FullName },
            { PlayerCommands.InterruptKeyboard, typeof(InterruptKeyboard).FullName },
            { PlayerCommands.PlayAdvertByName, typeof(PlayAdvertByName).FullName },
            { PlayerCommands.ResyncUserPlaylists, typeof(ResyncUserPlaylists).FullName },
            { PlayerCommands.SaveChannelSettings, typeof(SaveChannelSettings).FullName },
            { PlayerCommands.SaveSettings, typeof(SaveSettings).FullName },

            { PlayerCommands.Next, typeof(PlayNextTrack).FullName },
            { PlayerCommands.Previous, typeof(PlayPreviousTrack).FullName },
            { PlayerCommands.PlayByIndex, typeof(PlayByIndex).FullName },
            { PlayerCommands.PlayByFileName, typeof(PlayByFileName).FullName },
            { PlayerCommands.QueueByFileName, typeof(QueueByFileName).FullName },
            { PlayerCommands.PlayNextByIndex, typeof(PlayNextByIndex).FullName },

            { PlayerCommands.UpdateStop, typeof(UpdateStop).FullName },
            { PlayerCommands.UpdateStart, typeof(UpdateStart).FullName },

            { PlayerCommands.Play, typeof(StatePlay).FullName },
            { PlayerCommands.Pause, typeof(StatePause).FullName },
            { PlayerCommands.Seek, typeof(StateSeek).FullName },

            { PlayerCommands.RatingChange, typeof(RatingChange).FullName },
            { PlayerCommands.LoadPreviewPlaylist, typeof(LoadPreviewPlaylist).FullName },
            { PlayerCommands.Shuffle, typeof(PlaylistShuffle).FullName },
            { PlayerCommands.ShuffleFeatureArtist, typeof(PlaylistFeaturedArtist).FullName },
            { PlayerCommands.ShuffleBpm, typeof(PlaylistShuffleBpm).FullName },
            { PlayerCommands.ReturnToTimeTable, typeof(ReturnToTimeTable).FullName },
            { PlayerCommands.ResumeTimetable, typeof(ReturnToTimeTable).FullName },

            { PlayerCommands.DeleteUserPlaylist, typeof(UserPlaylistDelete).FullName },
            { PlayerCommands.CreateUserPlaylist, typeof(UserPlaylistCreate).FullName },
            { PlayerCommands.SaveAppendPlaylist, typeof(UserPlaylistSave).FullName },
            { PlayerCommands.SaveUserPreviewPlaylist, typeof(UserPlaylistSavePreview).FullName },
            { PlayerCommands.SaveAndPlayUserPreviewPlaylist, typeof(UserPlaylistSavePreviewPlay).FullName },

            { PlayerCommands.PlayUserPlaylist, typeof(LoadUserPlaylist).FullName },
            { PlayerCommands.PlayUserPlaylistNow, typeof(LoadUserPlaylist).FullName },
            { PlayerCommands.PlayUserPlaylistNext, typeof(LoadUserPlaylist).FullName },
            { PlayerCommands.SchedulePlaylist, typeof(ScheduleUserPlaylist).FullName },

            { PlayerCommands.LoadPlaylist, typeof(LoadPlaylist).FullName },

            { PlayerCommands.Reinit, typeof(ReInitialise).FullName },
            { PlayerCommands.CheckForUpdates, typeof(CheckForInternetUpdates).FullName },
            { PlayerCommands.DownloadUpdatesNow, typeof(CheckForInternetUpdates).FullName },
            { PlayerCommands.RefreshUserLists, typeof(LoadUserPlaylist).FullName },
            { PlayerCommands.ReloadChannelSettingsFromDisk, typeof(LoadChannelSettingsFromDisk).FullName },

            { PlayerCommands.SetAudioCard, typeof(SaveAudioVideo).FullName },

            { PlayerCommands.InterruptCameraPlayByFileName, typeof(InterruptCameraPlayFile).FullName },
            { PlayerCommands.InterruptCamera, typeof(InterruptCamera).FullName },
            { PlayerCommands.InterruptPlayByFileName, typeof(InterruptPlayFile).FullName },
            { PlayerCommands.InterruptLoadPlaylist, typeof(InterruptLoadPlaylist).FullName },
            { PlayerCommands.PlayUrl, typeof(PlayUrl).FullName },
        };

        /// <summary>
        /// Run the action on the channel, if the command was found.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static bool RunCommand(SharedPlayerChannel channel, ChannelCommand action)
        {
            // Creates a new instance of the mapped class for every run. Type.GetType can resolve
            // these names because the nested types live in this assembly. The command's own result
            // is ignored and true is returned once it ran; errors are logged under index 0.
            try
            {
                if (CommandTable.ContainsKey(action.Command) == false) return false;

                var typeName = CommandTable[action.Command] ?? string.Empty;

                var command = (ICommand)Activator.CreateInstance(Type.GetType(typeName.ToString()));
                command.Run(channel, action);

                return true;
            }

            catch (Exception exception)
            {
                LogWriter.WriteLine(0, "Run " + exception, LogMode.Error, SourceThread.Player);
                return false;
            }
        }

        public class DiscoverReorderItem : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Both positions default to -1 when missing, and any negative value rejects
                    // the reorder.
                    var sourcePosition = command.GetParameter(0, -1);
                    var targetPosition = command.GetParameter(1, -1);

                    if (sourcePosition < 0 || targetPosition < 0)
                    {
                        channel.LogMessage("Reordering Discover Item, Invalid Index(es).", LogMode.Warning, SourceThread.Player);
                        return false;
                    }

                    channel.LogMessage($"Reordering Discover Item from position {sourcePosition} to {targetPosition}", LogMode.Information, SourceThread.Player);
                    // NowPlaying is passed so the jukebox can use the current track while it
                    // reorders.
                    channel.Jukebox.ReorderRequest(sourcePosition, targetPosition, channel.NowPlaying); //Send in meta data in memory while the request is created... dirty method, but faster.
                    PlayerEventHandler.OnRemoteRefresh(channel.Settings.Index);
                    PlayerEventHandler.OnPlayerStatus(channel.Settings.Index);
                    return true;
                }

                catch (Exception exception)
                {
                    channel.LogMessage("DiscoverReorderItem " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class LoadPlaylist : ICommand
        {
            /// <summary>
            /// Parameters: 0 profile or name, 1 play next (default true), 2 reshuffle when complete
            /// (default true), 4 resume type (default Day), 5 resume time (default 23:59:59), 6
            /// scheduled flag.
            /// </summary>
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    var nextPlay = new ProfileItem();
                    // If parameter 0 cannot be read as a ProfileItem, it is treated as a name and
                    // looked up among the event profiles.
                    try
                    {
                        // When Publisher is set to no time slots, the object is passed directly to the player.
                        nextPlay = command.GetParameter(0, new ProfileItem());
                    }
                    catch
                    {
                        // Web interface
                        nextPlay = channel.PlaylistHandler.PlayerEvents.SelectProfileByName(command.GetParameter(0, ""));
                    }

                    var playNext = command.GetParameter(1, true);
                    var reShuffleWhenComplete = command.GetParameter(2, true);
                    var playerUser = PlayerUser.RemoteUser;

                    // The resume type is parsed case-insensitively; an unknown name throws and the
                    // command logs and returns false.
                    var resumeProfileType = (ProfileResumeType)Enum.Parse(typeof(ProfileResumeType), command.GetParameter(4, ProfileResumeType.Day.ToString()), true);
                    var resumeProfileTime = command.GetParameter(5, "23:59:59");
                    var scheduledPlaylist = command.GetParameter(6, false);

                    // Temp Fix 
                    if (nextPlay.ProfileTypeId == ProfileType.Events & nextPlay.ProfileId == 0)
                    {
                        nextPlay = channel.PlaylistHandler.PlayerEvents.SelectProfileByName(nextPlay.PlaylistName);
                    }

                    channel.MusicTimeTable.LoadPlaylist(nextPlay, reShuffleWhenComplete, channel.Settings,
                        channel.Database, ref channel.PlayBack, DownloadPlayer.GeneralSettings, resumeProfileType, resumeProfileTime, scheduledPlaylist);

                    //perform next when done
                    channel.NextTrack = playNext;
                    channel.LogMessage("LoadPlaylist " + nextPlay.PlaylistName + " by user " + playerUser + " " + channel.MusicTimeTable.PlayList.TotalCount, LogMode.Information, SourceThread.Player);

                    // Playlist changed event request
                    channel.OnPlaylistChanged(new PlaylistEventArgs(channel.MusicTimeTable.PlayList.ShortName, channel.MusicTimeTable.PlayList.Items.Count));
                    channel.OnPlaylistItemChanged(channel.NowPlaying);
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("LoadPlaylist " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class LoadUserPlaylist : ICommand
        {
            /// <summary>
            /// Same flow as LoadPlaylist but for user playlists by name, with the resume parameters
            /// at indexes 3 to 5. An empty name is refused before anything changes.
            /// </summary>
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    var playlistName = command.GetParameter(0, string.Empty);

                    if (string.IsNullOrEmpty(playlistName))
                    {
                        channel.LogMessage("LoadUserPlayllist, request playlist is empty.", LogMode.Warning, SourceThread.Player);
                        return false;
                    }

                    var nextPlay = channel.PlaylistHandler.SelectUserPlaylistByName(playlistName);
                    var playNext = command.GetParameter(1, true);
                    var reShuffleWhenComplete = command.GetParameter(2, true);

                    var resumeProfileType = (ProfileResumeType)Enum.Parse(typeof(ProfileResumeType), command.GetParameter(3, ProfileResumeType.Day.ToString()), true);
                    var resumeProfileTime = command.GetParameter(4, "23:59:59");
                    var scheduledPlaylist = command.GetParameter(5, false);

                    channel.MusicTimeTable.LoadPlaylist(nextPlay, reShuffleWhenComplete, channel.Settings, channel.Database, ref channel.PlayBack,
                        DownloadPlayer.GeneralSettings, resumeProfileType, resumeProfileTime, scheduledPlaylist);

                    //perform next when done
                    channel.NextTrack = playNext;

                     channel.OnPlaylistChanged(new PlaylistEventArgs(channel.MusicTimeTable.PlayList.ShortName, channel.MusicTimeTable.PlayList.Items.Count));
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("LoadUserPlaylist " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class ScheduleUserPlaylist : ICommand
        {
            /// <summary>
            /// Adds an event playlist to today's timetable and loads it. Parameter 7 is the start
            /// time, parsed as today's date with that time (default now), and parameter 5 the
            /// resume time. Unlike LoadPlaylist it does not set NextTrack.
            /// </summary>
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // The name is that of an event playlist, looked up below.
                    var profile = new ProfileItem { ProfileTypeId = ProfileType.Events };

                    var playlist = command.GetParameter(0, "");
                    profile.PlaylistName = playlist;
                    var playNext = command.GetParameter(1, true);
                    var reShuffleWhenComplete = command.GetParameter(2, true);
                    var playerUser = PlayerUser.RemoteUser;

                    var resumeProfileType = (ProfileResumeType)Enum.Parse(typeof(ProfileResumeType), command.GetParameter(4, ProfileResumeType.Day.ToString()), true);
                    var resumeProfileTime = command.GetParameter(5, "23:59:59");
                    var scheduledPlaylist = command.GetParameter(6, false);

                    profile.StartTime = DateTime.Parse(command.GetParameter(7, DateTime.Now.ToString("HH:mm:ss")));
                    profile.StartDate = DateTime.Now;
                    profile.Shuffle = command.GetParameter(2, true);
                    profile.ResumeProfileTime = DateTime.Parse(command.GetParameter(5, "23:59:59"));

                    // Temp fix
                    if (profile.ProfileTypeId == ProfileType.Events)
                    {
                        if (profile.ProfileId == 0)
                        {
                            // An unknown event name throws, which is logged, and false is returned
                            // before the timetable changes.
                            profile = channel.Events.SelectProfileByName(profile.PlaylistName) ?? throw new ArgumentException("no event playlist " + playlist);
                        }
                    }

                    channel.MusicTimeTable.CurrentTimeTable.Add(profile);

                    channel.MusicTimeTable.LoadPlaylist(profile, reShuffleWhenComplete, channel.Settings, channel.Database, ref channel.PlayBack,
                        DownloadPlayer.GeneralSettings, resumeProfileType, resumeProfileTime, scheduledPlaylist);

                    channel.LogMessage("LoadPlaylist " + profile.PlaylistName + " by user " + playerUser + " " + channel.MusicTimeTable.PlayList.TotalCount, LogMode.Information, SourceThread.Player);

                    // Playlist changed event request
                    channel.OnPlaylistChanged(new PlaylistEventArgs(channel.MusicTimeTable.PlayList.ShortName, channel.MusicTimeTable.PlayList.Items.Count));
                    channel.OnPlaylistItemChanged(channel.NowPlaying);
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("ScheduleUserPlaylist " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        /// <summary>
        /// Runs nothing and reports success.
        /// </summary>
        public class RunPlayerCommand : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                return true;
            }
        }

        public class ReturnToTimeTable : ICommand
        {
            /// <summary>
            /// Leaves any user or event override, forces the time-slot check and, unless parameter
            /// 0 is false, plays the next timetable track at once.
            /// </summary>
            public bool Run(SharedPlayerChannel channel, ChannelCommand channelCommand)
            {
                try
                {
                    var playNext = channelCommand.GetParameter(0, true);

                    channel.MusicTimeTable.OverrideProfile = ProfileOverrideType.Profile;
                    channel.MusicTimeTable.CheckIfTimeSlotChanged(channel.Settings, channel.Database, true, DownloadPlayer.GeneralSettings, ref channel.PlayBack);

                    if (playNext)
                    {
                        var item = channel.MusicTimeTable.PlayList.RequestNextTrack(channel.Settings.Index, DownloadPlayer.GeneralSettings.EncryptionEnabled);
                        channel.Play(item, CrossfadeInterrupt, PlaylistSource.Music);
                    }

                    channel.OnPlaylistChanged(new PlaylistEventArgs(channel.MusicTimeTable.PlayList.ShortName, channel.MusicTimeTable.PlayList.Items.Count));
                    channel.OnPlaylistItemChanged(channel.NowPlaying);
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("ReturnToTimeTable " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class StreamUrlOnHour : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // The URL comes from parameter 0, falling back to the channel's configured
                    // streaming URL; with neither the command fails.
                    var stream = command.GetParameter(0, channel.Settings.StreamingUrl);

                    if (string.IsNullOrEmpty(stream))
                    {
                        if (!string.IsNullOrEmpty(channel.Settings.StreamingUrl))
                        {
                            channel.LogMessage("StreamOnHour no url found, using StreamingUrl from settings.", LogMode.Warning, SourceThread.Player);
                            stream = channel.Settings.StreamingUrl;
                        }
                        else
                        {
                            channel.LogMessage("StreamOnHour no url found, aborting.", LogMode.Warning, SourceThread.Player);
                            return false;
                        }
                    }

                    // The stream is represented by temp/stream.isl under the media path, passed
                    // the URL through FileSystem.Touch, so Play's file checks find a real file.
                    var tempDir = Path.Combine(DownloadPlayer.GeneralSettings.MediaPath, "temp");
                    var streamFile = Path.Combine(DownloadPlayer.GeneralSettings.MediaPath, "temp", "stream.isl");

                    FileSystem.CreateDirectory(tempDir, false);
                    FileSystem.Touch(streamFile, stream);

                    // CheckTimedTasks fires when DateTime.Now.Hour >= NextHour, or at hour 0 for 24.
                    channel.NextHour = DateTime.Now.Hour + 1;
                    channel.StreamOnHour = true;
                    channel.ResumeOnHour = false;

                    // A four-hour (14400 s) parent item with audio and no visual, titled after the
                    // URL's file name.
                    channel.StreamUrl = new PlayItem(string.Empty, stream, PlayItemType.Streaming)
                    {
                        Artist = "Streaming [Live]",
                        Title = Path.GetFileNameWithoutExtension(stream),
                        IsParent = true,
                        DurationInSeconds = 14400,
                        FileName = @"stream.isl",
                        ServerPath = "temp",
                        HasAudio = true,
                        IsVisual = false,
                    };

                    channel.LogMessage("StreamUrlOnHour " + stream + " @ " + channel.NextHour, LogMode.Information, SourceThread.Player);
                    return true;
                }

                catch (Exception exception)
                {
                    channel.LogMessage("StreamUrlOnHour " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class ResumeTimeTableOnHour : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand channelCommand)
            {
                try
                {
                    // At the next full hour CheckTimedTasks queues ResumeTimetable; any pending
                    // stream is cancelled.
                    channel.NextHour = DateTime.Now.Hour + 1;
                    channel.ResumeOnHour = true;
                    channel.StreamOnHour = false;

                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("ResumeTimeTableOnHour " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class DiscoverRemoveItem : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Only the -1 default is rejected; other values go to the jukebox as they are,
                    // together with NowPlaying.
                    var index = command.GetParameter(0, -1);

                    if (index == -1)
                    {
                        channel.LogMessage("Removing Discover Item, Invalid Index.", LogMode.Warning, SourceThread.Player);
                        return false;
                    }

                    channel.LogMessage("Removing Discover Item " + index, LogMode.Information, SourceThread.Player);
                    channel.Jukebox.RemoveRequest(index, channel.NowPlaying); //Send in meta data in memory while the request is created... dirty method, but faster.
                    PlayerEventHandler.OnRemoteRefresh(channel.Settings.Index);
                    PlayerEventHandler.OnPlayerStatus(channel.Settings.Index);
                    return true;
                }

                catch (Exception exception)
                {
                    channel.LogMessage("DiscoverRemoveItem " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class DiscoverClear : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Empties the queue and refreshes remote clients and player status.
                    channel.Jukebox.ClearRequests();
                    PlayerEventHandler.OnRemoteRefresh(channel.Settings.Index);
                    PlayerEventHandler.OnPlayerStatus(channel.Settings.Index);

                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("DiscoverClear " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class DiscoverPause : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // NextPlaying checks this flag before offering the first request.
                    channel.Jukebox.Enabled = false;
                    PlayerEventHandler.OnRemoteRefresh(channel.Settings.Index);

                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("DiscoverPause " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class DiscoverResume : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    channel.Jukebox.Enabled = true;
                    PlayerEventHandler.OnRemoteRefresh(channel.Settings.Index);

                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("DiscoverResume " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class InterruptTouch : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Touches are ignored while an interrupt plays; InterruptPlaying is reset by
                    // the next Play call.
                    if (channel.Interrupts.InterruptPlaying)
                    {
                        channel.LogMessage("Interrupt Ignored, content playing", LogMode.Verbose, SourceThread.Player);
                        return false;
                    }

                    var touch = command.GetParameter(0, TouchEvents.Nop);

                    if (touch == TouchEvents.Nop)
                        return false;

                    // The touch event's name is the lookup key; a match queues its command for a
                    // later tick, and true is returned even when nothing matched.
                    var result = channel.Interrupts.Find(touch.ToString());

                    if (result != null)
                        channel.RequestCommand(result.Command());

                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("InterruptTouch " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class InterruptKeyboard : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // The parameter is matched against the interrupt assets; a match is queued for
                    // a later tick.
                    var filename = command.GetParameter(0, string.Empty);

                    var result = channel.Interrupts.Find(filename);

                    if (result == null)
                        return false;

                    channel.LogMessage("Interrupt request item " + result, LogMode.Information, SourceThread.Player);
                    channel.RequestCommand(result);
                    return true;

                }
                catch (Exception exception)
                {
                    channel.LogMessage("InterruptKeyboard " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class PlayAdvertByName : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    var fileName = command.GetParameter(0, string.Empty);

                    if (string.IsNullOrEmpty(fileName))
                    {
                        channel.LogMessage("PlayAdvertByName, request is empty.", LogMode.Warning, SourceThread.Player);
                        return false;
                    }

                    // Looked up among the distinct adverts without moving an index. Play replaces
                    // the interrupt crossfade with zero because the source is Adverts.
                    var item = channel.DistinctAdverts.RequestTrackByFileNameNoIndexChange(fileName);
                    channel.Play(item, CrossfadeInterrupt, PlaylistSource.Adverts);
                    return true;

                }
                catch (Exception exception)
                {
                    channel.LogMessage("PlayAdvertByName " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class ResyncUserPlaylists : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Parameter 0 must be a list of zone playlists; null skips the
                    // synchronisation, but both change events still fire.
                    var result = (List<ZonePlaylist>)command.Params[0];

                    if (result != null)
                    {
                        channel.PlaylistHandler.SynchronisePlaylists(channel.Settings.Index, channel.Database, result);
                    }

                    channel.OnUserPlaylistChanged(EventArgs.Empty);
                    channel.OnPlaylistChanged(new PlaylistEventArgs(channel.MusicTimeTable.PlayList.ShortName,
                        channel.MusicTimeTable.PlayList.Items.Count));
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("ResyncUserPlaylists " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class SaveChannelSettings : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Parameter 0 must be ChannelSettings; it is applied to the live settings and
                    // written at once.
                    var updated = (ChannelSettings) command.Params[0];
                    channel.Settings.Update(updated);
                    channel.Settings.Write();
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("SaveChannelSettings " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class SaveSettings : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    channel.Settings.Write();
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("SaveSettings " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class PlayNextTrack : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Follows the same priority as automatic advancing, so a due advert or a
                    // jukebox request plays before the next timetable track.
                    channel.PlayNextContent();
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("PlayNextTrack " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class PlayPreviousTrack : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    channel.LogMessage("Previous", LogMode.Information, SourceThread.Player);
                    // Moves the playlist index back before playing, unlike the peek Play uses for
                    // PreviousPlaying.
                    var prevItem = channel.MusicTimeTable.PlayList.RequestPreviousTrack();
                    channel.Play(prevItem, channel.Settings.CrossFade.Duration, PlaylistSource.Music);
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("PlayPreviousTrack " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class PlayByIndex : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Index minus one is stored as the override so RequestNextTrack lands on it;
                    // e.g. 5 stores 4.
                    var index = Convert.ToInt32(command.Params[0]);

                    channel.MusicTimeTable.PlayList.OverrideIndex = (index - 1);
                    channel.LogMessage("Play by Index " + index, LogMode.Information, SourceThread.Player);
                    var nextItem = channel.MusicTimeTable.PlayList.RequestNextTrack(channel.Settings.Index, DownloadPlayer.GeneralSettings.EncryptionEnabled);
                    channel.Play(nextItem, channel.Settings.CrossFade.Duration, PlaylistSource.Music);
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("PlayByIndex " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class PlayByPlayItem : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Parameter 0 must be a PlayItem. The play index is set after Play so the
                    // following automatic advance continues from this item's position.
                    var item = (PlayItem)command.Params[0];
                    channel.LogMessage("Playing " + item.TrackId, LogMode.Information, SourceThread.Player);
                    channel.Play(item, channel.Settings.CrossFade.Duration, PlaylistSource.Music);

                    // Set playindex to allow the next track to play
                    channel.MusicTimeTable.PlayList.PlayIndex = item.Index;

                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("PlayByPlayItem " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class PlayByFileName : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Resolved from the downloaded library by file name.
                    var fileName = (string)command.Params[0];

                    var item = channel._playerDownloads.RequestTrackByFileNameNoIndexChange(fileName);

                    // Resume playback if paused on the requested file
                    if (channel.CurrentState == PlayerState.Paused && channel.NowPlaying.FileName == fileName)
                    {
                        channel.CurrentState = PlayerState.Playing;
                        channel.OnChangePlayState(PlayerState.Playing);
                        return false;
                    }

                    channel.LogMessage("Playing " + item.Artist + " " + item.Title, LogMode.Information, SourceThread.Player);
                    // Played as an advert source, so it gets zero crossfade and the advert
                    // cue-out, and is refused while a stream plays.
                    channel.Play(item, channel.Settings.CrossFade.Duration, PlaylistSource.Adverts);
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("PlayByFileName " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class QueueByFileName : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    var fileName = (string)command.Params[0];

                    var item = channel._playerDownloads.RequestTrackByFileNameNoIndexChange(fileName);

                    // Duplicates are refused; otherwise the track is queued with NowPlaying and
                    // remote clients are refreshed.
                    if (channel.Jukebox.Requests.Exists(item))
                    {
                        channel.LogMessage("Request " + item.Artist + " " + item.Title + " rejected, already exists.", LogMode.Warning, SourceThread.Player);
                        return false;
                    }

                    channel.LogMessage("Queue " + item.Artist + " " + item.Title, LogMode.Information, SourceThread.Player);
                    channel.Jukebox.Requests.Add(item, channel.NowPlaying);
                    PlayerEventHandler.OnRemoteRefresh(channel.Settings.Index);
                    PlayerEventHandler.OnPlayerStatus(channel.Settings.Index);
                    return true;   //Send in meta data in memory while the request is created... dirty method, but faster.
                }
                catch (Exception exception)
                {
                    channel.LogMessage("QueueByFileName " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class PlayNextByIndex : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Only the override index changes, so the chosen track plays on the next
                    // automatic advance, e.g. 3 stores 2.
                    var index = Convert.ToInt32(command.Params[0]);

                    channel.LogMessage("Next Play Index " + index, LogMode.Information, SourceThread.Player);
                    channel.MusicTimeTable.PlayList.OverrideIndex = (index - 1);
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("PlayNextByIndex " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class UpdateStop : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // The renderer is paused before the state changes, so CheckPlayback stops
                    // advancing until UpdateStart.
                    channel.LogMessage("Update Running, Stopping Player", LogMode.Information, SourceThread.Player);
                    channel.OnChangePlayState(PlayerState.Paused);
                    channel.CurrentState = PlayerState.Paused;
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("UpdateStart " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class UpdateStart : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Clearing the current item means the next playback tick evaluates from an
                    // empty item.
                    channel.PlayingNow = new PlayItem();
                    channel.OnChangePlayState(PlayerState.Playing);
                    channel.CurrentState = PlayerState.Playing;

                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("UpdateStart " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class StatePlay : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Sets Playing regardless of the current state.
                    channel.CurrentState = PlayerState.Playing;
                    channel.OnChangePlayState(PlayerState.Playing);
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("StatePlay " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class StatePause : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Toggles only between Paused and Playing; Waiting and Dispose are left
                    // untouched but still report success.
                    switch (channel.CurrentState)
                    {
                        case PlayerState.Paused:
                            channel.LogMessage("Play", LogMode.Information, SourceThread.Player);
                            channel.CurrentState = PlayerState.Playing;
                            channel.OnChangePlayState(PlayerState.Playing);
                            break;

                        case PlayerState.Playing:
                            channel.LogMessage("Pause", LogMode.Information, SourceThread.Player);
                            channel.CurrentState = PlayerState.Paused;
                            channel.OnChangePlayState(PlayerState.Paused);
                            break;
                    }

                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("StatePause " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class StateSeek : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Parameter 0 is converted to a number and forwarded to the renderer as a
                    // float.
                    var percent = Convert.ToDouble(command.Params[0]);

                    channel.OnUserSeekChanged((float)percent);
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("StateSeek " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class RatingChange : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Defaults keep a track enabled and not favorite; an empty file name does
                    // nothing. Skipped is always false from this command.
                    var filename = command.GetParameter(0, string.Empty);
                    var enabled = command.GetParameter(1, true);
                    var favorite = command.GetParameter(2, false);

                    if (string.IsNullOrEmpty(filename))
                    {
                        return false;
                    }

                    channel.LogMessage("Change Track Rating " + filename, LogMode.Information, SourceThread.Player);
                    channel.SetRating(filename, enabled, favorite, false);

                    channel.OnPlaylistChanged(new PlaylistEventArgs(channel.MusicTimeTable.PlayList.ShortName, channel.MusicTimeTable.PlayList.Items.Count));
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("RatingChange " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class LoadPreviewPlaylist : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    //Overwrite profile to prevent detection until advert or further instruction
                    channel.MusicTimeTable.OverrideProfile = ProfileOverrideType.User;

                    var shortName = command.GetParameter(0, string.Empty);

                    if (string.IsNullOrEmpty(shortName))
                    {
                        channel.LogMessage("LoadPreviewPlaylist, request playlist is empty.", LogMode.Warning, SourceThread.Player);
                        return false;
                    }

                    channel.LogMessage("Load Preview Playlist", LogMode.Information, SourceThread.Player);

                    //preview, don't allow configurations, when they are used instead of as set.
                    channel.MusicTimeTable.PlayList.Items = channel.MusicTimeTable.PlayList.ShuffleArray(channel.Settings.Index,
                        channel._playerPreview.Items, channel.Settings.ArtistCollisionDepth, channel.Settings.TrackCollisionDepth, 
                        channel.Settings.EvenChristmas, channel.Settings.InsertRatioAudio);

                    channel.MusicTimeTable.PlayList.PlayIndex = -1;
                    channel.MusicTimeTable.PlayList.ShortName = shortName;
                    // Clear preview
                    channel.ClearLibrarySelection();

                    channel.OnPlaylistChanged(new PlaylistEventArgs(channel.MusicTimeTable.PlayList.ShortName, channel.MusicTimeTable.PlayList.Items.Count));
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("LoadPreviewPlaylist " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class PlaylistShuffle : ICommand
        { 
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Reshuffles in place with the collision settings and resets the index to -1;
                    // the playing item continues.
                    channel.MusicTimeTable.PlayList.Items = channel.MusicTimeTable.PlayList.ShuffleArray(channel.Settings.Index, 
                        channel.MusicTimeTable.PlayList.Items, channel.Settings.ArtistCollisionDepth, 
                        channel.Settings.TrackCollisionDepth, channel.Settings.EvenChristmas, channel.Settings.InsertRatioAudio);

                    channel.MusicTimeTable.PlayList.PlayIndex = -1;
                    channel.OnPlaylistChanged(new PlaylistEventArgs(channel.MusicTimeTable.PlayList.ShortName, channel.MusicTimeTable.PlayList.Items.Count));
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("PlaylistShuffle " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class PlaylistFeaturedArtist : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Reorders around featured artists, limited by FeaturedArtistMaxDepth, and
                    // resets the index.
                    channel.MusicTimeTable.PlayList.Items = Playlist.FeaturedArtist(channel.Settings.Index, 
                        channel.MusicTimeTable.PlayList.Items, channel.Settings.EvenChristmas, channel.Settings.FeaturedArtistMaxDepth);

                    channel.MusicTimeTable.PlayList.PlayIndex = -1;
                    channel.OnPlaylistChanged(new PlaylistEventArgs(channel.MusicTimeTable.PlayList.ShortName, channel.MusicTimeTable.PlayList.Items.Count));
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("PlaylistFeaturedArtist " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class PlaylistShuffleBpm : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Parameters are unboxed directly, so 0 must be an int and 1 a
                    // PlaylistSortType, or an InvalidCastException is logged.
                    channel.MusicTimeTable.PlayList.Items = Playlist.BuildBpm(channel.Settings.Index, 
                        channel.MusicTimeTable.PlayList.Items, (int) command.Params[0], (PlaylistSortType) command.Params[1], 
                        channel.Settings.ArtistCollisionDepth, channel.Settings.TrackCollisionDepth);

                    channel.MusicTimeTable.PlayList.PlayIndex = -1;
                    channel.OnPlaylistChanged(new PlaylistEventArgs(channel.MusicTimeTable.PlayList.ShortName, channel.MusicTimeTable.PlayList.Items.Count));
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("PlaylistShuffleBpm " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class UserPlaylistDelete : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // The deletion also requests a server check-in.
                    var playlist = (string)command.Params[0];
                    channel.PlaylistHandler.RemoveUserPlaylist(playlist);
                    channel.OnUserPlaylistChanged(EventArgs.Empty);
                    DownloadPlayer.Server.RequestCheckIn();
                    PlayerEventHandler.OnRemoteRefresh(channel.Settings.Index);
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("UserPlaylistDelete " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class UserPlaylistCreate : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    var playlist = (string)command.Params[0];
                    // Creates the named user playlist with no tracks.
                    channel.PlaylistHandler.SavePlaylist(playlist, new string[0]);
                    channel.OnUserPlaylistChanged(EventArgs.Empty);
                    PlayerEventHandler.OnRemoteRefresh(channel.Settings.Index);
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("UserPlaylistCreate " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class UserPlaylistSave : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Parameter 1 must be a string array of tracks saved under the name in
                    // parameter 0.
                    var playlist = (string)command.Params[0];
                    var tracks = (string[])command.Params[1];

                    // Save the current playlist
                    channel.PlaylistHandler.SavePlaylist(playlist, tracks);
                    channel.OnUserPlaylistChanged(EventArgs.Empty);
                    PlayerEventHandler.OnRemoteRefresh(channel.Settings.Index);
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("UserPlaylistSave " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class UserPlaylistSavePreview : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    var playlist = (string)command.Params[0];

                    // Save the current playlist
                    channel.PlaylistHandler.SavePlaylist(playlist, channel.Preview, channel.Styles, channel.Eras, channel.BpMs);

                    // Clear the selection filter

                    channel.ClearLibrarySelection();

                    channel.OnUserPlaylistChanged(EventArgs.Empty);
                    PlayerEventHandler.OnRemoteRefresh(channel.Settings.Index);
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("UserPlaylistSavePreview " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class UserPlaylistSavePreviewPlay : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    var playlist = (string)command.Params[0];

                    // Save the current playlist
                    channel.PlaylistHandler.SavePlaylist(playlist, channel.Preview, channel.Styles, channel.Eras, channel.BpMs);

                    // Clear the selection filter
                    channel.ClearLibrarySelection();

                    var item = channel.PlaylistHandler.SelectUserPlaylistByName(playlist);

                    channel.MusicTimeTable.LoadPlaylist(item, true, channel.Settings, channel.Database, ref channel.PlayBack,
                        DownloadPlayer.GeneralSettings, ProfileResumeType.Never, string.Empty, false);

                    var nextTrack = channel.MusicTimeTable.PlayList.RequestNextTrack(channel.Settings.Index, DownloadPlayer.GeneralSettings.EncryptionEnabled);

                    channel.Play(nextTrack, channel.Settings.CrossFade.Duration, PlaylistSource.Music);

                    channel.OnUserPlaylistChanged(EventArgs.Empty);
                    channel.OnPlaylistChanged(new PlaylistEventArgs(channel.MusicTimeTable.PlayList.ShortName,
                        channel.MusicTimeTable.PlayList.Items.Count));

                    PlayerEventHandler.OnRemoteRefresh(channel.Settings.Index);
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("UserPlaylistSavePreviewPlay " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class ReInitialise : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Parameter 0 tells Init whether an update arrived, which also reloads
                    // interrupts and the library. Init runs synchronously on the player thread; a
                    // paused channel resumes afterwards.
                    var updated = Convert.ToBoolean(command.Params[0]);

                    // Update the timetables
                    channel.Init(DownloadPlayer.GeneralSettings.ApplicationPath, updated, false);

                    if (channel.CurrentState == PlayerState.Paused)
                    {
                        channel.CurrentState = PlayerState.Playing;
                        channel.OnChangePlayState(PlayerState.Playing);
                    }

                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("ReInitialise " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class CheckForInternetUpdates : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Forces the check, aborting any running one.
                    channel.CheckForUpdatesAsync(true);
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("CheckForInternetUpdates " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class LoadUserPlaylists : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Reloads playlists and events from the database and announces the change.
                    channel.PlaylistHandler.LoadPlaylists(channel.Database);
                    channel.OnUserPlaylistChanged(EventArgs.Empty);
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("LoadUserPlaylists " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class SaveAudioVideo : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Parameter 0 must be an AudioCard. Name, device and channel are copied; the
                    // stereo balance is parsed from the card's channel text, case-insensitively,
                    // only for Audio and Ivideo modes.
                    var card = (AudioCard)command.Params[0];

                    channel.Settings.AudioRenderer = card.Name;
                    channel.Settings.BassDeviceId = card.DeviceId;
                    channel.Settings.BassChannelId = card.ChannelId;

                    if (card.Mode == PlayerOutputMode.Audio | card.Mode == PlayerOutputMode.Ivideo)
                    {
                        channel.Settings.Balance = (StereoChannel)Enum.Parse(typeof(StereoChannel), card.Channel, true);
                    }

                    if (channel.Settings.VideoOutputMode != card.Mode)
                    {
                        // Update the mode, the main form will refresh
                        channel.Settings.VideoOutputMode = card.Mode;
                    }

                    // The settings are written, then Next is queued so the new output is used from
                    // the next track.
                    channel.Settings.Write();

                    // This will only effect bass driver, but that is fine.
                    channel.RequestCommand(PlayerCommands.Next);

                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("SaveAudioVideo " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class LoadChannelSettingsFromDisk : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Replaces the live settings with what is stored on disk.
                    channel.Settings.Read();
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("LoadChannelSettingsFromDisk " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class InterruptCameraPlayFile : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // The camera item is sent first and the thread waits 100 ms before the file
                    // plays as the primary visual. InterruptPlaying is set after Play because Play
                    // clears it on entry.
                    var file = command.GetParameter(0, "");
                    var result = channel._playerDownloads.RequestTrackByFileNameNoIndexChange(file);

                    // Hide for 100 ms if player is on camera.
                    channel.OnPlayVisualItem(new PlayItem { MediaType = PlayItemType.Camera });
                    Thread.Sleep(100);

                    channel.Interrupts.PlayingInterrupt = result;
                    channel.LogMessage("Interrupt request item " + result, LogMode.Information, SourceThread.Player);
                    channel.Play(result, CrossfadeInterrupt, PlaylistSource.VisualPrimary);
                    channel.Interrupts.InterruptPlaying = true;
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("CheckForInternetUpdates " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class InterruptCamera : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // The camera has no file, so it is marked as needing none.
                    channel.Play(new PlayItem { MediaType = PlayItemType.Camera, FileName = "NotRequired", FileExits = false }, CrossfadeInterrupt, PlaylistSource.VisualPrimary);
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("CheckForInternetUpdates " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class InterruptPlayFile : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Resolved from the library; PlayingInterrupt is set first so NowPlaying can
                    // report it while the interrupt is read.
                    var file = command.GetParameter(0, "");
                    var result = channel._playerDownloads.RequestTrackByFileNameNoIndexChange(file);
                    channel.Interrupts.PlayingInterrupt = result;
                    channel.LogMessage("Interrupt request item " + result, LogMode.Information, SourceThread.Player);
                    channel.Play(result, CrossfadeInterrupt, PlaylistSource.VisualPrimary);
                    channel.Interrupts.InterruptPlaying = true;
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("CheckForInternetUpdates " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class InterruptLoadPlaylist : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // An unknown event name gives null and the command fails with a logged error.
                    // The event loads with its own shuffle setting and Day resume, and its first
                    // track plays with zero crossfade.
                    var result = channel.PlaylistHandler.PlayerEvents.SelectProfileByName(command.GetParameter(0, ""));

                    channel.LogMessage("Interrupt request " + result.PlaylistName, LogMode.Information, SourceThread.Player);

                    channel.MusicTimeTable.LoadPlaylist(result, result.Shuffle,
                        channel.Settings, channel.Database, ref channel.PlayBack, DownloadPlayer.GeneralSettings, ProfileResumeType.Day, "00:00:00", false);

                    var nextItem = channel.MusicTimeTable.PlayList.RequestNextTrack(channel.Settings.Index, DownloadPlayer.GeneralSettings.EncryptionEnabled);
                    channel.Play(nextItem, CrossfadeZero, PlaylistSource.Music);
                    channel.Interrupts.InterruptPlaying = true;

                    // Playlist changed event request
                    channel.OnPlaylistChanged(new PlaylistEventArgs(channel.MusicTimeTable.PlayList.ShortName, channel.MusicTimeTable.PlayList.Items.Count));
                    channel.OnPlaylistItemChanged(channel.NowPlaying);

                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("CheckForInternetUpdates " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }

        public class StreamUrlNow : ICommand
        {
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    // Same setup as StreamUrlOnHour, but NextHour is the current hour, so the
                    // stream starts at the end of the current loop pass, within about a second.
                    var stream = command.GetParameter(0, channel.Settings.StreamingUrl);

                    if (string.IsNullOrEmpty(stream))
                    {
                        if (!string.IsNullOrEmpty(channel.Settings.StreamingUrl))
                        {
                            channel.LogMessage("StreamUrlNow no url found, using StreamingUrl from settings.", LogMode.Warning, SourceThread.Player);
                            stream = channel.Settings.StreamingUrl;
                        }
                        else
                        {
                            channel.LogMessage("StreamUrlNow no url found, aborting.", LogMode.Error, SourceThread.Player);
                            return false;
                        }
                    }

                    var tempDir = Path.Combine(DownloadPlayer.GeneralSettings.MediaPath, "temp");
                    var streamFile = Path.Combine(DownloadPlayer.GeneralSettings.MediaPath, "temp", "stream.isl");

                    FileSystem.CreateDirectory(tempDir, false);
                    FileSystem.Touch(streamFile, stream);

                    channel.NextHour = DateTime.Now.Hour;
                    channel.StreamOnHour = true;
                    channel.ResumeOnHour = false;

                    channel.StreamUrl = new PlayItem(string.Empty, stream, PlayItemType.Streaming)
                    {
                        Artist = "Streaming [Live]",
                        Title = Path.GetFileNameWithoutExtension(stream),
                        IsParent = true,
                        DurationInSeconds = 14400,
                        FileName = @"stream.isl",
                        ServerPath = "temp",
                        HasAudio = true,
                        IsVisual = false,
                    };

                    channel.LogMessage("StreamUrlNow " + stream, LogMode.Information, SourceThread.Player);
                    return true;
                }

                catch (Exception exception)
                {
                    channel.LogMessage("StreamUrlNow " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }

        }

        /// <summary>
        /// Plays an item with fixed parameters, will need to be revised...
        /// </summary>
        public class PlayUrl : ICommand
        {
            /// <summary>
            /// Parameter 0 must be a string URL. It plays as a two-hour web advert with forced play
            /// logging; being web content it is refused while offline unless web view offline is
            /// allowed, and as an advert source it is refused during a stream.
            /// </summary>
            public bool Run(SharedPlayerChannel channel, ChannelCommand command)
            {
                try
                {
                    var url = (string)command.Params[0];

                    var result = new PlayItem
                    {
                        Artist = "ADVERT",
                        Title = "InteractiveUrl",
                        ForcePlayLogging = true,
                        HasAudio = true,
                        HasVideo = true,
                        IsParent = true,
                        IsAdvert = true,
                        Duration = "02:00:00",
                        DurationInSeconds = 7200,
                        DurationInMs = 7200000,
                        ExtraData = url,
                        BaseMediaType = 7,
                        MediaType = PlayItemType.Web,
                        ServerPath = "NotRequired",
                        FileName = "NotRequired",
                        FileExits = false,
                    };

                    channel.LogMessage("Playing " + result.Artist + " " + result.Title + " " + result.ExtraData, LogMode.Information, SourceThread.Player);
                    channel.Play(result, channel.Settings.CrossFade.Duration, PlaylistSource.Adverts);
                    return true;
                }
                catch (Exception exception)
                {
                    channel.LogMessage("PlayByFileName " + exception.Message, LogMode.Error, SourceThread.Player);
                    return false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Signatures of the channel's events; IsPlayerPlaying is the one returning a value to the
        /// channel.
        /// </summary>
        public delegate void PositionChanged(object sender, PlayItemEventArgs e);

        public delegate bool IsPlayerPlaying(object sender, PlayItemEventArgs e);

        public delegate void TrackChanged(object sender, PlayItemEventArgs e);

        public delegate void SettingsChanged(object sender, EventArgs e);

        public delegate void JukeboxRequestsChanged(object sender, EventArgs e);

        public delegate void PlaylistChanged(object sender, PlaylistEventArgs e);

        public delegate void PlaylistLoading(object sender, PlaylistEventArgs e);

        public delegate void UserPlaylistChanged(object sender, EventArgs e);

        public delegate void PlayVisualItem(object sender, PlayItemEventArgs e);

        public delegate void MediaRatingChanged(object sender, PlayItemEventArgs e);

        public delegate void InterruptChanged(object sender, InterruptItemEventArgs e);

        public delegate void UnableToPlayTrack(object sender, PlayItemEventArgs e);

        public delegate void PlayTrack(object sender, PlayItemEventArgs e);

        public delegate void ChangePlayState(object sender, PlayStateEventArgs e);

        public delegate void UserSeekChanged(object sender, float position);

        public delegate void ToggleVideoWindowChanged(object sender, EventArgs e);
    }
}
