using System;
using System.Collections.Generic;
using System.Reflection;
using Torrino.Shared.Configuration;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using Torrino.Shared.Web;

namespace Torrino.Shared.Server
{
    public static class ServerSettings
    {
        /// <summary>
        /// Reads the player's settings from the central service: zone 0's go into the download
        /// settings given (or, for names those lack, the general settings), a zone's into that
        /// zone's settings, which are then saved. Names are the property names of the stored
        /// settings (those in the settings files' key tables); others are skipped. True when a
        /// zone-0 value changed (the caller saves those).
        /// </summary>
        public static bool Download(DownloadConfiguration downloaderSettings)
        {
            var general = DownloadPlayer.GeneralSettings;
            var api = new PlayerApi(new WebApiClientConnectionSettings { BaseUrl = general.ServiceUrl });
            var settings = api.GetPlayerSettings(general.LicenceKey);
            if (settings == null)
                return false;

            var changed = false;
            foreach (var setting in settings)
            {
                try
                {
                    if (setting.ZoneIndex == 0)
                        changed |= Set(downloaderSettings, DownloadConfiguration.Keys, setting) || Set(general, GeneralConfiguration.Keys, setting);
                    else if (Set(DownloadPlayer.Channels[setting.ZoneIndex].Settings, PlayerSettings.Keys, setting))
                        DownloadPlayer.SaveSettings(setting.ZoneIndex);
                }
                catch (Exception exception)
                {
                    LogWriter.WriteLine("Setting " + setting.Name + ": " + exception.Message, LogMode.Error, SourceThread.Server);
                }
            }

            return changed;
        }

        /// <summary>
        /// Sets the property of that name (any case) when the target stores it (keys) and the value differs.
        /// </summary>
        private static bool Set(object target, Dictionary<ConfigurationAttribute, string> keys, PlayerSettingCore setting)
        {
            var property = target.GetType().GetProperty(setting.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property == null || !keys.ContainsValue(property.Name))
                return false;

            var value = KeyValueConfiguration.Parse(setting.Value, property.PropertyType);
            if (Equals(property.GetValue(target, null), value))
                return false;

            property.SetValue(target, value, null);
            LogWriter.WriteLine("Setting " + property.Name + " = " + setting.Value + " (zone " + setting.ZoneIndex + ")", LogMode.Information, SourceThread.Server);
            return true;
        }
    }
}
