/*
 * Marks whether a command's payload is written as hex or as a plain string.
 */
namespace Torrino.Shared.Configuration
{
    public enum CommandType
    {
        Hex,
        String
    }
}
