using System;
using System.Collections.Generic;
using Torrino.Shared.Configuration;
using Torrino.Shared.Database;
using Torrino.Shared.Device;
using Torrino.Shared.Downloader;
using Torrino.Shared.EventArg;
using Torrino.Shared.Logging;
using Torrino.Shared.Player.App;
using Torrino.Shared.Player.Command;
using Torrino.Shared.Server;
using Torrino.Shared.Utilities;
using Torrino.Shared.Video;
using Torrino.Shared.Models.Common;
using Torrino.Shared.Models.Ui;
using Torrino.Shared.Web;
using Torrino.Shared.Web.Api;

namespace Torrino.Shared.Player
{
    public class PlayItem : PlayItemBase
    {
        public PlayItem()
        {
        }

        public PlayItem(string trackId, string fileName, string title)
        {
        }

        public PlayItem(string fileName, string extraData, PlayItemType mediaType)
        {
        }

        public PlayItem(PlayItemType mediaType)
        {
        }

        public string TrackId { get; set; }

        public int Index { get; set; }

        public string FileName { get; set; }

        public string ServerPath { get; set; }

        public string Artist { get; set; }

        public string Title { get; set; }

        public string Genre1 { get; set; }

        public int ArtistId { get; set; }

        public int Bpm { get; set; }

        public bool Enabled { get; set; }

        public bool Favorite { get; set; }

        public bool Played { get; set; }

        public bool Timed { get; set; }

        public bool HasAudio { get; set; }

        public bool HasVideo { get; set; }

        public bool IsVisual { get; set; }

        public bool IsVisible { get; set; }

        public bool IsParent { get; set; }

        public bool IsAdvert { get; set; }

        public bool FileExits { get; set; }

        public bool ForcePlayLogging { get; set; }

        public PlayItemType MediaType { get; set; }

        public int BaseMediaType { get; set; }

        public string ExtraData { get; set; }

        public string Duration { get; set; }

        public int DurationInSeconds { get; set; }

        public int DurationInMs { get; set; }

        public long PlayTimeInSeconds { get; set; }

        public long StartTimeInSeconds { get; set; }

        public long EndTimeInSeconds { get; set; }

        public DateTime DateTimePlayed { get; set; }

        public string PlayTime24Hrs { get; set; }

        public string EndTime24Hrs { get; set; }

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

        public string LongFileName(string mediaPath, bool encryption)
        {
            throw new NotImplementedException();
        }

        public string LongFileName(string mediaPath, string ramDiskMediaPath, int channelIndex, bool encryption)
        {
            throw new NotImplementedException();
        }

        public string ToPlayBackLog(ProfileType profileType)
        {
            throw new NotImplementedException();
        }

        public PlayItemType ParseMediaType(string path, string fileName)
        {
            throw new NotImplementedException();
        }

        public void ParseMediaType(string path, string licenceKey, string zoneId, string storeId, int parentDurationInSeconds)
        {
            throw new NotImplementedException();
        }
    }
}
