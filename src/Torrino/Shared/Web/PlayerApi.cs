using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using Torrino.Shared.Downloader;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using Torrino.Shared.Web.Api;
using Torrino.Shared.Web.Interfaces;

namespace Torrino.Shared.Web
{
    /// <summary>
    /// The central player service's calls, over HTTP with JSON bodies. Reads are GETs that carry
    /// the licence key in the query; what the player sends is POSTed with the key in the body.
    /// A call that fails returns null (false, 0, or a refused licence).
    /// </summary>
    public class PlayerApi : IPlayerApi
    {
        private readonly IWebClient _client;

        public PlayerApi(WebApiClientConnectionSettings settings)
        {
            _client = new WebApiClient(settings);
        }

        public PlayerInfoCore SearchPlayer(string installCode)
        {
            return Get<PlayerInfoCore>("player/" + Escape(installCode));
        }

        public LicenceStatus GetLicenceStatus(string licenceKey, string macAddress)
        {
            return Post<LicenceStatus>("licence", new { LicenceKey = licenceKey, MacAddress = macAddress });
        }

        public List<ZoneCore> GetPlayerZones(string licenceKey)
        {
            return Get<List<ZoneCore>>("zones" + Query(licenceKey));
        }

        public ZoneCore GetPlayerZone(string licenceKey, int channelIndex)
        {
            return Get<ZoneCore>("zones/" + channelIndex + Query(licenceKey));
        }

        public List<PlayerSettingCore> GetPlayerSettings(string licenceKey)
        {
            return Get<List<PlayerSettingCore>>("settings" + Query(licenceKey));
        }

        public bool SubmitDistributionProjectStatus(string licenceKey, string macAddress, DistributionProject distributionProject, long distributionProjectId)
        {
            return Send("distribution", new { LicenceKey = licenceKey, MacAddress = macAddress, DistributionProjectId = distributionProjectId, DistributionProject = distributionProject });
        }

        public List<PlayerCommand> SubmitPlayerStatus(string licenceKey, string macAddress, List<PlayerMessage> checkInMessages)
        {
            return Post<List<PlayerCommand>>("checkin", new { LicenceKey = licenceKey, MacAddress = macAddress, Messages = checkInMessages });
        }

        public bool SubmitPlayLog(PlayLog playLog, string licenceKey)
        {
            return Send("playlog", new { LicenceKey = licenceKey, PlayLog = playLog });
        }

        public List<Ticker> GetLiveTickers(string licenceKey, int zoneId, DateTime localDateTime)
        {
            return Get<List<Ticker>>("tickers/" + zoneId + Query(licenceKey) + "&localDateTime=" + Escape(localDateTime.ToString("s")));
        }

        public List<ZonePlaylist> GetZonePlaylistTracks(string licenceKey, int zoneId)
        {
            return Get<List<ZonePlaylist>>("playlists/" + zoneId + Query(licenceKey));
        }

        public int SyncZonePlaylistTracks(List<ZonePlaylist> zonePlaylists, string licenceKey, int zoneId)
        {
            return Post<int>("playlists/" + zoneId, new { LicenceKey = licenceKey, ZonePlaylists = zonePlaylists });
        }

        private T Get<T>(string endpoint)
        {
            return Parse<T>(_client.Request("GET", endpoint, null, 0));
        }

        private T Post<T>(string endpoint, object body)
        {
            return Parse<T>(_client.Request("POST", endpoint, JsonConvert.SerializeObject(body), 0));
        }

        private bool Send(string endpoint, object body)
        {
            return _client.Request("POST", endpoint, JsonConvert.SerializeObject(body), 0) != null && _client.StatusCode == HttpStatusCode.OK;
        }

        private static T Parse<T>(string json)
        {
            try
            {
                return string.IsNullOrEmpty(json) ? default(T) : JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine("PlayerApi " + typeof(T).Name + " " + exception.Message, LogMode.Error, SourceThread.Api);
                return default(T);
            }
        }

        private static string Query(string licenceKey)
        {
            return "?licenceKey=" + Escape(licenceKey);
        }

        private static string Escape(string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }
    }
}
