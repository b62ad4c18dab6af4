/*
 * Names the subsystem or thread a log source belongs to, such as playback, downloader, UI or
 * remote control; the implicit values run from Service = 0 to Test = 24.
 */
namespace Torrino.Shared.Logging
{
    public enum SourceThread
    {
        Service,
        Server,
        MediaPlayer,
        Messenger,
        Player,
        User,
        Playback,
        Downloader,
        Ui,
        System,
        Video,
        OfflineUpdater,
        Ticker,
        DigitalSignage,
        ComDevice,
        LogCleanUp,
        Api,
        RemoteClient,
        RemoteServer,
        Discover,
        HttpRequest,
        Interrupt,
        Home,
        Global,
        Test
    }
}
