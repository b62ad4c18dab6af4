/*
 * Plays one audio file per instance through the BASS library on a chosen output device, as an
 * IVideoMediaPlayer. Play(…) builds the file path from the play item and the channel settings,
 * creates a stream on _deviceId and starts it at full volume. Seek, SetVolume, Fade, Pause,
 * Play(int), Stop and the position check in IsPlayerFinished then act on the handle kept in
 * _streamId, so Play(…) must come first. Stop frees that stream and sets the handle back to 0,
 * which Fade treats as nothing to fade, and Dispose goes through Stop. The window, sync-clock and
 * audio-fade calls only log that they are unsupported.
 */
using System;
using System.Drawing;
using System.Threading;
using DirectShowLib;
using Torrino.Shared.Configuration;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using Un4seen.Bass;

namespace Torrino.Shared.Video
{
    public class BassPlayer : IVideoMediaPlayer
    {
        /// <summary>
        /// Channel number written with every log line of this player; the channelIndex parameters
        /// of the public methods are not used in its place.
        /// </summary>
        private readonly int _channelIndex;
        /// <summary>
        /// BASS output device number, selected before the stream is created and again before
        /// seeking, stopping, volume and position calls.
        /// </summary>
        private readonly int _deviceId;

        /// <summary>
        /// Base media folder handed to the play item's LongFileName when Play builds the full file
        /// path.
        /// </summary>
        private readonly string _mediaPath;
        /// <summary>
        /// Turns the channel's BassChannelId into the flags the stream is created with.
        /// </summary>
        private readonly BassHelper _bassHelper = new BassHelper();

        /// <summary>
        /// Shown as "Player n" in every log line of this instance.
        /// </summary>
        private readonly int _playerIndex;
        /// <summary>
        /// BASS stream handle from the last successful Play(…); 0 means there is no stream, whether
        /// before Play, after a failed create or after Stop.
        /// </summary>
        private int _streamId;

        public BassPlayer(int channelIndex, string mediaPath, int deviceId, int playerIndex)
        {
            _channelIndex = channelIndex;
            _mediaPath = mediaPath;
            _deviceId = deviceId;
            _playerIndex = playerIndex;
        }

        public bool SyncReady { get; set; }

        /// <summary>
        /// Last read playback position in whole seconds; only IsPlayerFinished in its GetPosition
        /// mode updates it.
        /// </summary>
        public long Position { get; private set; }

        /// <summary>
        /// Length of the current file in whole seconds, set by Play(…) and compared with Position
        /// in IsPlayerFinished.
        /// </summary>
        public long Duration { get; private set; }

        public bool Mute { get; set; }

        /// <summary>
        /// Read by Fade for its step delay; Play(…) assigns it from the channel settings and then
        /// writes the play item's crossfade into its Duration.
        /// </summary>
        public CrossFade CrossfadeSettings { get; set; }

        /// <summary>
        /// Channel configuration stored by Init and Play(…); IsPlayerFinished reads its crossfade
        /// duration in the GetPosition mode.
        /// </summary>
        private ChannelConfiguration Settings { get; set; }

        /// <summary>
        /// Current play item stored by Init and Play(…); IsPlayerFinished reads its end time and
        /// crossfade in the clock mode.
        /// </summary>
        private PlayItem NowPlaying { get; set; }

        /// <summary>
        /// Only logs an error-level NotSupported line; no clock is set and the argument is ignored.
        /// </summary>
        public void SetSyncClock(int channelIndex)
        {
            LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " SetSyncClock() NotSupported", LogMode.Error,
                SourceThread.MediaPlayer);
        }

        /// <summary>
        /// Stores the settings and the play item and returns 0; no stream is created, so sound only
        /// starts with a later Play(…) call.
        /// </summary>
        public int Init(PlayerOutputMode mode, MediaType mType, IntPtr displayFormHandle, Size displayFormSize,
            ChannelConfiguration channelSettings, PlayItem mediaItem, DsDevice[] dsSoundCardDevices)
        {
            Settings = channelSettings;
            NowPlaying = mediaItem;

            return 0;
        }

