/*
 * Adds nothing: it is GeneralConfiguration under the type name the program uses.
 */
namespace Torrino.Shared.Configuration
{
    public class GeneralSettings : GeneralConfiguration
    {
    }
}
