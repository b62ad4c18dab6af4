/*
 * Filter and sort kinds, numbered from 1, so FilterEra is 3 and SortOrder is 4.
 */
using System.Runtime.Serialization;

namespace Torrino.Shared.Discover
{
    [DataContract(Name = "FilterType")]
    public enum FilterType
    {
        FilterTempo = 1,
        FilterGenre,
        FilterEra,
        SortOrder
    }
}