        /// <summary>
        /// Returns -1 when the device cannot be selected or the stream cannot be created, and 0
        /// otherwise, even when setting the volume or starting playback failed, since those
        /// failures are only logged.
        /// </summary>
        public int Play(PlayerOutputMode playbackMode, MediaType mediaFileType, IntPtr displayHandle, Size displaySize,
            ChannelConfiguration channelSettings, PlayItem mediaItem, DsDevice[] dsSoundCardDevices)
        {
            Settings = channelSettings;
            NowPlaying = mediaItem;
            // Settings.CrossFade must not be null here, or the next line throws; the item's
            // crossfade written there decides how long each Fade step sleeps.
            CrossfadeSettings = Settings.CrossFade;
            CrossfadeSettings.Duration = mediaItem.CrossFade;

            // BASS_SetDevice makes _deviceId the device for the calling thread, so the stream
            // below is created on it; on failure nothing is created and _streamId keeps its old
            // value.
            if (Bass.BASS_SetDevice(_deviceId) == false)
            {
                LogWriter.WriteLine(_channelIndex,
                    "Player " + _playerIndex + " BASS_SetDevice " + Bass.BASS_ErrorGetCode(), LogMode.Error,
                    SourceThread.MediaPlayer);
                return -1;
            }

            // The full path depends on the item, the media folder, the channel's RAM-disk path and
            // index, and whether encryption is enabled in the general settings.
            var mediaUri = NowPlaying.LongFileName(_mediaPath, Settings.RamDiskMediaPath, Settings.Index,
                DownloadPlayer.GeneralSettings.EncryptionEnabled);
            var flags = _bassHelper.GetBassFlagFromBalance(channelSettings.BassChannelId);
            LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " ChannelFlags() " + flags,
                LogMode.Verbose, SourceThread.MediaPlayer);
            // A failed create leaves _streamId at 0 and Play returns -1.
            _streamId = Bass.BASS_StreamCreateFile(mediaUri, 0, 0, flags);
            if (_streamId == 0)
            {
                LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " BASS_StreamCreateFile " + Bass.BASS_ErrorGetCode(),
                    LogMode.Error, SourceThread.MediaPlayer);
                return -1;
            }

            // The stream starts at full volume, the level FadeDown counts down from; a failure
            // here is only logged.
            if (Bass.BASS_ChannelSetAttribute(_streamId, BASSAttribute.BASS_ATTRIB_VOL, 1.0f) == false)
                LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " BASS_ChannelSetAttribute failed.",
                    LogMode.Verbose, SourceThread.MediaPlayer);

            var songLength = Bass.BASS_ChannelGetLength(_streamId);
            // The conversion gives fractional seconds and the cast truncates them, so a length of
            // 187.9 s becomes a Duration of 187.
            Duration = (long) Bass.BASS_ChannelBytes2Seconds(_streamId, songLength);

            // The false argument resumes from the current position instead of restarting; a
            // failure is only logged and Play still returns 0.
            if (Bass.BASS_ChannelPlay(_streamId, false) == false)
                LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " Play() failed.", LogMode.Verbose,
                    SourceThread.MediaPlayer);

            LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " BASS_ChannelPlay() " + mediaUri,
                LogMode.Verbose, SourceThread.MediaPlayer);
            return 0;
        }

        /// <summary>
        /// positionPercent is taken as a percentage of the stream's byte length, so 50 seeks to the
        /// middle; it is not range-checked, and a failed seek is only logged.
        /// </summary>
        public void Seek(int channelIndex, float positionPercent)
        {
            LogWriter.WriteLine(_channelIndex,
                "Player " + _playerIndex + " BASS_ChannelSetPosition() " + positionPercent, LogMode.Verbose,
                SourceThread.MediaPlayer);

            if (Bass.BASS_SetDevice(_deviceId) == false)
            {
                LogWriter.WriteLine(_channelIndex,
                    "Player " + _playerIndex + " BASS_SetDevice " + Bass.BASS_ErrorGetCode(),
                    LogMode.Error, SourceThread.MediaPlayer);
                return;
            }

            var streamLength = Bass.BASS_ChannelGetLength(_streamId);
            // For a length of 1,000,050 bytes and 42.7 %, the position is 427,021.
            var seekPosition = (long) (streamLength * positionPercent / 100);

            if (Bass.BASS_ChannelSetPosition(_streamId, seekPosition) == false)
                LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " Seek() failed.", LogMode.Verbose,
                    SourceThread.MediaPlayer);
        }

        /// <summary>
        /// Returns -1 only when the device cannot be selected, leaving the stream and handle
        /// untouched; otherwise it stops, frees and clears the stream and returns 0 even when BASS
        /// reported errors.
        /// </summary>
        public int Stop(int channelIndex)
        {
            LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " BASS_ChannelStop()", LogMode.Verbose, SourceThread.MediaPlayer);

            if (Bass.BASS_SetDevice(_deviceId) == false)
            {
                LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " BASS_SetDevice " + Bass.BASS_ErrorGetCode(),
                    LogMode.Error, SourceThread.MediaPlayer);
                return -1;
            }

            // Stop frees the stream and resets _streamId, so a second Stop, or the one Dispose
            // makes, frees nothing again.
            if (Bass.BASS_ChannelStop(_streamId) == false)
                LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " BASS_ChannelStop() " + Bass.BASS_ErrorGetCode(),
                    LogMode.Error, SourceThread.MediaPlayer);

            if (_streamId != 0)
                if (Bass.BASS_StreamFree(_streamId) == false)
                    LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " BASS_ASIO_SetDevice " + Bass.BASS_ErrorGetCode(),
                        LogMode.Error, SourceThread.MediaPlayer);
            // Cleared even when freeing failed, so this player never reuses the old handle.
            _streamId = 0;

            return 0;
        }

        /// <summary>
        /// Returns 0 on success and -1 when the device cannot be selected, the volume attribute
        /// cannot be set or an exception is thrown.
        /// </summary>
        public int SetVolume(int percentage)
        {
            try
            {
                LogWriter.WriteLine(_channelIndex, "BASS_ChannelSetAttribute() Volume " + percentage, LogMode.Verbose, SourceThread.MediaPlayer);
                if (Bass.BASS_SetDevice(_deviceId) == false)
                {
                    LogWriter.WriteLine(_channelIndex,
                        "Player " + _playerIndex + " BASS_SetDevice " + Bass.BASS_ErrorGetCode(),
                        LogMode.Error, SourceThread.MediaPlayer);
                    return -1;
                }

                // The cast comes before the division, so 75 gives 0.75 rather than the integer 0;
                // values above 100 are passed on unchanged.
                var volume = (float) percentage / 100;

                if (Bass.BASS_ChannelSetAttribute(_streamId, BASSAttribute.BASS_ATTRIB_VOL, volume) == false)
                {
                    LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " SetVolume() failed.", LogMode.Verbose,
                        SourceThread.MediaPlayer);
                    return -1;
                }

                return 0;
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " SetVolume() " + ex, LogMode.Error, SourceThread.MediaPlayer);
                return -1;
            }
        }

        /// <summary>
        /// Works in two modes: GetPosition reads the stream position, and any other query method
        /// compares the wall clock with the item's end time.
        /// </summary>
        public bool IsPlayerFinished(int channelIndex, QueryPlaybackMethod queryMethod, ref PlayItem media)
        {
            if (queryMethod == QueryPlaybackMethod.GetPosition)
            {
                if (Bass.BASS_SetDevice(_deviceId) == false)
                {
                    LogWriter.WriteLine(_channelIndex,
                        "Player " + _playerIndex + " BASS_SetDevice " + Bass.BASS_ErrorGetCode(),
                        LogMode.Error, SourceThread.MediaPlayer);
                    return false;
                }

                // Position is refreshed only here, so the Position property is current only after
                // a GetPosition query.
                var pos = Bass.BASS_ChannelGetPosition(_streamId);
                Position = (long) Bass.BASS_ChannelBytes2Seconds(_streamId, pos);

                // With a Duration of 187 s and a 5 s crossfade, this reports finished once the
                // position reaches 182 s; a negative (interrupt) crossfade counts as none.
                if (Position >= Duration - Math.Max(0, Settings.CrossFade.Duration))
                {
                    LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " IsPlayerFinished() On Position.",
                        LogMode.Verbose, SourceThread.MediaPlayer);
                    return true;
                }

                return false;
            }

            // With an end time of -1 this mode never reports the item as finished.
            if (NowPlaying.EndTimeInSeconds == -1)
                return false;

            // Current local time in whole seconds counted from year 1, so EndTimeInSeconds must
            // use the same unit; the item's crossfade is subtracted without clamping, so with an
            // end of 1,000 s and a 5 s crossfade it reports finished from 995 s, and a negative
            // crossfade delays it.
            var clocktime = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
            if (clocktime < NowPlaying.EndTimeInSeconds - NowPlaying.CrossFade)
                return false;

            LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " IsPlayerFinished() On EndTimeInSeconds.",
                LogMode.Verbose, SourceThread.MediaPlayer);
            return true;
        }

        /// <summary>
        /// This call blocks the calling thread for the whole fade. It makes ten steps of 0.1 volume
        /// and sleeps Duration*100 ms between steps, so a 5 s crossfade sleeps 500 ms per step.
        /// With no CrossfadeSettings, or a negative (interrupt) crossfade, the steps run with no delay.
        /// </summary>
        public void Fade(CrossfadeType requestFade, CrossfadeDirection crossfadeDirection)
        {
            try
            {
                LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " Fade() Starting " + requestFade, LogMode.Verbose,
                    SourceThread.MediaPlayer);
                // There is nothing to fade before Play, after Stop, or after a finished FadeDown,
                // which ends by calling Stop.
                if (_streamId == 0)
                    return;

                float volume;
                var crossfadeSeconds = 0;
                if (CrossfadeSettings != null && CrossfadeSettings.Duration > 0)
                    crossfadeSeconds = CrossfadeSettings.Duration;

                // Integer milliseconds per step, so a 3 s crossfade gives 3 * 1000 / 10 = 300 ms.
                var msecs = crossfadeSeconds * 1000 / 10;
                var fade_delta = 0.1f;

                switch (requestFade)
                {
                    case CrossfadeType.FadeDown:
                        // Fading down always starts from 1.0, whatever volume the stream had, so a
                        // stream set to 0.3 jumps back up before stepping down.
                        volume = 1.0f;
                        while (volume >= 0)
                        {
                            volume -= fade_delta;
                            if (volume <= 0)
                                volume = 0;

                            Bass.BASS_ChannelSetAttribute(_streamId, BASSAttribute.BASS_ATTRIB_VOL, volume);
                            // The clamp above makes volume exactly 0 on the last step, so this
                            // test is an equality check; the fade then ends by stopping and
                            // freeing the stream, leaving _streamId at 0.
                            if (Math.Abs(volume - 0f) <= 0)
                            {
                                Bass.BASS_ChannelSetAttribute(_streamId, BASSAttribute.BASS_ATTRIB_VOL, 0.0f);
                                Stop(_channelIndex);
                                return;
                            }

                            Thread.Sleep(msecs);
                        }

                        break;

                    case CrossfadeType.FadeUp:
                        // The first value set is 0.1, not 0, and after the clamp the loop ends at
                        // exactly 1.0 with the stream still playing.
                        volume = 0;
                        while (volume <= 1.0f)
                        {
                            volume += fade_delta;
                            if (volume >= 1.0f)
                                volume = 1.0f;

                            Bass.BASS_ChannelSetAttribute(_streamId, BASSAttribute.BASS_ATTRIB_VOL, volume);
                            if (volume >= 1.0f)
                            {
                                Bass.BASS_ChannelSetAttribute(_streamId, BASSAttribute.BASS_ATTRIB_VOL, 1.0f);
                                return;
                            }

                            Thread.Sleep(msecs);
                        }

                        break;

                    case CrossfadeType.FadeDownNow:
                    case CrossfadeType.Mute:
                        // Silences at once without stopping, so the stream keeps running and
                        // FadeUpNow or SetVolume can bring it back.
                        Bass.BASS_ChannelSetAttribute(_streamId, BASSAttribute.BASS_ATTRIB_VOL, 0f);
                        break;
                    case CrossfadeType.NoFade:
                    case CrossfadeType.FadeUpNow:
                        Bass.BASS_ChannelSetAttribute(_streamId, BASSAttribute.BASS_ATTRIB_VOL, 1f);
                        break;
                    // FadeComplete leaves the volume as it is.
                    case CrossfadeType.FadeComplete:
                        break;
                    default:
                        // The catch below takes this exception and only logs it, so callers never
                        // see it.
                        throw new ArgumentOutOfRangeException(nameof(requestFade), requestFade, null);
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " Fade() BASS_ChannelSetAttribute " + ex.Message, LogMode.Error,
                    SourceThread.MediaPlayer);
            }
            finally
            {
                // Runs on every exit, including the early returns, so Complete is logged even when
                // nothing was faded.
                LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " Fade() Complete " + requestFade, LogMode.Verbose,
                    SourceThread.MediaPlayer);
            }
        }

        public void SetAudioFade(int channelIndex, MediaType mType)
        {
            LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " SetAudioFade() NotSupported", LogMode.Error,
                SourceThread.MediaPlayer);
        }

        /// <summary>
        /// Returns 0 in every case; a stream that is already paused is left alone, and a failed
        /// pause is only logged.
        /// </summary>
        public int Pause()
        {
            LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " BASS_ChannelPause() ", LogMode.Verbose, SourceThread.MediaPlayer);
            var stat = Bass.BASS_ChannelIsActive(_streamId);
            if (stat == BASSActive.BASS_ACTIVE_PAUSED) return 0;
            if (Bass.BASS_ChannelPause(_streamId) == false)
                LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " BASS_ChannelPause " + Bass.BASS_ErrorGetCode(),
                    LogMode.Error, SourceThread.MediaPlayer);
            return 0;
        }

        /// <summary>
        /// Resumes at the current position; a stream that is already playing is left alone, and 0
        /// is returned even when BASS fails.
        /// </summary>
        public int Play(int channelIndex)
        {
            LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " BASS_ChannelPlay() ", LogMode.Verbose, SourceThread.MediaPlayer);
            var stat = Bass.BASS_ChannelIsActive(_streamId);
            if (stat == BASSActive.BASS_ACTIVE_PLAYING) return 0;
            if (Bass.BASS_ChannelPlay(_streamId, false) == false)
                LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " BASS_ChannelPlay " + Bass.BASS_ErrorGetCode(),
                    LogMode.Error, SourceThread.MediaPlayer);
            return 0;
        }

        /// <summary>
        /// Only logs an error-level NotSupported line; the window is not changed.
        /// </summary>
        public void IVideoWindowResize(int channelIndex, int x, int y, int width, int height, IntPtr handle)
        {
            LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " ResizeVideoWindow() NotSupported", LogMode.Error,
                SourceThread.MediaPlayer);
        }

        public void Dispose()
        {
            LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " BASS_StreamFree() ", LogMode.Verbose, SourceThread.MediaPlayer);
            // Stop already frees a non-zero stream and resets the handle, so this frees nothing.
            Stop(_channelIndex);
            // When Stop could not select the device it returned before freeing, so the handle is
            // still set and is freed here.
            if (_streamId != 0 && Bass.BASS_StreamFree(_streamId) == false)
                LogWriter.WriteLine(_channelIndex, "Player " + _playerIndex + " BASS_StreamFree " + Bass.BASS_ErrorGetCode(),
                    LogMode.Error, SourceThread.MediaPlayer);
        }

        public void VideoView(object view)
        {
            throw new InvalidOperationException("You can't use VideoView in the Bass player");
        }
    }
}
