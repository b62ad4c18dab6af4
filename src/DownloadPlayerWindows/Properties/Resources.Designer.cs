namespace DownloadPlayerWindows.Properties
{
    using System.Drawing;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to Properties/Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager =>
            _resourceManager ?? (_resourceManager = new ResourceManager("DownloadPlayerWindows.Properties.Resources", typeof(Resources).Assembly));

        internal static Icon icon_light => (Icon) ResourceManager.GetObject("icon_light");
    }
}
