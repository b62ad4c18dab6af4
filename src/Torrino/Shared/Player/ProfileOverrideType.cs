/*
 * Lists five ways a profile can be overridden; TimeTable is the zero default.
 */
namespace Torrino.Shared.Player
{
    public enum ProfileOverrideType
    {
        TimeTable,
        Profile,
        User,
        UserEvent,
        UserLoopProfile
    }
}
