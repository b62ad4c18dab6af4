/*
 * Declares an empty class with no members, so it carries no data.
 */
namespace Torrino.Shared.Web
{
    public class PlayerInfoCore
    {
    }
}
