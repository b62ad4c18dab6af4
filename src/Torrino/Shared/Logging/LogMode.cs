/*
 * Log levels ordered by detail, from Critical = 0 up to Debug = 5.
 */
namespace Torrino.Shared.Logging
{
    public enum LogMode
    {
        Critical = 0,
        Error = 1,
        Warning = 2,
        Information = 3,
        Verbose = 4,
        Debug = 5,
    }
}
