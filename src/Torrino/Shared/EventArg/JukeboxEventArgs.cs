/*
 * Carries a zone's fetched Discover requests to MusicZoneRequestEvent handlers.
 */
using System;
using Torrino.Shared.Discover;

namespace Torrino.Shared.EventArg
{
    public class JukeboxEventArgs : EventArgs
    {
        public ZoneRequest ZoneRequest { get; set; }
    }
}
