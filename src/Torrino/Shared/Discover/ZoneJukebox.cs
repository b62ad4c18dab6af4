using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Torrino.Shared.Configuration;
using Torrino.Shared.EventArg;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using Torrino.Shared.Web;
using Torrino.Shared.Web.Api;

namespace Torrino.Shared.Discover
{
    /// <summary>
    /// A zone's jukebox (Discover). While Enabled it asks the Discover service for the zone's new
    /// requests every RequestIntervalInSeconds and raises MusicZoneRequestEvent with them; the
    /// handler queues the accepted ones in Requests and adds the refused ones to Rejects. Snapshots
    /// of what plays, what is queued, what played and what was refused are posted back.
    /// </summary>
    public class ZoneJukebox
    {
        private const int RequestIntervalInSeconds = 5;

        /// <summary>
        /// How many of the tracks played before a snapshot sends.
        /// </summary>
        private const int PreviousTracks = 10;

        private readonly int _zoneId;
        private readonly WebApiClient _client;
        private readonly Timer _requestTimer;

        public ZoneJukebox(string rootDirectory, int zoneId, DownloadConfiguration downloaderSettings)
        {
            _zoneId = zoneId;
            _client = new WebApiClient(new WebApiClientConnectionSettings { BaseUrl = DownloadPlayer.GeneralSettings.ServiceUrl });
            Requests = new Playlist(rootDirectory);
            _requestTimer = new Timer(RequestTimerTick, null, TimeSpan.FromSeconds(RequestIntervalInSeconds), Timeout.InfiniteTimeSpan);
        }

        public event EventHandler<JukeboxEventArgs> MusicZoneRequestEvent;

        /// <summary>
        /// The queue of accepted requests; the first plays next.
        /// </summary>
        public Playlist Requests { get; }

        /// <summary>
        /// Refused requests with their reason, sent with the next snapshot.
        /// </summary>
        public List<TrackRequest> Rejects { get; } = new List<TrackRequest>();

        /// <summary>
        /// False while paused: no new requests are fetched (they wait at the service).
        /// </summary>
        public bool Enabled { get; set; } = true;

        public int SnapshotTimer { get; set; }

        public int PushSnapshotInSeconds { get; } = 60;

        /// <summary>
        /// Takes the first queued request off the queue (a Discover request is then successful).
        /// </summary>
        public PlayItem NextPlay()
        {
            var item = Requests.Items[0];
            Requests.Remove(0);
            if (item.TrackRequestStatusId == TrackRequestStatus.RequestRetrieved)
            {
                item.TrackRequestStatusId = TrackRequestStatus.RequestSuccessful;
            }

            return item;
        }

        /// <summary>
        /// The zone's state for the Discover service: the track playing (Now), the queued requests
        /// and the playlist's next track (Next), the tracks played before, most recent first
        /// (Previous, up to PreviousTracks), and the refused requests with their reason (Rejected).
        /// With submitPrevious the previous tracks go only with a track change (changeTrack);
        /// otherwise with every snapshot. A paused jukebox reports SuspendedByUserOnPlayer.
        /// </summary>
        public object CreateSnapshot(int channelIndex, int zoneId, bool submitPrevious, ZoneInteractivityLevel interactivity, PlayItem playingNow, Playlist playlist, PlayHistory history, ProfileOverrideType overrideProfile, string playlistName, bool changeTrack)
        {
            var snapshot = new Snapshot
            {
                ZoneId = zoneId,
                Interactivity = Enabled ? interactivity : ZoneInteractivityLevel.SuspendedByUserOnPlayer,
                OverrideProfile = overrideProfile,
                PlaylistName = playlistName
            };

            try
            {
                if (!string.IsNullOrEmpty(playingNow?.FileName))
                {
                    snapshot.Tracks.Add(ToTrack(playingNow, TrackPlaybackStatus.Now));
                }

                foreach (var item in Requests.Items.ToArray())
                {
                    var track = ToTrack(item, TrackPlaybackStatus.Next);
                    if (item.TrackRequestStatusId == TrackRequestStatus.NotApplicable)
                    {
                        // Queued on the player (QueueByFileName), not requested through Discover.
                        track.TrackRequestStatusId = TrackRequestStatus.Manual;
                    }

                    snapshot.Tracks.Add(track);
                }

                var next = playlist.NextTrack(channelIndex);
                if (!string.IsNullOrEmpty(next?.FileName))
                {
                    snapshot.Tracks.Add(ToTrack(next, TrackPlaybackStatus.Next));
                }

                if (!submitPrevious || changeTrack)
                {
                    var count = 0;
                    for (var i = history.Items.Count - 1; i >= 0 && count < PreviousTracks; i--)
                    {
                        if (ReferenceEquals(history.Items[i], playingNow))
                        {
                            continue;
                        }

                        snapshot.Tracks.Add(ToTrack(history.Items[i], TrackPlaybackStatus.Previous));
                        count++;
                    }
                }

                lock (Rejects)
                {
                    snapshot.SentRejects.AddRange(Rejects);
                }

                foreach (var reject in snapshot.SentRejects)
                {
                    snapshot.Tracks.Add(new SnapshotTrack
                    {
                        TrackId = reject.TrackId,
                        ChannelTrackRequestId = reject.ChannelTrackRequestId,
                        TrackPlaybackStatusId = TrackPlaybackStatus.Rejected,
                        TrackRequestStatusId = TrackRequestStatus.Rejected,
                        TrackRejectionMessageId = reject.TrackRejectionMessageId
                    });
                }
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine(channelIndex, "CreateSnapshot " + exception.Message, LogMode.Error, SourceThread.Player);
            }

