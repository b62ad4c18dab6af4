using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Torrino.Shared.Logging;

namespace Torrino.Shared.Configuration
{
    /// <summary>
    /// Settings kept as one "Key=Value" line each in a text file a person can edit. The tables map
    /// each key (a ConfigurationAttribute name) to the target's property; "CrossFade.Duration"
    /// reaches a property's property.
    /// </summary>
    internal static class KeyValueConfiguration
    {
        /// <summary>
        /// Reads the file into the target's properties. The target's current values are the defaults:
        /// when the file is missing or lacks a key, it is written back with every value.
        /// </summary>
        public static void Load(object target, string file, IDictionary<ConfigurationAttribute, string> keys)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                if (File.Exists(file))
                {
                    foreach (var line in File.ReadAllLines(file))
                    {
                        var split = line.IndexOf('=');
                        if (split > 0) values[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                    }
                }
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine("Settings " + file + " " + exception.Message, LogMode.Error, SourceThread.System);
            }
            if (!Apply(target, values, keys))
                Save(target, file, keys);
        }

        /// <summary>
        /// Sets the target's properties from the values held under their keys; a value that can't be
        /// read is logged and the property keeps its value. Returns false if a key was absent.
        /// </summary>
        public static bool Apply(object target, IDictionary<string, string> values, IDictionary<ConfigurationAttribute, string> keys)
        {
            var complete = true;
            foreach (var key in keys)
            {
                if (!values.TryGetValue(key.Key.ToString(), out var value))
                {
                    complete = false;
                    continue;
                }
                try
                {
                    var owner = Owner(target, key.Value, out var name);
                    var property = owner.GetType().GetProperty(name);
                    property.SetValue(owner, Parse(value, property.PropertyType), null);
                }
                catch (Exception exception)
                {
                    LogWriter.WriteLine("Settings " + key.Key + "=" + value + " " + exception.Message, LogMode.Error, SourceThread.System);
                }
            }
            return complete;
        }

        public static void Save(object target, string file, IDictionary<ConfigurationAttribute, string> keys)
        {
            try
            {
                File.WriteAllLines(file, keys.Select(key =>
                {
                    var owner = Owner(target, key.Value, out var name);
                    return key.Key + "=" + Format(owner.GetType().GetProperty(name).GetValue(owner, null));
                }));
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine("Settings " + file + " " + exception.Message, LogMode.Error, SourceThread.System);
            }
        }

        private static object Owner(object target, string path, out string name)
        {
            var dot = path.IndexOf('.');
            name = path.Substring(dot + 1);
            return dot < 0 ? target : target.GetType().GetProperty(path.Substring(0, dot)).GetValue(target, null);
        }

        internal static object Parse(string value, Type type)
        {
            if (type.IsEnum) return Enum.Parse(type, value, true);
            if (type == typeof(DateTime)) return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static string Format(object value)
        {
            return value is DateTime time ? time.ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
