using System.Drawing;

namespace Torrino.Shared.Player
{
    /// <summary>
    /// Colours (HTML notation, e.g. "#FFFFFF") and fonts of the windows.
    /// </summary>
    public class Skin
    {
        public string TextColor1 { get; } = "#FFFFFF";

        public string BackgroundColor1 { get; } = "#202020";

        public Font FontHeading1 { get; } = new Font(FontFamily.GenericSansSerif, 12);
    }
}
