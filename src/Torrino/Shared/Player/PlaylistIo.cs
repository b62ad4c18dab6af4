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
using Torrino.Shared.Discover;

namespace Torrino.Shared.Player
{
    public class PlaylistIo
    {
        public PlaylistIo(int channelIndex, string rootDirectory)
        {
        }

        public List<ProfileItem> UserPlaylists { get; set; }

        public Profile PlayerEvents { get; set; }

        public List<PlayItem> PlayerFavorites { get; set; }

        public List<PlayItem> PlayerDisabled { get; set; }

        public List<PlayItem> PlayerSkipped { get; set; }

        public string[] ReadChannelExceptions(int channelIndex, MusicExceptionType type)
        {
            throw new NotImplementedException();
        }

        public void AppendChannelExceptions(int channelIndex, string fileName, MusicExceptionType type)
        {
            throw new NotImplementedException();
        }

        public void RemoveChannelExceptions(int channelIndex, string fileName, MusicExceptionType type)
        {
            throw new NotImplementedException();
        }

        public void LoadExceptionList(int channelIndex, IDataSource database)
        {
            throw new NotImplementedException();
        }

        public void LoadPlaylists(IDataSource database)
        {
            throw new NotImplementedException();
        }

        public bool IsDisabled(int channelIndex, PlayItem item)
        {
            throw new NotImplementedException();
        }

        public ProfileItem SelectUserPlaylistByName(string name)
        {
            throw new NotImplementedException();
        }

        public List<ZonePlaylist> GetPlaylistsForSync(int channelIndex)
        {
            throw new NotImplementedException();
        }

        public void SynchronisePlaylists(int channelIndex, IDataSource database, List<ZonePlaylist> playlists)
        {
            throw new NotImplementedException();
        }

        public void RemoveUserPlaylist(string name)
        {
            throw new NotImplementedException();
        }

        public void SavePlaylist(string name, string[] tracks)
        {
            throw new NotImplementedException();
        }

        public void SavePlaylist(string name, List<PlayItem> tracks, List<QueryRecord> styles, List<QueryRecord> eras, List<QueryRecord> bpms)
        {
            throw new NotImplementedException();
        }
    }
}
