using System.Drawing;
using System.Windows.Forms;

namespace DownloadPlayerWindows
{
    public static class UiHelper
    {
        /// <summary>
        /// Gives the control the skin's colour and font.
        /// </summary>
        public static void SkinControl(Control control, Color foreColor, Font font)
        {
            control.ForeColor = foreColor;
            control.Font = font;
        }

        /// <summary>
        /// A skin colour is written in HTML notation ("#RRGGBB" or a colour name).
        /// </summary>
        public static Color UiFromSkinColor(string skinColor)
        {
            return ColorTranslator.FromHtml(skinColor);
        }
    }
}
