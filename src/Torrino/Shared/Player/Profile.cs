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
    public class Profile
    {
        public Profile(int channelIndex, string applicationPath)
        {
        }

        public List<ProfileItem> Items { get; set; }

        public void Load(int channelIndex, IDataSource database, ProfileType profileType, DateTime date)
        {
            throw new NotImplementedException();
        }

        public ProfileItem CurrentProfile(bool flag)
        {
            throw new NotImplementedException();
        }

        public int PlaylistDuration(int profileId, bool flag)
        {
            throw new NotImplementedException();
        }

        public ProfileItem SelectProfileByName(string name)
        {
            throw new NotImplementedException();
        }

        public void Add(ProfileItem item)
        {
            throw new NotImplementedException();
        }
    }
}
