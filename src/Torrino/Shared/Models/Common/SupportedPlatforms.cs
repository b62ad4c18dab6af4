/*
 * Target platforms with fixed ids; Unknown is -1, and Test takes 0, the default value.
 */
namespace Torrino.Shared.Models.Common
{
    public enum SupportedPlatforms
    {
        Unknown = -1,
        Test =0,
        Windows =1,
        Android = 2,
        Ios = 3,
        Linux = 4,
        Osx = 5,
        WebOs = 6,
        Tizen = 7,
        Axis = 8
    }
}
