using System.IO;

namespace Torrino.Shared.Common
{
    /// <summary>
    /// Names of the folders the player keeps under its application folder and finds on an update device.
    /// </summary>
    public static class Folders
    {
        public static readonly string DirSeperator = Path.DirectorySeparatorChar.ToString();

        public const string DirMedia = "media";

        public const string DirImages = "images";

        public const string DirUpdateOffline = "update";
    }
}