            return snapshot;
        }

        /// <summary>
        /// Posts the snapshot to the Discover service on a pool thread, so playback does not wait.
        /// Once the service has it, the rejects it carried are cleared.
        /// </summary>
        public void SubmitSnapshot(object snapshot)
        {
            var zoneSnapshot = (Snapshot)snapshot;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    var json = JsonConvert.SerializeObject(zoneSnapshot, new StringEnumConverter());
                    if (_client.Request("POST", "discover/" + _zoneId + "/snapshot", json, 0) == null)
                    {
                        return;
                    }

                    lock (Rejects)
                    {
                        Rejects.RemoveAll(reject => zoneSnapshot.SentRejects.Contains(reject));
                    }
                }
                catch (Exception exception)
                {
                    LogWriter.WriteLine("SubmitSnapshot " + exception.Message, LogMode.Error, SourceThread.Api);
                }
            });
        }

        /// <summary>
        /// Moves the queued request at sourcePosition to targetPosition; a target out of the queue
        /// is ignored (the request would be lost). Play times are counted again from the track playing.
        /// </summary>
        public void ReorderRequest(int sourcePosition, int targetPosition, PlayItem nowPlaying)
        {
            if (targetPosition >= Requests.Count)
            {
                return;
            }

            var item = Requests.Items[sourcePosition];
            Requests.Remove(sourcePosition);
            Requests.Insert(item, targetPosition);
            Requests.ResetPlayTimeInSeconds(nowPlaying);
        }

        /// <summary>
        /// Removes the queued request at index.
        /// </summary>
        public void RemoveRequest(int index, PlayItem nowPlaying)
        {
            Requests.Remove(index);
            Requests.ResetPlayTimeInSeconds(nowPlaying);
        }

        public void ClearRequests()
        {
            Requests.Clear();
        }

        /// <summary>
        /// Fetches the zone's new requests while Enabled and raises MusicZoneRequestEvent with
        /// them, then waits for the next turn (turns never overlap).
        /// </summary>
        private void RequestTimerTick(object state)
        {
            try
            {
                if (Enabled && _client.Initialized())
                {
                    var json = _client.Request("GET", "discover/" + _zoneId + "/requests", null, 0);
                    var zoneRequest = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<ZoneRequest>(json);

                    if (zoneRequest?.RequestedTracks != null && zoneRequest.RequestedTracks.Count > 0)
                    {
                        LogWriter.WriteLine("Discover zone " + _zoneId + ": " + zoneRequest.RequestedTracks.Count + " request(s)", LogMode.Information, SourceThread.Api);

                        // The handler adds to Rejects, which SubmitSnapshot clears on another thread.
                        lock (Rejects)
                        {
                            MusicZoneRequestEvent?.Invoke(this, new JukeboxEventArgs { ZoneRequest = zoneRequest });
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine("Discover requests " + exception.Message, LogMode.Error, SourceThread.Api);
            }
            finally
            {
                _requestTimer.Change(TimeSpan.FromSeconds(RequestIntervalInSeconds), Timeout.InfiniteTimeSpan);
            }
        }

        private static SnapshotTrack ToTrack(PlayItem item, TrackPlaybackStatus status)
        {
            int trackId;
            int.TryParse(item.TrackId, out trackId);

            return new SnapshotTrack
            {
                TrackId = trackId,
                ChannelTrackRequestId = item.ChannelTrackRequestId,
                TrackPlaybackStatusId = status,
                TrackRequestStatusId = item.TrackRequestStatusId == TrackRequestStatus.NotApplicable ? TrackRequestStatus.Profiled : item.TrackRequestStatusId
            };
        }

        /// <summary>
        /// What CreateSnapshot returns and SubmitSnapshot posts.
        /// </summary>
        public class Snapshot
        {
            public int ZoneId { get; set; }

            public ZoneInteractivityLevel Interactivity { get; set; }

            public ProfileOverrideType OverrideProfile { get; set; }

            public string PlaylistName { get; set; }

            public List<SnapshotTrack> Tracks { get; } = new List<SnapshotTrack>();

            [JsonIgnore]
            public List<TrackRequest> SentRejects { get; } = new List<TrackRequest>();
        }

        public class SnapshotTrack
        {
            public int TrackId { get; set; }

            public int ChannelTrackRequestId { get; set; }

            public TrackPlaybackStatus TrackPlaybackStatusId { get; set; }

            public TrackRequestStatus TrackRequestStatusId { get; set; }

            public TrackRejectionMessage TrackRejectionMessageId { get; set; }
        }
    }
}
