/*
 * Position of a track relative to playback, plus Rejected; NotApplicable is zero and so is the
 * default.
 */
using System.Runtime.Serialization;

namespace Torrino.Shared.Discover
{
    [DataContract]
    public enum TrackPlaybackStatus
    {
        [EnumMember]
        NotApplicable = 0,
        [EnumMember]
        Now = 1,
        [EnumMember]
        Next = 2,        
        [EnumMember]
        Previous = 3,
        [EnumMember]
        Rejected = 4
    }
}
