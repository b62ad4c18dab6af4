/*
 * How far a zone accepts interaction, from read-only to fully interactive, plus suspended, offline
 * and non-interactive playlist states, numbered 0 to 5.
 */
using System.Runtime.Serialization;

namespace Torrino.Shared.Discover
{
    [DataContract]
    public enum ZoneInteractivityLevel
    {
        [EnumMember]
        NotApplicable = 0,
        [EnumMember]
        ReadOnly = 1,
        [EnumMember]
        FullInteractive = 2,
        [EnumMember]
        SuspendedByUserOnPlayer = 3,
        [EnumMember]
        Offline = 4,
        [EnumMember]
        NonInteractivePlaylist = 5//AdminMode, no user added tracks
    }
}
