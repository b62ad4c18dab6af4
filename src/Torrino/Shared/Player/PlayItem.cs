using System;
using System.IO;
using Torrino.Shared.Database;

namespace Torrino.Shared.Player
{
    /// <summary>
    /// One entry of a playlist: a track, advert, visual or other item the player can show or play.
    /// </summary>
    public class PlayItem : PlayItemBase
    {
        /// <summary>Extension a media file carries on disk while encryption is on.</summary>
        public const string EncryptedExtension = ".enc";

        public PlayItem()
        {
        }

        public PlayItem(string trackId, string fileName, string title)
        {
            TrackId = trackId;
            FileName = fileName;
            Title = title;
        }

        public PlayItem(string fileName, string extraData, PlayItemType mediaType)
        {
            FileName = fileName;
            ExtraData = extraData;
            MediaType = mediaType;
        }

        public PlayItem(PlayItemType mediaType)
        {
            MediaType = mediaType;
        }

        public string TrackId { get; set; } = "0";

        public int Index { get; set; }

        public string FileName { get; set; } = string.Empty;

        public string ServerPath { get; set; } = string.Empty;

        public string Artist { get; set; } = string.Empty;

        public string Title { get; set; } = string.Empty;

        public string Genre1 { get; set; } = string.Empty;

        public int ArtistId { get; set; }

        public int Bpm { get; set; }

        public bool Enabled { get; set; } = true;

        public bool Favorite { get; set; }

        public bool Played { get; set; }

        public bool Timed { get; set; }

        public bool HasAudio { get; set; }

        public bool HasVideo { get; set; }

        public bool IsVisual { get; set; }

        public bool IsVisible { get; set; }

        public bool IsParent { get; set; }

        public bool IsAdvert { get; set; }

        /// <summary>False for items with no local file (e.g. a web page), which skip the disk check.</summary>
        public bool FileExits { get; set; } = true;

        public bool ForcePlayLogging { get; set; }

        public PlayItemType MediaType { get; set; } = PlayItemType.Unknown;

        public int BaseMediaType { get; set; }

        /// <summary>Text carried with the item: the URL of a stream or web page, the message of a ticker.</summary>
        public string ExtraData { get; set; } = string.Empty;

        /// <summary>Length as "HH:mm:ss".</summary>
        public string Duration { get; set; } = string.Empty;

        public int DurationInSeconds { get; set; }

        public int DurationInMs { get; set; }

        public long PlayTimeInSeconds { get; set; }

        public long StartTimeInSeconds { get; set; }

        public long EndTimeInSeconds { get; set; }

        public DateTime DateTimePlayed { get; set; }

        public string PlayTime24Hrs { get; set; } = string.Empty;

        public string EndTime24Hrs { get; set; } = string.Empty;

        public int Seek { get; set; }

        public int CrossFade { get; set; }

        public int CueOut { get; set; }

        public int Progress { get; set; }

        public int PositionInSeconds { get; set; }

        public bool ValidMonday { get; set; }

        public bool ValidTuesday { get; set; }

        public bool ValidWednesday { get; set; }

        public bool ValidThursday { get; set; }

        public bool ValidFriday { get; set; }

        public bool ValidSaturday { get; set; }

        public bool ValidSunday { get; set; }

        public int ChannelTrackRequestId { get; set; }

        public Torrino.Shared.Discover.TrackRequestStatus TrackRequestStatusId { get; set; }

        /// <summary>
        /// Full path of the item's file: media folder, ServerPath, FileName, plus EncryptedExtension when
        /// encryption is on. Streams and web pages are plain text files and never carry it.
        /// </summary>
        public string LongFileName(string mediaPath, bool encryption)
        {
            var fileName = FileName;
            if (encryption && MediaType != PlayItemType.Streaming && MediaType != PlayItemType.Web)
            {
                fileName += EncryptedExtension;
            }

            return Path.Combine(mediaPath, ServerPath, fileName);
        }

        /// <summary>
        /// The zone's RAM-disk copy (ramDiskMediaPath/zone index/...) when a RAM disk is set, else the
        /// file in the media folder.
        /// </summary>
        public string LongFileName(string mediaPath, string ramDiskMediaPath, int channelIndex, bool encryption)
        {
            if (string.IsNullOrEmpty(ramDiskMediaPath))
            {
                return LongFileName(mediaPath, encryption);
            }

            return LongFileName(Path.Combine(ramDiskMediaPath, channelIndex.ToString()), encryption);
        }

        public string ToPlayBackLog(ProfileType profileType)
        {
            return profileType + " " + TrackId + " " + Artist + " - " + Title + " [" + FileName + "] " + Duration;
        }

        /// <summary>
        /// The type of a media file from its extension (an EncryptedExtension is looked through);
        /// Unknown for anything else.
        /// </summary>
        public PlayItemType ParseMediaType(string path, string fileName)
        {
            var name = Path.Combine(path, fileName);
            if (name.EndsWith(EncryptedExtension, StringComparison.OrdinalIgnoreCase))
            {
                name = name.Substring(0, name.Length - EncryptedExtension.Length);
            }

            switch (Path.GetExtension(name).ToLowerInvariant())
            {
                case ".mp3":
                case ".wav":
                case ".wma":
                case ".ogg":
                case ".m4a":
                case ".aac":
                case ".flac":
                    return PlayItemType.Audio;
                case ".mp4":
                case ".m4v":
                case ".avi":
                case ".wmv":
                case ".mpg":
                case ".mpeg":
                case ".mov":
                case ".mkv":
                    return PlayItemType.Video;
                case ".jpg":
                case ".jpeg":
                case ".png":
                case ".bmp":
                case ".gif":
                    return PlayItemType.Image;
                case ".url":
                case ".htm":
                case ".html":
                    return PlayItemType.Web;
                case ".isl":
                    return PlayItemType.Streaming;
                default:
                    return PlayItemType.Unknown;
            }
        }

        /// <summary>
        /// Readies a play request whose file sits in the folder path: takes the media type from the
        /// file (an unknown extension keeps the item's own), reads the address of a stream or web
        /// file into ExtraData with {LicenceKey}, {ZoneId} and {StoreId} filled in, and gives an item
        /// with no length of its own the parent's length.
        /// </summary>
        public void ParseMediaType(string path, string licenceKey, string zoneId, string storeId, int parentDurationInSeconds)
        {
            var mediaType = ParseMediaType(path, FileName);
            if (mediaType != PlayItemType.Unknown)
            {
                MediaType = mediaType;
            }

            if (MediaType == PlayItemType.Streaming || MediaType == PlayItemType.Web)
            {
                var file = Path.Combine(path, FileName);
                if (File.Exists(file))
                {
                    ExtraData = File.ReadAllText(file).Trim();
                }

                ExtraData = ExtraData.Replace("{LicenceKey}", licenceKey).Replace("{ZoneId}", zoneId).Replace("{StoreId}", storeId);
            }

            if (DurationInSeconds <= 0)
            {
                DurationInSeconds = parentDurationInSeconds;
            }
        }
    }
}
