namespace Torrino.Shared.Discover
{
    /// <summary>
    /// One requested track; TrackRejectionMessageId is set by the zone when it refuses it.
    /// </summary>
    public class TrackRequest
    {
        public int TrackId { get; set; }

        public int ChannelTrackRequestId { get; set; }

        public TrackRejectionMessage TrackRejectionMessageId { get; set; }
    }
}
