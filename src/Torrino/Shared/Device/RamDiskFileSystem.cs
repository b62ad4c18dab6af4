using System;
using System.Collections.Generic;
using System.IO;
using Torrino.Shared.Encryption;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using SecurityFile = Torrino.Shared.Common.Security.File;

namespace Torrino.Shared.Device
{
    /// <summary>
    /// Keeps plain copies of the zone's items about to play on the RAM disk, in the zone's folder
    /// under the RAM-disk media path, where BassPlayer opens them. With no RAM-disk path set it does
    /// nothing.
    /// </summary>
    public class RamDiskFileSystem
    {
        private readonly int _channelIndex;
        private readonly string _mediaPath;
        private readonly string _ramDiskMediaPath;
        private readonly bool _encryption;

        public RamDiskFileSystem(int channelIndex, string mediaPath, string ramDiskMediaPath, bool encryption)
        {
            _channelIndex = channelIndex;
            _mediaPath = mediaPath;
            _ramDiskMediaPath = ramDiskMediaPath;
            _encryption = encryption;
        }

        /// <summary>
        /// The zone's folder on the RAM disk; PlayItem.LongFileName puts the zone's copies there.
        /// </summary>
        private string ZonePath => Path.Combine(_ramDiskMediaPath, _channelIndex.ToString());

        /// <summary>
        /// Copies each item's media file to the path the player will open (decrypting it with the
        /// security token when encryption is on), then removes the zone's other cached files.
        /// Items with no file name, or whose file is missing, are skipped.
        /// </summary>
        public void CacheFiles(List<PlayItem> items)
        {
            if (string.IsNullOrEmpty(_ramDiskMediaPath))
                return;

            var cached = new HashSet<string>();

            foreach (var item in items)
            {
                try
                {
                    if (string.IsNullOrEmpty(item.FileName))
                        continue;

                    var source = item.LongFileName(_mediaPath, _encryption);
                    var target = item.LongFileName(_mediaPath, _ramDiskMediaPath, _channelIndex, _encryption);
                    cached.Add(Path.GetFullPath(target));

                    if (File.Exists(target) || !File.Exists(source))
                        continue;

                    Directory.CreateDirectory(Path.GetDirectoryName(target));

                    if (_encryption)
                    {
                        var token = SecurityFile.Token();
                        File.WriteAllBytes(target, new FileEncryption(token).DecryptFile(source, token));
                    }
                    else
                    {
                        File.Copy(source, target);
                    }

                    LogWriter.WriteLine(_channelIndex, "RamDisk cached " + target, LogMode.Verbose, SourceThread.Player);
                }
                catch (Exception exception)
                {
                    LogWriter.WriteLine(_channelIndex, "RamDisk CacheFiles " + item.FileName + " " + exception.Message, LogMode.Error, SourceThread.Player);
                }
            }

            try
            {
                if (!Directory.Exists(ZonePath))
                    return;

                foreach (var file in Directory.GetFiles(ZonePath, "*", SearchOption.AllDirectories))
                {
                    if (cached.Contains(Path.GetFullPath(file)))
                        continue;

                    try
                    {
                        File.Delete(file);
                    }
                    catch (IOException)
                    {
                        // Still open by a player that is fading out: removed on a later call.
                        LogWriter.WriteLine(_channelIndex, "RamDisk kept (in use) " + file, LogMode.Verbose, SourceThread.Player);
                    }
                }
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine(_channelIndex, "RamDisk CacheFiles " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }

        /// <summary>
        /// Removes the zone's folder from the RAM disk.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (!string.IsNullOrEmpty(_ramDiskMediaPath) && Directory.Exists(ZonePath))
                    Directory.Delete(ZonePath, true);
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine(_channelIndex, "RamDisk Dispose " + exception.Message, LogMode.Error, SourceThread.Player);
            }
        }
    }
}
