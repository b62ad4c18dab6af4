using System;
using Torrino.Shared.Player.Command;

namespace Torrino.Shared.Player
{
    /// <summary>
    /// A command the zone runs when a touch or key (Key) comes in or a file (FileName) plays.
    /// </summary>
    public class InterruptItem
    {
        public string Key { get; set; }

        public string FileName { get; set; }

        public PlayerCommands CommandId { get; set; }

        /// <summary>The command's arguments as stored, separated by '|'.</summary>
        public string Arguments { get; set; }

        public object[] Args()
        {
            if (string.IsNullOrEmpty(Arguments))
            {
                return new object[0];
            }

            return Arguments.Split(new[] { '|' }, StringSplitOptions.None);
        }

        public ChannelCommand Command()
        {
            return new ChannelCommand(CommandId, Args());
        }

        public override string ToString()
        {
            return CommandId + " " + Arguments;
        }
    }
}
