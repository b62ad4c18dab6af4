using System;
using System.Collections.Generic;
using System.Threading;
using DirectShowLib;
using Torrino.Shared.Configuration;
using Torrino.Shared.EventArg;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using Torrino.Shared.Player.App;
using Torrino.Shared.Video;
using Un4seen.Bass;

namespace DownloadPlayerWindows
{
    /// <summary>
    /// A zone on this machine: answers the channel's events with a media player per item. Audio
    /// items play through BassPlayer; visuals, scenes, OSD and ticker text go to the display
    /// (PlayControl). Two player instances take turns for the parent items, so the next track
    /// starts while the previous one fades down.
    /// </summary>
    public class NativePlayer : SharedPlayerChannel
    {
        private readonly object _playerLock = new object();

        /// <summary>
        /// Non-parent audio items, which play alongside the parent until they finish.
        /// </summary>
        private readonly List<BassPlayer> _overlayPlayers = new List<BassPlayer>();

        private BassPlayer _player;
        private QueryPlaybackMethod _playerQuery;
        private PlayItem _playerItem;
        private int _playerIndex;
        private int _volume;

        public NativePlayer(PlayerSettings settings) : base(settings)
        {
            PlayControl = new PlayControl(settings.Index);

            PlayTrackEvent += NativePlayer_PlayTrackEvent;
            IsPlayerPlayingEvent += NativePlayer_IsPlayerPlayingEvent;
            ChangePlayStateEvent += NativePlayer_ChangePlayStateEvent;
            UserSeekChangedEvent += NativePlayer_UserSeekChangedEvent;
            PlayVisualItemEvent += NativePlayer_PlayVisualItemEvent;
            ToggleVideoWindowChangedEvent += NativePlayer_ToggleVideoWindowChangedEvent;
        }

        public PlayControl PlayControl { get; }

        private void NativePlayer_PlayTrackEvent(object sender, PlayItemEventArgs e)
        {
            try
            {
                var item = e.Item;

                if (e.PlaylistSource == PlaylistSource.Scenes || e.PlaylistSource == PlaylistSource.VisualPrimary ||
                    e.PlaylistSource == PlaylistSource.VisualSecondary || item.IsVisual)
                {
                    PlayControl.Show(item, e.PlaylistSource.ToString());
                    return;
                }

                if (item.MediaType == PlayItemType.Audio || item.MediaType == PlayItemType.Music ||
                    item.MediaType == PlayItemType.Advert)
                {
                    PlayAudio(item);
                    return;
                }

                // Video, streams and web pages go to the display; a parent among them is
                // followed by the clock, so the channel knows when it ends.
                PlayControl.Show(item, e.PlaylistSource.ToString());
                if (item.IsParent)
                {
                    var player = NextPlayer();
                    player.Init(Settings.VideoOutputMode, MediaTypeOf(item), IntPtr.Zero, PlayControl.VideoWindowSize,
                        Settings, item, new DsDevice[0]);
                    ReplacePlayer(player, item, QueryPlaybackMethod.EndTime);
                }
            }
            catch (Exception exception)
            {
                LogMessage("NativePlayer PlayTrack " + exception.Message, LogMode.Error, SourceThread.MediaPlayer);
            }
        }

        private void PlayAudio(PlayItem item)
        {
            // BASS sets a device up once per process: one it cannot select is not set up yet.
            if (!Bass.BASS_SetDevice(Settings.BassDeviceId) && !Bass.BASS_Init(Settings.BassDeviceId, 44100, 0, IntPtr.Zero))
                LogMessage("BASS_Init device " + Settings.BassDeviceId + " " + Bass.BASS_ErrorGetCode(), LogMode.Error, SourceThread.MediaPlayer);

            // Each player gets its own copy of the settings: it keeps its item's crossfade there.
            var player = NextPlayer();
            if (player.Play(Settings.VideoOutputMode, MediaTypeOf(item), IntPtr.Zero, PlayControl.VideoWindowSize, Settings.Clone(),
                    item, new DsDevice[0]) != 0)
            {
                OnUnableToPlayTrack(item);
                return;
            }

            player.SetVolume(Settings.MasterVolume);

            if (item.IsParent || _player == null)
            {
                ReplacePlayer(player, item, QueryPlaybackMethod.GetPosition);
            }
            else
            {
                lock (_playerLock)
                {
                    _overlayPlayers.Add(player);
                }
            }
        }

        /// <summary>
        /// The parent and the previous parent alternate between player 1 and player 2.
        /// </summary>
        private BassPlayer NextPlayer()
        {
            _playerIndex = _playerIndex == 1 ? 2 : 1;
            return new BassPlayer(Settings.Index, DownloadPlayer.GeneralSettings.MediaPath, Settings.BassDeviceId, _playerIndex);
        }

