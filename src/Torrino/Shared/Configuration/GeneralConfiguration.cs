/*
 * Keeps the player-wide settings. Read derives the folder paths from the application folder, then
 * lets KeyValueConfiguration fill the properties named in Keys from general.cfg by reflection.
 * Write saves those same properties back, so only properties listed in Keys ever reach the file.
 */
using System.Collections.Generic;
using System.IO;
using Torrino.Shared.Common;
using Torrino.Shared.Logging;
using Torrino.Shared.Web;

namespace Torrino.Shared.Configuration
{
    /// <summary>
    /// The player-wide settings, kept in general.cfg in the application folder. ApplicationPath and
    /// DataPath follow the folder; LicenceStatus is not stored, the central service decides it.
    /// </summary>
    public class GeneralConfiguration
    {
        public const string FileName = "general.cfg";

        /// <summary>
        /// Each line of general.cfg is keyed by the enum member's name, not by the property's name;
        /// the machine key, for instance, is stored as a Macaddress line.
        /// </summary>
        internal static readonly Dictionary<ConfigurationAttribute, string> Keys = new Dictionary<ConfigurationAttribute, string>
        {
            { ConfigurationAttribute.Remoteip, nameof(HttpIp) },
            { ConfigurationAttribute.Remoteport, nameof(HttpPort) },
            { ConfigurationAttribute.Urlmain, nameof(ServiceUrl) },
            { ConfigurationAttribute.Channels, nameof(Channels) },
            { ConfigurationAttribute.MediaPath, nameof(MediaPath) },
            { ConfigurationAttribute.Licence, nameof(LicenceKey) },
            { ConfigurationAttribute.Macaddress, nameof(MachineKey) },
            { ConfigurationAttribute.StoreId, nameof(StoreId) },
            { ConfigurationAttribute.DaysOfflineAllowed, nameof(DaysOfflineAllowed) },
            { ConfigurationAttribute.Encryptionenabled, nameof(EncryptionEnabled) },
            { ConfigurationAttribute.Checkinstatuspertrack, nameof(CheckInStatusPerTrack) },
            { ConfigurationAttribute.LogLevel, nameof(LogLevel) }
        };

        public string HttpIp { get; set; } = "127.0.0.1";

        public int HttpPort { get; set; } = 8090;

        public string ApplicationPath { get; set; }

        public string DataPath { get; set; }

        public string MediaPath { get; set; }

        public string LicenceKey { get; set; } = "";

        public string MachineKey { get; set; } = "";

        public string StoreId { get; set; } = "";

        public int DaysOfflineAllowed { get; set; }

        public bool EncryptionEnabled { get; set; }

        public bool CheckInStatusPerTrack { get; set; }

        public LicenceStatus LicenceStatus { get; set; }

        public string ServiceUrl { get; set; } = "http://127.0.0.1:8091/";

        /// <summary>
        /// Read from the file with a case-insensitive Enum.Parse, so a line such as LogLevel=error
        /// still gives LogMode.Error.
        /// </summary>
        public LogMode LogLevel { get; set; } = LogMode.Information;

        /// <summary>
        /// The number of zones (DownloadPlayer.Channels 1..Channels).
        /// </summary>
        public int Channels { get; set; } = 1;

        /// <summary>
        /// Reads general.cfg from the application folder; a missing file gives the defaults and is
        /// written.
        /// </summary>
        public void Read(string applicationPath)
        {
            ApplicationPath = applicationPath;
            DataPath = Path.Combine(applicationPath, "data");
            // Set before Load so it acts as the default. For an application folder C:\Player on
            // Windows this gives C:\Player\media, and a MediaPath line in the file overrides it;
            // if the file lacks one, this derived path is written back.
            MediaPath = Path.Combine(applicationPath, Folders.DirMedia);
            KeyValueConfiguration.Load(this, Path.Combine(applicationPath, FileName), Keys);
        }

        public void Write()
        {
            // Relies on Read having set ApplicationPath first; until then it is null, and
            // Path.Combine throws.
            KeyValueConfiguration.Save(this, Path.Combine(ApplicationPath, FileName), Keys);
        }
    }
}
