/*
 * Wraps a single crossfade duration as one settable integer property.
 */
namespace Torrino.Shared.Player
{
    public class CrossFade
    {
        public int Duration { get; set; }
    }
}
