using System;
using System.Collections.Generic;
using Torrino.Shared.Configuration;
using Torrino.Shared.Database;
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

namespace Torrino.Shared.Discover
{
    public class ZoneJukebox
    {
        public ZoneJukebox(string rootDirectory, int zoneId, DownloadConfiguration downloaderSettings)
        {
        }

        public event EventHandler<JukeboxEventArgs> MusicZoneRequestEvent;

        public Playlist Requests { get; set; }

        public List<TrackRequest> Rejects { get; set; }

        public bool Enabled { get; set; }

        public int SnapshotTimer { get; set; }

        public int PushSnapshotInSeconds { get; set; }

        public PlayItem NextPlay()
        {
            throw new NotImplementedException();
        }

        public object CreateSnapshot(int channelIndex, int zoneId, bool submitPrevious, ZoneInteractivityLevel interactivity, PlayItem playingNow, Playlist playlist, PlayHistory history, ProfileOverrideType overrideProfile, string playlistName, bool flag)
        {
            throw new NotImplementedException();
        }

        public void SubmitSnapshot(object snapshot)
        {
            throw new NotImplementedException();
        }

        public void ReorderRequest(int sourcePosition, int targetPosition, PlayItem nowPlaying)
        {
            throw new NotImplementedException();
        }

        public void RemoveRequest(int index, PlayItem nowPlaying)
        {
            throw new NotImplementedException();
        }

        public void ClearRequests()
        {
            throw new NotImplementedException();
        }
    }
}
