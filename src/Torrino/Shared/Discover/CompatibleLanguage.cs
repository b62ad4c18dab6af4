/*
 * Languages listed as data-contract members, numbered from English = 1 through Spanish = 7, so a
 * zero value matches no named member.
 */
using System.Runtime.Serialization;

namespace Torrino.Shared.Discover
{
    [DataContract(Name = "CompatibleLanguage")]
    public enum CompatibleLanguage
    {
        [EnumMember]
        English = 1,

        [EnumMember]
        ChineseSimplified,

        [EnumMember]
        ChineseTraditional,

        [EnumMember]
        French,

        [EnumMember]
        German,

        [EnumMember]
        Japanese,

        [EnumMember]
        Spanish
    }
}
