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
    public class PlaylistGenerator
    {
        public enum PlaylistGeneratorMode
        {
            RetainPreviousState
        }

        public PlaylistGenerator(int channelIndex, string rootDirectory)
        {
        }

        public bool DailyPlaylist { get; set; }

        public List<PlayItem> Generate(int channelIndex, IDataSource database, int profileId, bool shuffle, ProfileType profileTypeId, bool distinct, int artistCollisionDepth, int trackCollisionDepth, bool evenChristmas, string playOrder, int bpmDirection, PlayHistory playback, bool featuredArtist, int featuredArtistMax, int insertRatioAudio, string mediaPath, int playlistDuration, bool encryption)
        {
            throw new NotImplementedException();
        }

        public List<PlayItem> GenerateState(int channelIndex, IDataSource database, int profileId, bool shuffle, ProfileType profileTypeId, bool distinct, int artistCollisionDepth, int trackCollisionDepth, bool evenChristmas, string playOrder, int bpmDirection, PlayHistory playback, bool featuredArtist, int featuredArtistMax, int insertRatioAudio, string mediaPath, int playlistDuration, bool encryption)
        {
            throw new NotImplementedException();
        }
    }
}
