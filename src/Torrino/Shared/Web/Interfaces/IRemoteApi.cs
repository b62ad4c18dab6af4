/*
 * Declares a client that reaches a player through a settable base URL and addresses zones by
 * integer index: posting commands, reading status, playlists, timetables and the current item,
 * fetching artwork, and setting an event for now or next.
 */
using System.Collections.Generic;
using Torrino.Shared.Player;

namespace Torrino.Shared.Web.Interfaces
{
    public interface IRemoteApi
    {
        string BaseUrl { get; set; }
        WebApiClientConnectionSettings AppSettings { get; set; }
        /// <summary>
        /// Extra arguments arrive as an untyped params array, so the signature puts no check on
        /// their count or types.
        /// </summary>
        string PostPlayerCommand(int zoneIndex, PlayerCommands commandId, params object[] value);
        ChannelStatus GetMusicZoneStatus(int zoneIndex);
        PlayerConnection GetRemoteChannels();
        List<PlayItemBase> GetMusicZonePlaylist(int zoneIndex);
        List<PlayItemBase> GetAdvertZonePlaylist(int zoneIndex);
        List<ZonePlaylist> GetMusicZonePlaylists(int zoneIndex);
        List<ZonePlaylist> GetUserZonePlaylists(int zoneIndex);
        List<ZonePlaylist> GetMusicZoneTimeTable(int zoneIndex);
        string GetMusicTrackArtwork(int zoneIndex, string trackRef);
        string GetMusicEventArtwork(int zoneIndex, string profileId);
        string SetMusicEventNow(int zoneIndex, string playlistName);
        string SetMusicEventNext(int zoneIndex, string playlistName);
        PlayItemBase GetMusicZoneNowPlaying(int zoneIndex);
        string ArtworkEndPoint(int zoneIndex, string trackRef);
        bool Test(string endPoint);
    }
}
