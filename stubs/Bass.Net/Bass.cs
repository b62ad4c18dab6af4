// Stand-in for Bass.Net (Un4seen.Bass): a sound device is not rebuilt. A stream opened from a PCM
// WAV file knows its length from the file's header; its position advances with the clock while it
// plays and stops while it is paused. Volume, stop and free are kept; errors go to BASS_ErrorGetCode.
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
        BASS_ACTIVE_STALLED,
        BASS_ACTIVE_PAUSED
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
        BASS_ERROR_POSITION = 7,
        BASS_ERROR_INIT = 8,
        BASS_ERROR_DEVICE = 23,
        BASS_ERROR_FILEFORM = 41
    }

    [Flags]
    public enum BASSFlag
    {
        BASS_DEFAULT = 0,
        BASS_SPEAKER_FRONT = 0x1000000,
        BASS_SPEAKER_LEFT = 0x10000000,
        BASS_SPEAKER_RIGHT = 0x20000000,
        BASS_SPEAKER_FRONTLEFT = BASS_SPEAKER_FRONT | BASS_SPEAKER_LEFT,
        BASS_SPEAKER_FRONTRIGHT = BASS_SPEAKER_FRONT | BASS_SPEAKER_RIGHT
    }

    public static class Bass
    {
        private class Stream
        {
            public long Length;
            public int BytesPerSecond;
            public long StartBytes;
            public Stopwatch Clock = new Stopwatch();
            public float Volume = 1.0f;
            public bool Started;

            public long Position => Math.Min(Length, StartBytes + (long) (Clock.Elapsed.TotalSeconds * BytesPerSecond));
        }

        private static readonly Dictionary<int, Stream> Streams = new Dictionary<int, Stream>();
        private static readonly HashSet<int> Devices = new HashSet<int>();
        private static int _nextHandle = 1;
        [ThreadStatic] private static BASSError _error;

        public static bool BASS_Init(int device, int freq, int flags, IntPtr win)
        {
            lock (Streams) Devices.Add(device);
            return Ok(true);
        }

        public static bool BASS_Free()
        {
            lock (Streams) Devices.Clear();
            return Ok(true);
        }

        public static bool BASS_SetDevice(int device)
        {
            lock (Streams) return Devices.Contains(device) ? Ok(true) : Fail(BASSError.BASS_ERROR_INIT);
        }

        public static BASSError BASS_ErrorGetCode()
        {
            return _error;
        }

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
            catch (IOException)
            {
                Fail(BASSError.BASS_ERROR_FILEOPEN);
                return 0;
            }
            catch (UnauthorizedAccessException)
            {
                Fail(BASSError.BASS_ERROR_FILEOPEN);
                return 0;
            }

            if (stream.BytesPerSecond <= 0) { Fail(BASSError.BASS_ERROR_FILEFORM); return 0; }
            lock (Streams)
            {
                var handle = _nextHandle++;
                Streams[handle] = stream;
                Ok(true);
                return handle;
            }
        }

        public static bool BASS_StreamFree(int handle)
        {
            lock (Streams) return Streams.Remove(handle) ? Ok(true) : Fail(BASSError.BASS_ERROR_HANDLE);
        }

        public static bool BASS_ChannelSetAttribute(int handle, BASSAttribute attrib, float value)
        {
            var stream = Find(handle);
            if (stream == null) return false;
            stream.Volume = value;
            return Ok(true);
        }

        public static bool BASS_ChannelGetAttribute(int handle, BASSAttribute attrib, ref float value)
        {
            var stream = Find(handle);
            if (stream == null) return false;
            value = stream.Volume;
            return Ok(true);
        }

        public static long BASS_ChannelGetLength(int handle)
        {
            var stream = Find(handle);
            if (stream == null) return -1;
            Ok(true);
            return stream.Length;
        }

        public static long BASS_ChannelGetPosition(int handle)
        {
            var stream = Find(handle);
            if (stream == null) return -1;
            Ok(true);
            return stream.Position;
        }

        public static bool BASS_ChannelSetPosition(int handle, long pos)
        {
            var stream = Find(handle);
            if (stream == null) return false;
            if (pos < 0 || pos > stream.Length) return Fail(BASSError.BASS_ERROR_POSITION);
            stream.StartBytes = pos;
            if (stream.Clock.IsRunning) stream.Clock.Restart(); else stream.Clock.Reset();
            return Ok(true);
        }

        public static double BASS_ChannelBytes2Seconds(int handle, long pos)
        {
            var stream = Find(handle);
            if (stream == null) return -1;
            Ok(true);
            return (double) pos / stream.BytesPerSecond;
        }

        public static bool BASS_ChannelPlay(int handle, bool restart)
        {
            var stream = Find(handle);
            if (stream == null) return false;
            if (restart) { stream.StartBytes = 0; stream.Clock.Reset(); }
            stream.Started = true;
            stream.Clock.Start();
            return Ok(true);
        }

        public static bool BASS_ChannelPause(int handle)
        {
            var stream = Find(handle);
            if (stream == null) return false;
            stream.Clock.Stop();
            return Ok(true);
        }

        public static bool BASS_ChannelStop(int handle)
        {
            var stream = Find(handle);
            if (stream == null) return false;
            stream.Clock.Stop();
            stream.Started = false;
            return Ok(true);
        }

        public static BASSActive BASS_ChannelIsActive(int handle)
        {
            var stream = Find(handle);
            if (stream == null || !stream.Started || stream.Position >= stream.Length) return BASSActive.BASS_ACTIVE_STOPPED;
            Ok(true);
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

        private static bool Ok(bool result)
        {
            _error = BASSError.BASS_OK;
            return result;
        }

        private static bool Fail(BASSError error)
        {
            _error = error;
            return false;
        }
    }
}
