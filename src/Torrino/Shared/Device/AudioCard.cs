/*
 * Holds an audio output's name, device and channel identity, and its output mode; it has no logic.
 */
using Torrino.Shared.Video;

namespace Torrino.Shared.Device
{
    public class AudioCard
    {
        public string Name { get; set; }

        public int DeviceId { get; set; }

        public int ChannelId { get; set; }

        public PlayerOutputMode Mode { get; set; }

        public string Channel { get; set; }
    }
}
