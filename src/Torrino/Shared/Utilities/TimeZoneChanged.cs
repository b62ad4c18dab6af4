using System;

namespace Torrino.Shared.Utilities
{
    /// <summary>
    /// Notices a change of the machine's time zone.
    /// </summary>
    public class TimeZoneChanged
    {
        private string _zone = Current();

        /// <summary>True once after the local time zone has changed since the last look.</summary>
        public bool Changed()
        {
            TimeZoneInfo.ClearCachedData();
            var zone = Current();
            if (zone == _zone)
            {
                return false;
            }

            _zone = zone;
            return true;
        }

        private static string Current()
        {
            return TimeZoneInfo.Local.Id + " " + TimeZoneInfo.Local.BaseUtcOffset;
        }
    }
}
