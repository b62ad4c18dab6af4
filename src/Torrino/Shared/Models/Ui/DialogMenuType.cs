namespace Torrino.Shared.Models.Ui
{
    /// <summary>
    /// Menu actions; the value chosen decides what a selected item does.
    /// </summary>
    public enum DialogMenuType
    {
        Nop,
        Random,
        FeaturedArtist,
        /// <summary>
        /// Builds a sequence that rises in tempo; BuildTempoDown builds one that falls.
        /// </summary>
        BuildTempoUp,
        BuildTempoDown,
        PlayTimeTableNow,
        PlayTimeTableNext,
        /// <summary>
        /// Returns to the scheduled timetable after manual play.
        /// </summary>
        PlayTimeTableResume,
        /// <summary>
        /// Same resume action, started from a remote client.
        /// </summary>
        RemotePlayTimeTableResume,
        /// <summary>
        /// Values 973 to 976 set a track's rating state.
        /// </summary>
        TrackNormal,
        TrackFavourite,
        TrackDisabled,
        TrackSkipped,
        PlayPlaylistNow,
        PlayPlaylistNext,
        PlayPlaylistRemove,
        /// <summary>
        /// Opens options before playing, unlike PlayPlaylistNow.
        /// </summary>
        PlayPlaylistWithOptions,
        PlayTrackNow,
        PlayTrackNext,
        PlayAdvertNow,
        PlayAdvertNext,
        NewPlaylist,
        RequestCheckin,
        RequestUpdate,
        ServiceActivity,
        LogsActivity,
        ChangeVolume,
        ChangeSettings,
        AboutActivity,
        HelpActivity,
        RemoteHelp,
        RemotePlayer,
        ExitMenu,
        ExitApp,
        ShutdownApp,
        LockApp,
        PlayerApp,
        /// <summary>
        /// Second player entry, kept apart from PlayerApp.
        /// </summary>
        PlayerApp2,
        DownloadsApp,
        DashboardApp,
        Reboot,
        DownloadUserPlaylists,
        /// <summary>
        /// ShowStatusBar and HideStatusBar act as a pair.
        /// </summary>
        ShowStatusBar,
        HideStatusBar,
        AdminMenu,
        ZonesMenu,
        ZoneMenu,
        PlaylistSave,
        PlaylistSaveAndPlay,
        PlaylistPlay,
        PlaylistView,
        PlaylistHistory,
        StyleMenu,
        EraMenu,
        BpmMenu,
        RemoteNetwork,
        DownloadPlayer,
        /// <summary>
        /// Super.
        /// Native call to RunSu - install APK
        /// http://android.stackexchange.com/questions/100640/how-can-i-silently-install-an-apk-using-the-command-line-without-su-shell
        /// </summary>
        Install,
        /// <summary>
        /// No Super
        /// Native call - Install APK
        /// </summary>
        InstallNoSu, 
        /// <summary>
        /// Super.
        /// Call Run upgrade.sh to perform installation from script
        /// </summary>
        InstallUpgradeSh,
        /// <summary>
        /// Super.
        /// Native call to disable services
        /// </summary>
        DisablePackages,
        /// <summary>
        /// Super.
        /// Native call to configure Torrino Code
        /// </summary>
        ConfigureCode,
        /// <summary>
        /// Super.
        /// Native call to launch System Settings
        /// </summary>
        SystemSettings,
        /// <summary>
        /// From here on, members name menu pages and settings screens, not single actions.
        /// </summary>
        SystemNetworks,
        HomeApp,
        TestRoot,
        UserPlaylist,
        UserTimeTable,
        UserFavourites,
        /// <summary>
        /// Kept apart from TrackDisabled, which is an action on one track.
        /// </summary>
        UserDisabled,
        Playlist,
        Adverts,
        PrimaryVisuals,
        SecondaryVisuals,
        TimeTable,
        Playlists,
        Discover,
        Downloads,
        Playback,
        User,
        Settings,
        Video,
        Ticker,
        PlayerSettings,
        DownloadSettings,
        SystemLogs,
        DownloadLogs,
        PlayerLogs,
        MediaPlayerLogs,
        RemoteControlLogs,
        Logs,
        About,
        Status,
        Storage,
        SoundCard,
        SoundCrossfade,
        SoundBalance,
        ArtistCollision,
        VideoCard,
        VideoDisplay,
        VideoMode,
        RemoteSettings,
        ServerLogs,
        /// <summary>
        /// Spelled "Favorite" as written, apart from TrackFavourite; the two are separate values.
        /// </summary>
        TrackFavorite,
        RemoteConnectTo,
        RemoteDeleteConnection,
        StopDownloadPlayer,
        /// <summary>
        /// Last member; new values appended here keep earlier numbers fixed.
        /// </summary>
        SetupWiFi
    }

    /// <summary>
    /// Used to pass fragments or Tabs(for Tabbed fragment views)
    /// </summary>
    public enum FragmentTabType
    {
        /// <summary>
        /// Unknown is zero, the default when no tab is set.
        /// </summary>
        Unknown,
        Style,
        Tempo,
        Era,
        Preview,
        Playing,
        TimeTable,
        Playlists,
        Favourites,
        Requests,
        Purchase,
        History,
        Adverts,
        Visuals,
        Downloads,
        Network,
        RemotePlaylist,
        /// <summary>
        /// Remote tabs show lists held on another player.
        /// </summary>
        RemoteAdvertPlaylist
    }

    /// <summary>
    /// We use single instance of a dialog in this app for multiple views, so declare type of dialog to load
    /// </summary>
    public enum MenuDialogType
    {
        /// <summary>
        /// Type of menu the shared dialog is built for.
        /// </summary>
        Music,
        TimeTable,
        Playlist,
        RateMusic,
        ShufflePlaylist,
        MainMenu,
        AdminMenu,
        ExitMenu,
        PlaylistSaveMenu,
        RemoteMenu,
        RemoteAdverts,
        RemotePlaylists,
        RemoteRateMusic,
        RemoteConnectDelete
    }

    /// <summary>
    /// Actions available on a playlist item.
    /// </summary>
    public enum PlaylistMenu
    {
        PlayTrack,
        PlayTrackNext,
        ResumeTimeTable
    }
    
    //The different UI types, at compile time there needs to be a user interface for each type
    public enum UserInterfaceType
    {
        /// <summary>
        /// Each type needs a matching interface at build time.
        /// </summary>
        Standard,
        Interactive,
        /// <summary>
        /// Spelled as written; renaming it would change any stored value.
        /// </summary>
        NoneInteractive,
        ChannelSelector,
        RemoteControl,
        SpaMode,
        ServiceMode,
        VideoMode,
        LegacyAudioAndroid,
        WebUIEmbedded,
        WebUIExternal
    }

}
