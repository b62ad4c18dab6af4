using System.Drawing;

namespace Torrino.Shared.Player
{
    /// <summary>
    /// Colours (HTML notation, e.g. "#FFFFFF") and fonts of the windows.
    /// </summary>
    public class Skin
    {
        public string TextColor1 { get; set; } = "#FFFFFF";

        public string BackgroundColor1 { get; set; } = "#202020";

        public Font FontHeading1 { get; set; } = new Font(FontFamily.GenericSansSerif, 12);
    }
}
