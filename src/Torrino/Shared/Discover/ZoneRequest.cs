using System.Collections.Generic;

namespace Torrino.Shared.Discover
{
    /// <summary>
    /// A zone's new requests, as the Discover service hands them out.
    /// </summary>
    public class ZoneRequest
    {
        public List<TrackRequest> RequestedTracks { get; set; }

        /// <summary>
        /// How many of the tracks played before are checked for collisions.
        /// </summary>
        public int MaxNumberOfPreviousTracks { get; set; }
    }
}
