using System;
using System.Collections.Generic;
using Torrino.Shared.Configuration;
using Torrino.Shared.Device;
using Torrino.Shared.Downloader;
using Torrino.Shared.EventArg;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using Torrino.Shared.Player.App;
using Torrino.Shared.Player.Command;
using Torrino.Shared.Server;
using Torrino.Shared.Utilities;
using Torrino.Shared.Video;
using Torrino.Shared.Models.Common;
using Torrino.Shared.Models.Ui;
using Torrino.Shared.Web;
using Torrino.Shared.Web.Api;
using Torrino.Shared.Discover;

namespace Torrino.Shared.Database
{
    public class SqliteDatabase : IDataSource
    {
        public SqliteDatabase(int channelIndex, string dataSource)
        {
        }

        public string DataSource { get; set; }

        public int PlaylistId(string dateRequired)
        {
            throw new NotImplementedException();
        }

        public int ProfileCount(string id)
        {
            throw new NotImplementedException();
        }

        public List<string> ProfileRefs(string id)
        {
            throw new NotImplementedException();
        }

        public int PlaylistCount(string id)
        {
            throw new NotImplementedException();
        }

        public List<ProfileItem> LoadTimeTable(ProfileType id, DateTime date)
        {
            throw new NotImplementedException();
        }

        public List<TrackInfo> LoadDownloads()
        {
            throw new NotImplementedException();
        }

        public List<TrackInfo> LoadEventTracks()
        {
            throw new NotImplementedException();
        }

        public List<InterruptItem> LoadInterrupts()
        {
            throw new NotImplementedException();
        }

        public List<PlayItem> LoadPlaylist(int playlistId)
        {
            throw new NotImplementedException();
        }

        public List<PlayItem> LoadSkins()
        {
            throw new NotImplementedException();
        }

        public List<PlayItem> LoadPlaylist(int profileId, ProfileType profileTypeId, bool distinct, int playOrderId)
        {
            throw new NotImplementedException();
        }

        public List<string> LoadReferencePlaylist(int profileId, ProfileType profileTypeId, bool distinct, int playOrderId)
        {
            throw new NotImplementedException();
        }

        public List<PlayItem> LoadAdverts()
        {
            throw new NotImplementedException();
        }

        public List<PlayItem> LoadTimedAdverts()
        {
            throw new NotImplementedException();
        }

        public List<PlayItem> LoadVisuals(ProfileType visualType, int profileId)
        {
            throw new NotImplementedException();
        }

        public List<PlayItem> LoadDistinctAdverts()
        {
            throw new NotImplementedException();
        }

        public List<PlayItem> LoadLibrary()
        {
            throw new NotImplementedException();
        }

        public List<PlayItem> LoadEra(string era)
        {
            throw new NotImplementedException();
        }

        public List<PlayItem> LoadGenre(string genre)
        {
            throw new NotImplementedException();
        }

        public List<PlayItem> LoadTitle(string title)
        {
            throw new NotImplementedException();
        }

        public List<PlayItem> LoadArtist(string artist)
        {
            throw new NotImplementedException();
        }

        public PlayItem LoadReference(string reference)
        {
            throw new NotImplementedException();
        }

        public List<QueryRecord> GetStyles()
        {
            throw new NotImplementedException();
        }

        public List<QueryRecord> GetEras()
        {
            throw new NotImplementedException();
        }

        public List<QueryRecord> GetBpms()
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}
