using System;
using System.Collections.Generic;
using Torrino.Shared.Database;

namespace Torrino.Shared.Player
{
    /// <summary>
    /// The zone's interrupts, from its database.
    /// </summary>
    public class PlayerInterrupts
    {
        private List<InterruptItem> _items = new List<InterruptItem>();

        public PlayerInterrupts(int channelIndex, string rootDirectory)
        {
        }

        public int Count => _items.Count;

        /// <summary>True while interrupt content is playing, so the zone reports it as now playing.</summary>
        public bool ReadInterrupt => InterruptPlaying && PlayingInterrupt != null;

        public bool InterruptPlaying { get; set; }

        public PlayItem PlayingInterrupt { get; set; }

        public void Load(IDataSource database)
        {
            _items = database.LoadInterrupts();
        }

        /// <summary>The interrupt run when the file plays, or null.</summary>
        public InterruptItem FindAsset(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            return _items.Find(i => string.Equals(i.FileName, fileName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The interrupt for a touch, key or file name, or null.</summary>
        public InterruptItem Find(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            return _items.Find(i => string.Equals(i.Key, key, StringComparison.OrdinalIgnoreCase))
                   ?? FindAsset(key);
        }
    }
}
