using System;

namespace Torrino.Shared.Web
{
    /// <summary>
    /// A zone as the central service knows it. LastUpdated is when its data.db last changed there.
    /// </summary>
    public class ZoneCore
    {
        public DateTime LastUpdated { get; set; }

        public int ChannelGroupId { get; set; }

        public int ZoneId { get; set; }

        public string ZoneName { get; set; }

        public long LastDistributionProjectId { get; set; }
    }
}
