using System.Runtime.Serialization;

namespace Torrino.Shared.Player
{
    /// <summary>
    /// The different media types, both playlist, web and visuals
    /// </summary>
    [DataContract(Name = "MediaType")]
    public enum MediaType
    {
        /// <summary>
        /// Starts at 1, so zero is not a valid media type.
        /// </summary>
        [EnumMember]
        Music=1,
        [EnumMember]
        Advert,
        [EnumMember]
        Visual,
        [EnumMember]
        Scene,
        [EnumMember]
        Image,
        /// <summary>
        /// Shows details of the playing track, not a media file.
        /// </summary>
        [EnumMember]
        TrackPlayingInfo,
        [EnumMember]
        WebsiteUrl,
        [EnumMember]
        UserCanvas,
        /// <summary>
        /// Appended last so earlier values keep their numbers.
        /// </summary>
        [EnumMember]
        App
    }
}
