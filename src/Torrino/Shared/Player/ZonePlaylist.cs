using System.Collections.Generic;

namespace Torrino.Shared.Player
{
    /// <summary>
    /// A user playlist as exchanged with the central service.
    /// </summary>
    public class ZonePlaylist
    {
        public string Name { get; set; }

        /// <summary>Track references (file names or track ids), one per track.</summary>
        public List<string> Tracks { get; set; } = new List<string>();

        /// <summary>Deleted on the player; the service is to delete it too.</summary>
        public bool Deleted { get; set; }
    }
}
