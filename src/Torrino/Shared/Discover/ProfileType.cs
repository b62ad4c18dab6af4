/*
 * Kinds of schedule and user profile, serialized under the contract name ProfileTypeId. Values are
 * explicit and run from 0 to 15 in order, so a stored int maps straight to a member.
 */
using System.Runtime.Serialization;

namespace Torrino.Shared.Discover
{
    [DataContract(Name = "ProfileTypeId")]
    public enum ProfileType
    {
        NotApplicable = 00,
        ProfiledMusic = 01,
        AdvertSchedule = 02,
        SpecialEvent = 03,
        VisualSchedule = 04,
        UserPlaylist = 05,        
        Stations = 06,
        Blocks = 07,        
        Genres = 08,        
        Favourites = 09,  
        Dayparts = 10,
        Timeslots = 11,
        UserFavourites = 12,
        UserDisabled = 13,
        UserDisabledArtists = 14,
        UserSkipped = 15
    }
}
