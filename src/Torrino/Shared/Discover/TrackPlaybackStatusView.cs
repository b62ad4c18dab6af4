/*
 * Selects which playback positions to show. The single positions use the same numbers as
 * TrackPlaybackStatus (Now 1, Next 2, Previous 3), and values 4 to 6 name pairs of them.
 */
using System.Runtime.Serialization;

namespace Torrino.Shared.Discover
{
    [DataContract(Name = "TrackPlaybackStatusView")]
    public enum TrackPlaybackStatusView
    {
        [EnumMember]
        All = 0,
        [EnumMember]
        Now = 1,
        [EnumMember]
        Next = 2,
        [EnumMember]
        Previous = 3,
        [EnumMember]
        NowAndNext = 4,
        [EnumMember]
        NowAndPrevious = 5,
        [EnumMember]
        PreviousAndNext = 6
    }
}
