namespace DownloadPlayerWindows.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to Properties/Resources.resx.
    /// </summary>
    internal class Resources
    {
        internal static Icon icon_light => (Icon) new ResourceManager(typeof(Resources)).GetObject("icon_light");
    }
}
