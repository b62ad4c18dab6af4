/*
 * User account state; Disabled follows Active and so equals 2.
 */
using System.Runtime.Serialization;

namespace Torrino.Shared.Discover
{
    [DataContract]
    public enum UserStatus
    {
        [EnumMember]
        Active = 1,
        [EnumMember]
        Disabled
    }
}
