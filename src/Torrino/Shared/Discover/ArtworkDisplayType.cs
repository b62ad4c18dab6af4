/*
 * Chooses what artwork to show; TrackArtwork implicitly takes the value 2.
 */
using System.Runtime.Serialization;

namespace Torrino.Shared.Discover
{
    [DataContract(Name = "ArtworkDisplayType")]
    public enum ArtworkDisplayType
    {
        NotApplicable = 0,
        StyleImages = 1,
        TrackArtwork
    }
}
