using System.Collections.Generic;
using Torrino.Shared.Web;

namespace Torrino.Shared.Server
{
    /// <summary>
    /// Collects the check-in status entries; the kind of each entry is the PlayerMessages name.
    /// </summary>
    public class MessageBuilder
    {
        public List<PlayerMessage> Messages { get; } = new List<PlayerMessage>();

        public void Add(int channelIndex, PlayerMessages type, string value)
        {
            Messages.Add(new PlayerMessage { ChannelIndex = channelIndex, MessageType = type.ToString(), Value = value });
        }
    }
}
