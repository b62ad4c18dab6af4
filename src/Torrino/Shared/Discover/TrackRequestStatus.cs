/*
 * States of a track request, from requested or rejected through retrieval to success, with
 * explicit values from 0 to 6.
 */
using System.Runtime.Serialization;

namespace Torrino.Shared.Discover
{
    [DataContract]
    public enum TrackRequestStatus
    {
        [EnumMember]
        NotApplicable = 0,
        [EnumMember]
        Requested = 1,
        [EnumMember]
        Rejected = 2,
        [EnumMember]
        Profiled = 3,
        [EnumMember]
        Manual = 4,
        [EnumMember]
        RequestRetrieved = 5,
        [EnumMember]
        RequestSuccessful = 6
    }
}
