using System;
using System.Drawing;
using DirectShowLib;
using Torrino.Shared.Configuration;
using Torrino.Shared.Player;

namespace Torrino.Shared.Video
{
    /// <summary>
    /// One media player for one item, as the zone's NativePlayer drives it.
    /// </summary>
    public interface IVideoMediaPlayer
    {
        long Position { get; }

        long Duration { get; }

        int Init(PlayerOutputMode mode, MediaType mType, IntPtr displayFormHandle, Size displayFormSize,
            ChannelConfiguration channelSettings, PlayItem mediaItem, DsDevice[] dsSoundCardDevices);

        int Play(PlayerOutputMode playbackMode, MediaType mediaFileType, IntPtr displayHandle, Size displaySize,
            ChannelConfiguration channelSettings, PlayItem mediaItem, DsDevice[] dsSoundCardDevices);

        bool IsPlayerFinished(int channelIndex, QueryPlaybackMethod queryMethod, ref PlayItem media);

        int Pause();

        int Play(int channelIndex);

        void Seek(int channelIndex, float positionPercent);

        int SetVolume(int percentage);

        void Fade(CrossfadeType requestFade, CrossfadeDirection crossfadeDirection);

        int Stop(int channelIndex);

        void Dispose();
    }
}
