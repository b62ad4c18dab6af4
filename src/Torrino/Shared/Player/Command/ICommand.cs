/*
 * A handler runs one queued ChannelCommand against a zone's SharedPlayerChannel.
 */
using Torrino.Shared.Player.App;

namespace Torrino.Shared.Player.Command
{
    public interface ICommand
    {
        bool Run(SharedPlayerChannel channel, ChannelCommand command);
    }
}
