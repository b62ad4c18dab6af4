/*
 * Lists four ways a profile can resume; Day is the zero default value.
 */
namespace Torrino.Shared.Player
{
    public enum ProfileResumeType
    {
        Day,
        Never,
        Time,
        TimeSlot
    }
}
