/*
 * Data-contract enum naming source applications; Unknown has value zero, so it is the default for
 * an unset field.
 */
using System.Runtime.Serialization;

namespace Torrino.Shared.Discover
{
    [DataContract]
    public enum ApplicationSource
    {
        [EnumMember]
        Unknown,

        [EnumMember]
        TorrinoOnline,

        [EnumMember]
        RalleriaOnlne,

        [EnumMember]
        AllaRelOnline,

        [EnumMember] 
        JukeboxApp,

        [EnumMember]
        DownloadPlayer
    }
}
