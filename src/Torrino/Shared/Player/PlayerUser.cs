/*
 * Enumeration of player user kinds; RemoteUser is its only member.
 */
namespace Torrino.Shared.Player
{
    public enum PlayerUser
    {
        RemoteUser
    }
}
