/*
 * Lists kinds of status entry; MessageBuilder sends each member's name as text, so renaming one
 * changes what is sent.
 */
namespace Torrino.Shared.Server
{
    public enum PlayerMessages
    {
        PlatformVersion,
        Error,
        PowerState,
        AudioConnection,
        VideoConnection
    }
}
