using System;
using System.IO;
using Torrino.Shared.Configuration;
using Torrino.Shared.Logging;
using Torrino.Shared.Web;
using Torrino.Shared.Web.Api;

namespace Torrino.Shared.Database
{
    public class DownloadDatabase
    {
        /// <summary>
        /// The zone's database: the data folder, then the zone index, then data.db.
        /// </summary>
        public static string DatabasePathFile(string rootDirectory, int channelIndex)
        {
            return Path.Combine(rootDirectory, "data", channelIndex.ToString(), "data.db");
        }

        /// <summary>
        /// True when the zone's data.db is missing or empty (0 KB), i.e. its download is not complete.
        /// </summary>
        public static bool Check0KDatabase(string applicationPath, int channelIndex)
        {
            var file = new FileInfo(DatabasePathFile(applicationPath, channelIndex));
            return !file.Exists || file.Length == 0;
        }

        public ZoneCore Zone { get; set; }

        /// <summary>
        /// Asks the service for the zone (kept in Zone); when it is newer than the zone's settings
        /// (or forced, or the zone has no database) downloads the zone's data.db into place. True
        /// when one was.
        /// </summary>
        public bool CheckforUpdate(bool force, string applicationPath, PlayerSettings channelSettings, DownloadConfiguration downloaderSettings, GeneralSettings generalSettings)
        {
            var index = channelSettings.Index;
            try
            {
                var connection = new WebApiClientConnectionSettings { BaseUrl = generalSettings.ServiceUrl };
                Zone = new PlayerApi(connection).GetPlayerZone(generalSettings.LicenceKey, index);
                if (Zone == null)
                {
                    LogWriter.WriteLine(index, "Zone not found on the service", LogMode.Warning, SourceThread.Downloader);
                    return false;
                }

                var databaseFile = DatabasePathFile(applicationPath, index);
                if (!force && File.Exists(databaseFile) && Zone.LastUpdated.ToUniversalTime() <= channelSettings.LastUpdated)
                    return false;

                LogWriter.WriteLine(index, "Downloading data.db of " + Zone.LastUpdated.ToUniversalTime().ToString("u"), LogMode.Information, SourceThread.Downloader);
                return new WebApiClient(connection).DownloadFile(index + "/data.db", Path.GetDirectoryName(databaseFile), 0).Success;
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine(index, "CheckforUpdate " + exception.Message, LogMode.Error, SourceThread.Downloader);
                return false;
            }
        }
    }
}
