using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Torrino.Shared.Logging;

namespace Torrino.Shared.Configuration
{
    /// <summary>
    /// Settings kept as one "Key=Value" line each in a text file a person can edit; blank lines and
    /// lines starting with # are skipped. Keys are ConfigurationAttribute names.
    /// </summary>
    public class KeyValueConfiguration : IConfiguration
    {
        private readonly List<string> _keys = new List<string>();
        private readonly Dictionary<string, string> _items = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public void Read(string file)
        {
            foreach (var line in File.ReadAllLines(file))
            {
                var text = line.Trim();
                var split = text.IndexOf('=');
                if (text.StartsWith("#") || split <= 0) continue;
                Set(text.Substring(0, split).Trim(), text.Substring(split + 1).Trim());
            }
        }

        public void Write(string file)
        {
            File.WriteAllText(file, ToString());
        }

        public object Get(string key, object backup)
        {
            return _items.TryGetValue(key, out var value) ? value : backup;
        }

        /// <summary>
        /// Sets the value, adding the key if it is absent.
        /// </summary>
        public void Set(string key, string item)
        {
            if (!_items.ContainsKey(key)) _keys.Add(key);
            _items[key] = item;
        }

        /// <summary>
        /// Adds the key only if it is absent; an existing value is kept.
        /// </summary>
        public void Add(string key, string value)
        {
            if (!_items.ContainsKey(key)) Set(key, value);
        }

        public override string ToString()
        {
            var text = new StringBuilder();
            foreach (var key in _keys)
                text.Append(key).Append('=').AppendLine(_items[key]);
            return text.ToString();
        }

        /// <summary>
        /// Reads the file into the target's properties named in keys ("CrossFade.Duration" reaches a
        /// property's property). The target's current values are the defaults: when the file is
        /// missing or lacks a key, it is written back with every value.
        /// </summary>
        public static void Load(object target, string file, IDictionary<ConfigurationAttribute, string> keys)
        {
            var configuration = new KeyValueConfiguration();
            try
            {
                if (File.Exists(file)) configuration.Read(file);
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine("Settings " + file + " " + exception.Message, LogMode.Error, SourceThread.System);
            }
            if (!Apply(target, configuration, keys))
                Save(target, file, keys);
        }

        /// <summary>
        /// Sets the target's properties from the keys the configuration holds; a value that can't be
        /// read is logged and the property keeps its value. Returns false if a key was absent.
        /// </summary>
        public static bool Apply(object target, IConfiguration configuration, IDictionary<ConfigurationAttribute, string> keys)
        {
            var complete = true;
            foreach (var key in keys)
            {
                var value = configuration.Get(key.Key.ToString(), null) as string;
                if (value == null)
                {
                    complete = false;
                    continue;
                }
                try
                {
                    var name = key.Value;
                    var owner = Owner(target, ref name);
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
                var configuration = new KeyValueConfiguration();
                foreach (var key in keys)
                {
                    var name = key.Value;
                    var owner = Owner(target, ref name);
                    configuration.Set(key.Key.ToString(), Format(owner.GetType().GetProperty(name).GetValue(owner, null)));
                }
                configuration.Write(file);
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine("Settings " + file + " " + exception.Message, LogMode.Error, SourceThread.System);
            }
        }

        private static object Owner(object target, ref string path)
        {
            var dot = path.IndexOf('.');
            if (dot < 0) return target;
            var owner = target.GetType().GetProperty(path.Substring(0, dot)).GetValue(target, null);
            path = path.Substring(dot + 1);
            return owner;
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
