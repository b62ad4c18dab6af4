using System;
using System.Collections.Generic;
using Torrino.Shared.Configuration;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using Torrino.Shared.Web;

namespace Torrino.Shared.Video
{
    /// <summary>
    /// The zone's live ticker messages, fetched once from the central service when the zone's
    /// visuals are loaded.
    /// </summary>
    public class RssFeeds
    {
        private int _next;

        public RssFeeds(int channelIndex, int zoneId, DownloadConfiguration downloaderSettings, string licenceKey)
        {
            Feeds = new List<string>();

            try
            {
                var api = new PlayerApi(new WebApiClientConnectionSettings { BaseUrl = DownloadPlayer.GeneralSettings.ServiceUrl });

                var tickers = api.GetLiveTickers(licenceKey, zoneId, DateTime.Now);
                if (tickers != null)
                {
                    foreach (var ticker in tickers)
                    {
                        if (!string.IsNullOrEmpty(ticker.Message))
                            Feeds.Add(ticker.Message);
                    }
                }

                LogWriter.WriteLine(channelIndex, "RssFeeds loaded " + Feeds.Count, LogMode.Information, SourceThread.Player);
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine(channelIndex, "RssFeeds " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        public List<string> Feeds { get; }

        /// <summary>
        /// The next ticker message, going round the feeds (the zone asks only when there are some).
        /// </summary>
        public string Next => Feeds[_next++ % Feeds.Count];
    }
}
