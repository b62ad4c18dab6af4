using System.Collections.Generic;

namespace Torrino.Shared.Web
{
    /// <summary>
    /// A command the central service queues for the player, handed out at check-in: a player-wide
    /// command (ReloadSettings, Restart, MasterVolume, NetworkInformation) or, for a zone index of 1
    /// or more, the name of one of the zone's PlayerCommands, with its values.
    /// </summary>
    public class PlayerCommand
    {
        public int ZoneIndex { get; set; }

        public string Command { get; set; }

        public List<string> Values { get; set; }
    }
}
