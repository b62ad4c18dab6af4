/*
 * Available brands, implicitly numbered from Torrino = 0.
 */
namespace Torrino.Shared.Models.Drawing
{
    public enum Branding
    {
        Torrino,
        Ralleria,
        Bririren,
    }
}
