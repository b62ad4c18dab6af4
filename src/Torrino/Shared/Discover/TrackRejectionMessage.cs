/*
 * Reasons a track request can be refused, from collisions and media missing from the zone or
 * player to user, server or queue limits. Values are explicit from 0 to 9, with NotApplicable as
 * the zero default.
 */
using System.Runtime.Serialization;

namespace Torrino.Shared.Discover
{
    [DataContract]
    public enum TrackRejectionMessage
    {
        [EnumMember]
        NotApplicable = 0,
        [EnumMember]
        CurrentlyPlaying = 1,
        [EnumMember]
        AlreadyRequested = 2,
        [EnumMember]
        FailedOnCollision = 3,
        [EnumMember]
        MissingFromZoneCollection = 4,
        [EnumMember]
        MissingFromPlayer = 5,
        [EnumMember]
        UserRejected = 6,
        [EnumMember]
        ServerRejected = 7,
        [EnumMember]
        UserDisabled = 8,
        [EnumMember]
        QueueMaxReached = 9
        
    }
}
