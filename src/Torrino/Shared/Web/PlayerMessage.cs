namespace Torrino.Shared.Web
{
    /// <summary>
    /// One check-in status entry: the zone it is about (0 for the platform), its kind and its value.
    /// </summary>
    public class PlayerMessage
    {
        public int ChannelIndex { get; set; }

        public string MessageType { get; set; }

        public string Value { get; set; }
    }
}