        /// <summary>
        /// Makes the player current; the previous one fades down on its own thread (the fade
        /// blocks for the crossfade length) and is stopped by the fade.
        /// </summary>
        private void ReplacePlayer(BassPlayer player, PlayItem item, QueryPlaybackMethod query)
        {
            BassPlayer previous;
            lock (_playerLock)
            {
                previous = _player;
                _player = player;
                _playerItem = item;
                _playerQuery = query;
            }

            if (previous == null)
                return;

            new Thread(() => previous.Fade(CrossfadeType.FadeDown, CrossfadeDirection.FadeOutOnly))
            {
                Name = "Fade" + Settings.Index,
                IsBackground = true
            }.Start();
        }

        private static MediaType MediaTypeOf(PlayItem item)
        {
            return item.IsAdvert ? MediaType.Advert : MediaType.Music;
        }

        /// <summary>
        /// "Still playing?" for the channel's now-playing item: an item with no file is not playing;
        /// otherwise the current player answers (by position for audio, by clock for the rest).
        /// Also brings a changed master volume to the player and drops finished overlay players.
        /// </summary>
        private bool NativePlayer_IsPlayerPlayingEvent(object sender, PlayItemEventArgs e)
        {
            try
            {
                lock (_playerLock)
                {
                    for (var i = _overlayPlayers.Count - 1; i >= 0; i--)
                    {
                        var overlayItem = e.Item;
                        if (_overlayPlayers[i].IsPlayerFinished(Settings.Index, QueryPlaybackMethod.GetPosition, ref overlayItem))
                        {
                            _overlayPlayers[i].Dispose();
                            _overlayPlayers.RemoveAt(i);
                        }
                    }

                    if (_player == null || string.IsNullOrEmpty(e.Item?.FileName))
                        return false;

                    if (_playerQuery == QueryPlaybackMethod.GetPosition && _volume != Settings.MasterVolume)
                    {
                        _volume = Settings.MasterVolume;
                        _player.SetVolume(_volume);
                    }

                    var item = _playerItem;
                    var finished = _player.IsPlayerFinished(Settings.Index, _playerQuery, ref item);

                    if (_playerQuery == QueryPlaybackMethod.GetPosition)
                    {
                        _playerItem.PositionInSeconds = (int) _player.Position;
                        _playerItem.Progress = _player.Duration > 0 ? (int) (_player.Position * 100 / _player.Duration) : 0;
                    }

                    return !finished;
                }
            }
            catch (Exception exception)
            {
                LogMessage("NativePlayer IsPlayerPlaying " + exception.Message, LogMode.Error, SourceThread.MediaPlayer);
                return false;
            }
        }

        /// <summary>
        /// Pause and play reach the current audio player; Dispose stops every player.
        /// </summary>
        private void NativePlayer_ChangePlayStateEvent(object sender, PlayStateEventArgs e)
        {
            try
            {
                lock (_playerLock)
                {
                    switch (e.State)
                    {
                        case PlayerState.Paused:
                            if (_playerQuery == QueryPlaybackMethod.GetPosition)
                                _player?.Pause();
                            break;

                        case PlayerState.Playing:
                            if (_playerQuery == QueryPlaybackMethod.GetPosition)
                                _player?.Play(Settings.Index);
                            break;

                        case PlayerState.Dispose:
                            // A player followed by the clock has no stream to stop.
                            if (_playerQuery == QueryPlaybackMethod.GetPosition)
                                _player?.Dispose();
                            _player = null;
                            _playerItem = null;
                            foreach (var overlay in _overlayPlayers)
                                overlay.Dispose();
                            _overlayPlayers.Clear();
                            break;
                    }
                }
            }
            catch (Exception exception)
            {
                LogMessage("NativePlayer ChangePlayState " + exception.Message, LogMode.Error, SourceThread.MediaPlayer);
            }
        }

        private void NativePlayer_UserSeekChangedEvent(object sender, float position)
        {
            try
            {
                lock (_playerLock)
                {
                    if (_playerQuery == QueryPlaybackMethod.GetPosition)
                        _player?.Seek(Settings.Index, position);
                }
            }
            catch (Exception exception)
            {
                LogMessage("NativePlayer Seek " + exception.Message, LogMode.Error, SourceThread.MediaPlayer);
            }
        }

        private void NativePlayer_PlayVisualItemEvent(object sender, PlayItemEventArgs e)
        {
            try
            {
                PlayControl.Show(e.Item, "Visual");
            }
            catch (Exception exception)
            {
                LogMessage("NativePlayer PlayVisualItem " + exception.Message, LogMode.Error, SourceThread.Video);
            }
        }

        private void NativePlayer_ToggleVideoWindowChangedEvent(object sender, EventArgs e)
        {
            PlayControl.ToggleVideoWindow();
        }
    }
}
