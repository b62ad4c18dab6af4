using System;
using System.Collections.Generic;
using Torrino.Shared.Downloader;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using Torrino.Shared.Web.Interfaces;

namespace Torrino.Shared.Web
{
    /// <summary>
    /// The central player service's calls, over HTTP with JSON bodies.
    /// </summary>
    public class PlayerApi : IPlayerApi
    {
        public PlayerApi(WebApiClientConnectionSettings settings)
        {
        }

        public PlayerInfoCore SearchPlayer(string installCode) { throw new NotImplementedException(); }
        public LicenceStatus GetLicenceStatus(string licenceKey, string macAddress) { throw new NotImplementedException(); }
        public List<ZoneCore> GetPlayerZones(string licenceKey) { throw new NotImplementedException(); }
        public ZoneCore GetPlayerZone(string licenceKey, int channelIndex) { throw new NotImplementedException(); }
        public List<PlayerSettingCore> GetPlayerSettings(string licenceKey) { throw new NotImplementedException(); }
        public bool SubmitDistributionProjectStatus(string licenceKey, string macAddress, DistributionProject distributionProject, long distributionProjectId) { throw new NotImplementedException(); }
        public List<PlayerCommand> SubmitPlayerStatus(string licenceKey, string macAddress, List<PlayerMessage> checkInMessages) { throw new NotImplementedException(); }
        public bool SubmitPlayLog(PlayLog playLog, string licenceKey) { throw new NotImplementedException(); }
        public List<Ticker> GetLiveTickers(string licenceKey, int zoneId, DateTime localDateTime) { throw new NotImplementedException(); }
        public List<ZonePlaylist> GetZonePlaylistTracks(string licenceKey, int zoneId) { throw new NotImplementedException(); }
        public int SyncZonePlaylistTracks(List<ZonePlaylist> zonePlaylists, string licenceKey, int zoneId) { throw new NotImplementedException(); }
    }
}
