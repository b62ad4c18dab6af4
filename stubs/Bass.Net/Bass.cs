// Stand-in for Bass.Net (Un4seen.Bass): a sound device is not rebuilt. A stream opened from a PCM
// WAV file knows its length from the file's header; its position advances with the clock while it
// plays and stops while it is paused. Errors go to BASS_ErrorGetCode.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Un4seen.Bass
{
    public enum BASSActive
    {
        BASS_ACTIVE_STOPPED,
        BASS_ACTIVE_PLAYING,
        BASS_ACTIVE_PAUSED = 3
    }

    public enum BASSAttribute
    {
        BASS_ATTRIB_VOL = 2
    }

    public enum BASSError
    {
        BASS_OK = 0,
        BASS_ERROR_FILEOPEN = 2,
        BASS_ERROR_HANDLE = 5,
        BASS_ERROR_INIT = 8,
        BASS_ERROR_FILEFORM = 41
    }

    [Flags]
    public enum BASSFlag
    {
        BASS_DEFAULT = 0,
        BASS_SPEAKER_FRONTLEFT = 0x11000000,
        BASS_SPEAKER_FRONTRIGHT = 0x21000000
    }

    public static class Bass
    {
        private class Stream
        {
            public long Length;
            public int BytesPerSecond;
            public long StartBytes;
            public Stopwatch Clock = new Stopwatch();

            public long Position => Math.Min(Length, StartBytes + (long) (Clock.Elapsed.TotalSeconds * BytesPerSecond));
        }

        private static readonly Dictionary<int, Stream> Streams = new Dictionary<int, Stream>();
        private static readonly HashSet<int> Devices = new HashSet<int>();
        private static int _nextHandle = 1;
        [ThreadStatic] private static BASSError _error;

        public static bool BASS_Init(int device, int freq, int flags, IntPtr win)
        {
            lock (Streams) Devices.Add(device);
            return Ok();
        }

        public static bool BASS_SetDevice(int device)
        {
            lock (Streams) return Devices.Contains(device) ? Ok() : Fail(BASSError.BASS_ERROR_INIT);
        }

        public static BASSError BASS_ErrorGetCode()
        {
            return _error;
        }

        /// <summary>
        /// Only RIFF WAV files open in this stub, and offset, length and flags are ignored.
        /// Bass.Net also opens MP3 and OGG files, and it honours the offset, the length and the
        /// speaker flags.
        /// </summary>
        public static int BASS_StreamCreateFile(string file, long offset, long length, BASSFlag flags)
        {
            var stream = new Stream();
            try
            {
                using (var reader = new BinaryReader(System.IO.File.OpenRead(file)))
                {
                    if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF") { Fail(BASSError.BASS_ERROR_FILEFORM); return 0; }
                    reader.ReadBytes(8);
                    while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                    {
                        var id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                        var size = reader.ReadUInt32();
                        if (id == "fmt ")
                        {
                            var chunk = reader.ReadBytes((int) size);
                            stream.BytesPerSecond = BitConverter.ToInt32(chunk, 8);
                        }
                        else if (id == "data")
                        {
                            stream.Length = Math.Min(size, reader.BaseStream.Length - reader.BaseStream.Position);
                            break;
                        }
                        else
                        {
                            reader.BaseStream.Seek(size + (size & 1), SeekOrigin.Current);
                        }
                    }
                }
            }
            catch (Exception)
            {
                Fail(BASSError.BASS_ERROR_FILEOPEN);
                return 0;
            }

            if (stream.BytesPerSecond <= 0) { Fail(BASSError.BASS_ERROR_FILEFORM); return 0; }
            lock (Streams)
            {
                var handle = _nextHandle++;
                Streams[handle] = stream;
                Ok();
                return handle;
            }
        }

        public static bool BASS_StreamFree(int handle)
        {
            lock (Streams) return Streams.Remove(handle) ? Ok() : Fail(BASSError.BASS_ERROR_HANDLE);
        }

        /// <summary>
        /// The value is ignored here. In Bass.Net, BASS_ATTRIB_VOL changes the channel's volume.
        /// </summary>
        public static bool BASS_ChannelSetAttribute(int handle, BASSAttribute attrib, float value)
        {
            return Find(handle) != null && Ok();
        }

        public static long BASS_ChannelGetLength(int handle)
        {
            var stream = Find(handle);
            if (stream == null) return -1;
            Ok();
            return stream.Length;
        }

        public static long BASS_ChannelGetPosition(int handle)
        {
            var stream = Find(handle);
            if (stream == null) return -1;
            Ok();
            return stream.Position;
        }

        public static bool BASS_ChannelSetPosition(int handle, long pos)
        {
            var stream = Find(handle);
            if (stream == null) return false;
            stream.StartBytes = pos;
            if (stream.Clock.IsRunning) stream.Clock.Restart(); else stream.Clock.Reset();
            return Ok();
        }

        public static double BASS_ChannelBytes2Seconds(int handle, long pos)
        {
            var stream = Find(handle);
            if (stream == null) return -1;
            Ok();
            return (double) pos / stream.BytesPerSecond;
        }

        /// <summary>
        /// restart is ignored here, so play always resumes from the current position. Bass.Net
        /// plays from the beginning when restart is true.
        /// </summary>
        public static bool BASS_ChannelPlay(int handle, bool restart)
        {
            var stream = Find(handle);
            if (stream == null) return false;
            stream.Clock.Start();
            return Ok();
        }

        public static bool BASS_ChannelPause(int handle)
        {
            var stream = Find(handle);
            if (stream == null) return false;
            stream.Clock.Stop();
            return Ok();
        }

        /// <summary>
        /// Stop only pauses here, so BASS_ChannelIsActive reports PAUSED afterwards. In Bass.Net a
        /// stopped channel reports STOPPED.
        /// </summary>
        public static bool BASS_ChannelStop(int handle)
        {
            return BASS_ChannelPause(handle);
        }

        public static BASSActive BASS_ChannelIsActive(int handle)
        {
            var stream = Find(handle);
            if (stream == null || stream.Position >= stream.Length) return BASSActive.BASS_ACTIVE_STOPPED;
            Ok();
            return stream.Clock.IsRunning ? BASSActive.BASS_ACTIVE_PLAYING : BASSActive.BASS_ACTIVE_PAUSED;
        }

        private static Stream Find(int handle)
        {
            lock (Streams)
            {
                if (Streams.TryGetValue(handle, out var stream)) return stream;
            }
            Fail(BASSError.BASS_ERROR_HANDLE);
            return null;
        }

        private static bool Ok()
        {
            _error = BASSError.BASS_OK;
            return true;
        }

        private static bool Fail(BASSError error)
        {
            _error = error;
            return false;
        }
    }
}
