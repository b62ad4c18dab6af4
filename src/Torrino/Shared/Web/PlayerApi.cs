using System;
using System.Collections.Generic;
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
    /// A call that fails returns null (false, or a refused licence). The calls the player never
    /// makes are not supported.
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
            throw new NotSupportedException();
        }

        public LicenceStatus GetLicenceStatus(string licenceKey, string macAddress)
        {
            // A failed call gives default(LicenceStatus), which is Disabled, so an unreachable
            // service reads as a refused licence.
            return Post<LicenceStatus>("licence", new { LicenceKey = licenceKey, MacAddress = macAddress });
        }

        public List<ZoneCore> GetPlayerZones(string licenceKey)
        {
            throw new NotSupportedException();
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
            var body = new { LicenceKey = licenceKey, MacAddress = macAddress, DistributionProjectId = distributionProjectId, DistributionProject = distributionProject };
            // True whenever Request returns non-null, even an empty string; the reply body is
            // never parsed.
            return _client.Request("POST", "distribution", JsonConvert.SerializeObject(body), 0) != null;
        }

        public List<PlayerCommand> SubmitPlayerStatus(string licenceKey, string macAddress, List<PlayerMessage> checkInMessages)
        {
            return Post<List<PlayerCommand>>("checkin", new { LicenceKey = licenceKey, MacAddress = macAddress, Messages = checkInMessages });
        }

        public bool SubmitPlayLog(PlayLog playLog, string licenceKey)
        {
            throw new NotSupportedException();
        }

        public List<Ticker> GetLiveTickers(string licenceKey, int zoneId, DateTime localDateTime)
        {
            // "s" gives local time with no offset, e.g. 2026-01-01T10:00:00; escaping turns each
            // colon into %3A.
            return Get<List<Ticker>>("tickers/" + zoneId + Query(licenceKey) + "&localDateTime=" + Uri.EscapeDataString(localDateTime.ToString("s")));
        }

        public List<ZonePlaylist> GetZonePlaylistTracks(string licenceKey, int zoneId)
        {
            throw new NotSupportedException();
        }

        public int SyncZonePlaylistTracks(List<ZonePlaylist> zonePlaylists, string licenceKey, int zoneId)
        {
            throw new NotSupportedException();
        }

        private T Get<T>(string endpoint)
        {
            return Parse<T>(_client.Request("GET", endpoint, null, 0));
        }

        private T Post<T>(string endpoint, object body)
        {
            return Parse<T>(_client.Request("POST", endpoint, JsonConvert.SerializeObject(body), 0));
        }

        private static T Parse<T>(string json)
        {
            try
            {
                // A null or empty reply gives default(T): null for lists and classes, 0 for enums.
                return string.IsNullOrEmpty(json) ? default(T) : JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception exception)
            {
                // Malformed JSON is logged and swallowed, so callers cannot tell it apart from no
                // reply.
                LogWriter.WriteLine("PlayerApi " + typeof(T).Name + " " + exception.Message, LogMode.Error, SourceThread.Api);
                return default(T);
            }
        }

        private static string Query(string licenceKey)
        {
            // Escaped so that a key holding &, = or + cannot split or change the query.
            return "?licenceKey=" + Uri.EscapeDataString(licenceKey);
        }
    }
}
