/*
 * Lists ten playlist query kinds; None is zero, the enum's default value.
 */
namespace Torrino.Shared.Player
{
    public enum PlaylistQueryType
    {
        None,
        Skin,
        Artist,
        Title,
        Genre,
        Era,
        EraBasic,
        BpmBasic,
        Bpm,
        All
    }
}
