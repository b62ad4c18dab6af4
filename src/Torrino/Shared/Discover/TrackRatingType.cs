/*
 * How tracks are rated: not at all, with five stars, or like/dislike.
 */
using System.Runtime.Serialization;

namespace Torrino.Shared.Discover
{
    [DataContract]
    public enum TrackRatingType
    {
        None = 0,
        FiveStarRating = 1,
        LikeDislike = 2
    }
}
