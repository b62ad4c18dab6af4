using System;
using Torrino.Shared.Database;

namespace Torrino.Shared.Player
{
    /// <summary>
    /// A timetable slot, event playlist or user playlist: which profile plays, how, and from when.
    /// </summary>
    public class ProfileItem
    {
        public int ProfileId { get; set; }

        public ProfileType ProfileTypeId { get; set; }

        public string PlaylistName { get; set; }

        public string PlaylistFileName { get; set; }

        public bool Shuffle { get; set; }

        public string PlayOrder { get; set; }

        public int BpmOrder { get; set; }

        public bool Deleted { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime ResumeProfileTime { get; set; }
    }
}
