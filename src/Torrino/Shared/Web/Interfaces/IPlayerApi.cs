/*
 * Declares player-side calls to a remote service, keyed by a licence key string in every method
 * except the install-code lookup: licence checks with a MAC address, reading zones, settings,
 * tickers and zone playlists, and submitting status, play logs and playlists.
 */
using System;
using System.Collections.Generic;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using Torrino.Shared.Downloader;

namespace Torrino.Shared.Web.Interfaces
{
    public interface IPlayerApi
    {
        PlayerInfoCore SearchPlayer(string installCode);
        LicenceStatus GetLicenceStatus(string licenceKey, string macAddress);
        List<ZoneCore> GetPlayerZones(string licenceKey);
        ZoneCore GetPlayerZone(string licenceKey, int channelIndex);
        List<PlayerSettingCore> GetPlayerSettings(string licenceKey);
        bool SubmitDistributionProjectStatus(string licenceKey, string macAddress, DistributionProject distributionProject, long distributionProjectId);
        /// <summary>
        /// Check-in messages go out and PlayerCommand values come back in the same call.
        /// </summary>
        List<PlayerCommand> SubmitPlayerStatus(string licenceKey, string macAddress, List<PlayerMessage> checkInMessages);
        bool SubmitPlayLog(PlayLog playLog, string licenceKey);
        List<Ticker> GetLiveTickers(string licenceKey, int zoneId, DateTime localDateTime);
        List<ZonePlaylist> GetZonePlaylistTracks(string licenceKey, int zoneId);
        int SyncZonePlaylistTracks(List<ZonePlaylist> zonePlaylists, string licenceKey, int zoneId);
    }
}
