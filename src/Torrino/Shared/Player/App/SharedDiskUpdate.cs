/*
 * Polls on a background thread every five seconds for offline update media, either on a configured
 * storage device that it mounts itself or in directories the operating system has mounted under a
 * set of common mount points. Media counts as an update when it has the offline update folder and
 * no licence-key marker file. For each channel, CheckDatabaseIsValid reads the encrypted
 * instruction files, matches the licence, channel and channel group, and copies in that channel's
 * data.db. A matched channel is then stopped, the pre-update script runs, the channel is
 * reinitialised, media files are copied and the channel is started again. After any match, the
 * marker and a certificate are written, the post-update script runs, the device is unmounted when
 * this code mounted it, and a restart is requested.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Torrino.Shared.Common;
using Torrino.Shared.Common.Security;
using Torrino.Shared.Configuration;
using Torrino.Shared.Device;
using Torrino.Shared.Encryption;
using Torrino.Shared.Logging;
using Torrino.Shared.Utilities;
using File = System.IO.File;
using SecurityFile = Torrino.Shared.Common.Security.File;

namespace Torrino.Shared.Player.App
{
    /// <summary>
    /// Start and Stop own the polling thread; all update work runs on that thread.
    /// </summary>
    public class SharedDiskUpdate : SharedDownloader
    {
        /// <summary>
        /// The pre- and post-update scripts are looked up at the root of the mount point, while the
        /// instruction file is looked up inside each channel group folder.
        /// </summary>
        public const string FilePreUpdateScript = "pre-update.sh";
        public const string FilePostUpdateScript = "post-update.sh";
        public const string FileUpdateInstruction = "update.txt";

        /// <summary>
        /// Created by Start and aborted and cleared by Stop.
        /// </summary>
        private Thread _storageUpdateThread;

        /// <summary>
        /// GetUpdatePaths checks each entry and its immediate subdirectories. If that scan throws,
        /// the whole array is returned unfiltered. Entries such as /mnt/usb are also subdirectories
        /// of /mnt, so the same path can be found twice.
        /// </summary>
        public static string[] CommonMountPoints = new[]
                                                   {
                                                       "/mnt",
                                                       "/mnt/sdcard" ,
                                                       "/mnt/media_rw",
                                                       "/mnt/usb_storage",
                                                       "/mnt/usb",
                                                       "/mnt/external_sd",
                                                       "/mnt/internal_sd",
                                                       "/storage",
                                                       "/media",
                                                       "/mnt/usb_storage/USB_DISK0/udisk0",
                                                       "/mnt/usb_storage/USB_DISK0"
                                                   };
        public SharedDiskUpdate(DownloadConfiguration settings)
            : base(settings)
        {
        }
        #region Updates Downloader

        /// <summary>
        /// Runs until DownloadPlayer.ModeShutdownApp is set. Each pass handles the configured mount
        /// point first, then every scanned update path except that one, so it is not processed
        /// twice in one pass.
        /// </summary>
        private void StorageUpdateProcess()
        {
            while (!DownloadPlayer.ModeShutdownApp)
            {
                try
                {
                    // When this code mounts devices itself, it needs both a device path and a
                    // mount point; without either it waits and retries.
                    if (!Settings.DeviceMountedbyOs)
                    {
                        if (string.IsNullOrEmpty(Settings.DeviceUpdate))
                        {
                            Thread.Sleep(5000);
                            continue;
                        }

                        if (string.IsNullOrEmpty(Settings.DeviceMountPoint))
                        {
                            Thread.Sleep(5000);
                            continue;
                        }
                        // When the configured device file has gone but is still reported as
                        // mounted, it is unmounted so a stale mount is not left behind.
                        if (!File.Exists(Settings.DeviceUpdate))
                        {
                            if (Exec.IsMounted(Settings.DeviceUpdate))
                                Exec.Umount(Settings.DeviceUpdate);
                        }
                    }
                    ProcessStorageUpdate(Settings.DeviceUpdate,
                                         Settings.DeviceMountPoint,
                                         Settings.DeviceFileSystem,
                                         DownloadPlayer.GeneralSettings.DataPath,
                                         DownloadPlayer.GeneralSettings.MediaPath);
                    //check for a mounted update default partition
                    var commonPaths = GetUpdatePaths();

                    foreach (var path in commonPaths)
                    {
                        if (path == Settings.DeviceMountPoint)
                            continue;
                        ProcessStorageUpdate(Settings.DeviceUpdate,
                                             path,
                                             Settings.DeviceFileSystem,
                                             DownloadPlayer.GeneralSettings.DataPath,
                                             DownloadPlayer.GeneralSettings.MediaPath);
                    }
                    // Sleeps five seconds between passes.
                    Thread.Sleep(5000);
                }
                catch (ThreadAbortException)
                {
                    // Stop aborts the thread, which ends the loop here. Any other exception is
                    // logged and the loop carries on.
                    return;
                }
                catch (Exception ex)
                {
                    LogMessage(@"StorageUpdateProcess " + ex.Message, LogMode.Error, SourceThread.Downloader);
                }
            }
        }


        /// <summary>
        /// Builds the candidate list from IsUpdate over each common mount point and its direct
        /// subdirectories. The list is built before any update runs. A duplicate entry therefore
        /// returns early on its second visit once the first visit has written the licence marker.
        /// </summary>
        private string[] GetUpdatePaths()
        {
            var paths = new List<string>();
            try
            {
                foreach (var path in CommonMountPoints)
                {
                    if (IsUpdate(path))
                        paths.Add(path);

                    // An access error while listing one entry skips only that entry's
                    // subdirectories, not the rest of the scan.
                    try
                    {
                        if (!Directory.Exists(path))
                            continue;
                        var dirs = Directory.GetDirectories(path);
                        foreach (var dir in dirs)
                        {
                            if (IsUpdate(dir))
                                paths.Add(dir);
                        }
                    }
                    catch (UnauthorizedAccessException)
                    {
                    }
                }
                return paths.ToArray();
            }
            catch (Exception ex)
            {
                LogMessage(@"GetUpdatePaths " + ex.Message, LogMode.Error, SourceThread.Downloader);
            }
            // Returns the unfiltered list only when the scan fails outside the inner try.
            // ProcessStorageUpdate repeats the folder and marker checks, so unsuitable entries
            // still return early there.
            return CommonMountPoints;
        }

        /// <summary>
        /// Rejects paths that already carry the licence-key file, because ProcessStorageUpdate
        /// writes that file ("OK" or a failure note) once it has dealt with the media.
        /// </summary>
        private bool IsUpdate(string path)
        {
            try
            {
                //check for a valid folder
                if (!Directory.Exists(path))
                {
                    return false;
                }
                //check for a valid license
                if (File.Exists(Path.Combine(path, DownloadPlayer.GeneralSettings.LicenceKey)))
                {
                    return false;
                }
                //check for an update folder
                if (Directory.Exists(Path.Combine(path, Folders.DirUpdateOffline)))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                LogMessage(@"IsUpdate " + ex.Message, LogMode.Error, SourceThread.Downloader);
                return false;
            }
        }

        /// <summary>
        /// Mounts when needed, then applies the update to every channel whose instructions match.
        /// When the app mounts devices itself, calls for the scanned common paths also return at
        /// the device-file check if the configured device is absent.
        /// </summary>
        protected void ProcessStorageUpdate(string storageDevice, string mountPoint, string fileSystemType, string databasePath, string mediaPath)
        {
            try
            {
                //check for a mounted disk
                if (!Settings.DeviceMountedbyOs)
                {
                    //check media partition exists 
                    if (!File.Exists(storageDevice))
                    {
                        return;
                    }
                    //check for a valid media mount
                    if (!Directory.Exists(Path.Combine(mountPoint, Folders.DirUpdateOffline)))
                    {
                        if (Settings.DeviceMountedbyOs)
                        {
                            Thread.Sleep(5000);
                            return;
                        }
                        //unable to mount exit
                        if (!Exec.Mount(storageDevice, mountPoint, fileSystemType))
                        {
                            // On a failed mount it logs the device, mount point and filesystem
                            // type, waits five seconds and gives up until the next pass.
                            LogMessage(@"USB attached unable to mount " + storageDevice + " on " + mountPoint + " as "+fileSystemType,
                                LogMode.Warning, SourceThread.Downloader);
                            Thread.Sleep(5000);
                            return;
                        }
                    }
                }
                //check for a valid license
                if (File.Exists(Path.Combine(mountPoint, DownloadPlayer.GeneralSettings.LicenceKey)))
                {
                    return;
                }
                //check for an update folder
                if (!Directory.Exists(Path.Combine(mountPoint, Folders.DirUpdateOffline)))
                {
                    // With OS-mounted media, a missing update folder is normal, so it only waits;
                    // otherwise it warns that the mounted device is not an update.
                    if (Settings.DeviceMountedbyOs)
                    {
                        Thread.Sleep(5000);
                        return;
                    }
                    LogMessage(@"USB attached but not valid update",
                                LogMode.Warning, SourceThread.Downloader);
                    return;
                }

                // Tracks whether any channel matched; the completion steps run only when one did.
                var updated = false;
                // Channel index 0 is never processed. For example, with TotalChannels = 3 only
                // channels 1 and 2 are checked, each against databasePath/1 and databasePath/2.
                for (int i = 1; i < DownloadPlayer.TotalChannels; i++)
                {
                    //check for a valid license, a channel the update is not for is skipped
                    if (!CheckDatabaseIsValid(DownloadPlayer.GeneralSettings.LicenceKey, i, mountPoint,Path.Combine(databasePath, i.ToString()), Path.Combine(mountPoint, Folders.DirUpdateOffline)))
                    {
                        LogMessage(@"USB attached but not valid update for this license",
                            LogMode.Warning, SourceThread.Downloader);
                        continue;
                    }
                    updated = true;
                    LogMessage(@"USB update running, pausing playback.", LogMode.Warning, SourceThread.Downloader);
                    //pause all players
                    DownloadPlayer.Channels[i].RequestCommand(PlayerCommands.UpdateStop);
                    //10 deley to catchup outstanding downloads
                    DelayDownloads(10);
                    //run pre-update scripts
                    LogMessage(@"USB running pre-update scripts.", LogMode.Warning, SourceThread.Downloader);
                    // Runs once for each matched channel with an effectively unlimited timeout, so
                    // two matching channels run the pre-update script twice.
                    Exec.RunInTmpAsRoot(Path.Combine(mountPoint, FilePreUpdateScript), int.MaxValue);
                    //re-init downloader
                    LogMessage(@"USB update re-initialise downloader.", LogMode.Warning, SourceThread.Downloader);
                    // Waits one second so the reinit request can start before Initalising is
                    // polled.
                    DownloadPlayer.Channels[i].RequestCommand(PlayerCommands.Reinit, true);
                    Thread.Sleep(1000);
                    //10 delay
                    while (DownloadPlayer.Channels[i].Initalising)
                    {
                        Thread.Sleep(1000);
                    }
                    DelayDownloads(10);
                    //create a list of all disk media
                    var files = new List<string>();
                    //get all disk media in root
                    foreach (var file in Directory.GetFiles(mountPoint))
                    {
                        // Only files that ParseMediaType recognises are kept. Only the mount root
                        // and its Media folder are scanned, not their subfolders.
                        var item = new PlayItem();
                        if (item.ParseMediaType("", file) != PlayItemType.Unknown)
                            files.Add(file);
                    }
                    //get all disk media in media folder, when the disk has one
                    if (Directory.Exists(Path.Combine(mountPoint, Folders.DirMedia)))
                        foreach (var file in Directory.GetFiles(Path.Combine(mountPoint, Folders.DirMedia)))
                        {
                            var item = new PlayItem();
                            if (item.ParseMediaType("", file) != PlayItemType.Unknown)
                                files.Add(file);
                        }
                    //copy
                    foreach (var media in files)
                    {
                        if (media == null)
                            continue;
						// The media list is rebuilt and copied again for every matched channel
						// into the same mediaPath.
						UpdateUi("Checking "+media);
                        // Disk space is checked before each copy. On Stop it writes a FAILED
                        // marker, so this media is skipped from then on, and returns without
                        // sending UpdateStart or requesting a restart.
                        if (DiskUsageMonitor.Status == DiskUsageStatus.Stop)
                        {
                            FileSystem.Touch(Path.Combine(mountPoint, DownloadPlayer.GeneralSettings.LicenceKey), "FAILED: Disk space threshold met, update aborted.");
                            return;
                        }
                        LogMessage("Copying " + media + " to " + mediaPath, LogMode.Information, SourceThread.Downloader);
                        // The destination keeps only the file name. A file in the Media folder
                        // with the same name as one in the root is copied after it to the same
                        // target.
                        FileSystem.Copy(media, Path.Combine(mediaPath, Path.GetFileName(media)));
                    }
                    //unpause
                    LogMessage(@"USB starting player.", LogMode.Warning, SourceThread.Downloader);
                    // Resumes the channel that UpdateStop paused above.
                    DownloadPlayer.Channels[i].RequestCommand(PlayerCommands.UpdateStart);
                }
                if (!updated)
                    return;
                LogMessage(@"USB update completed.", LogMode.Warning, SourceThread.Downloader);
                //write license
                FileSystem.Touch(Path.Combine(mountPoint, DownloadPlayer.GeneralSettings.LicenceKey),"OK");
                //write certificate
                Certificate.Create(DownloadPlayer.GeneralSettings.LicenceKey, DownloadPlayer.GeneralSettings.MachineKey, DownloadPlayer.GeneralSettings.ApplicationPath, DownloadPlayer.GeneralSettings.DaysOfflineAllowed);
                //run post-update scripts
                LogMessage(@"USB running post-update scripts.", LogMode.Warning, SourceThread.Downloader);
                Exec.RunInTmpAsRoot(Path.Combine(mountPoint, FilePostUpdateScript), int.MaxValue);
                // Unmounts only when this code was responsible for mounting.
                if (!Settings.DeviceMountedbyOs)
                {   //try unmount
                    if (!Exec.Umount(storageDevice))
                        LogMessage(@"Error failed to un-mount " + mountPoint, LogMode.Error, SourceThread.Downloader);
                }
                // Requests a restart once all channels are done.
                RequestRestart(1);
            }
            catch (ThreadAbortException)
            {
                // Thread abort from Stop ends the update in progress.
                return;
            }
            catch (Exception ex)
            {
                LogMessage(@"ApplyStorageUpdate " + ex.Message, LogMode.Error, SourceThread.Downloader);
            }
        }

        /// <summary>
        /// Each subdirectory of the offline update folder must have an integer name, its channel
        /// group, and an encrypted update.txt. The first matching instruction copies a data.db and
        /// decides the result. For example, folder "2" with the line "KEY&lt;tab&gt;1&lt;tab&gt;2"
        /// matches only channel 1 when the licence key is KEY.
        /// </summary>
        private bool CheckDatabaseIsValid(string licenseKey, int channelNo, string mountPoint, string databasePath, string offlineUpdatePath)
        {
            try
            {
                var dirs = Directory.GetDirectories(offlineUpdatePath);
                foreach (var dir in dirs)
                {
                    if (!File.Exists(Path.Combine(dir, FileUpdateInstruction)))
                    {
                        continue;
                    }
                    var fEncryption = new FileEncryption(SecurityFile.Token());
                    var instructions = new ASCIIEncoding();
                    // The decrypted bytes are read as ASCII, NUL characters are removed, and the
                    // text is split on line feeds with empty lines dropped.
                    var lines =
                        instructions.GetString(fEncryption.DecryptFile(Path.Combine(dir,FileUpdateInstruction),SecurityFile.Token()))
                            .Replace("\0", "")
                            .Split("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    var dirname = new FileInfo(dir).Name;
                    int chgroup;
                    if (!int.TryParse(dirname, out chgroup))
                    {
                        LogMessage(@"Channel group folder name invalid: " + dirname + @" from: " + dir, LogMode.Verbose,
                            SourceThread.Downloader);
                        continue;
                    }
                    //skip the first line as its the header record
                    for (int i = 1; i < lines.GetUpperBound(0)+1; i++)
                    {
                        // Fields are licence, channel number and channel group. Empty fields are
                        // removed, so a blank field shifts the fields that follow it.
                        var update = lines[i].Split("\t".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        if (update.Length < 3)
                        {
                            LogMessage(string.Format(@"Update instruction, invalid number of items on line: {0}", i),LogMode.Verbose, SourceThread.Downloader);
                            continue;
                        }
                        if (string.IsNullOrEmpty(update[0]))
                        {
                            LogMessage(@"Update instruction, license invalid: " + update[0], LogMode.Verbose, SourceThread.Downloader);
                            continue;
                        }
                        int chno;
                        if (! int.TryParse(update[1],out chno))
                        {
                            LogMessage(@"Update instruction, channel  iinvalid: " + update[1], LogMode.Verbose, SourceThread.Downloader);
                            continue;
                        }
                        int chgrp;
                        if (!int.TryParse(update[2], out chgrp))
                        {
                            LogMessage(@"Update instruction, channel group invalid: " + update[2], LogMode.Verbose, SourceThread.Downloader);
                            continue;
                        }
                        if ((channelNo != chno) || (chgroup != chgrp))
                        {
                            LogMessage(string.Format(@"Update instruction, channel group folder: {0} does not apply to channel: {1}",dirname,channelNo), LogMode.Information, SourceThread.Downloader);
                            continue;
                        }
                        // "***ALL***" matches any licence key.
                        if (((update[0].Trim() == licenseKey) || (update[0].Trim() == @"***ALL***")))
                        {
                            LogMessage(@"Update instruction, valid license key found: " + update[0].Trim(), LogMode.Information, SourceThread.Downloader);
                            //a data.db in the disk root is taken in place of the channel group one
                            if (File.Exists(Path.Combine(mountPoint, "data.db")))
                            {
                                LogMessage(@"Copying data.db to " + databasePath, LogMode.Information, SourceThread.Downloader);
                                if (!FileSystem.Copy(Path.Combine(mountPoint,"data.db"),Path.Combine( databasePath , "data.db")))
                                {
                                    LogMessage(@"Unable to copy data.db aborting.", LogMode.Error, SourceThread.Downloader);
                                    return false;
                                }
                                return true;
                            }
                            // The group's data.db must pass Md5Sum.VerifyMd5File before it is
                            // copied.
                            if (!Md5Sum.VerifyMd5File(Path.Combine(dir, "data.db")))
                            {
                                LogMessage(@"Database failed md5sum check data.db aborting.", LogMode.Error, SourceThread.Downloader);
                                return false;
                            }
                            LogMessage(@"Copying data.db to " + databasePath, LogMode.Information, SourceThread.Downloader);
                            if (!FileSystem.Copy(Path.Combine(dir, "data.db"), Path.Combine(databasePath, "data.db")))
                            {
                                LogMessage(@"Database failed to copy data.db aborting.", LogMode.Error, SourceThread.Downloader);
                                return false;
                            }
                            return true;
                        }
                    }
                }
                // No folder held a matching line for this channel.
                LogMessage(@"Invalid Update License Key Not Found.", LogMode.Error, SourceThread.Downloader);
                return false;
            }
            catch (Exception e)
            {
                LogMessage(@"CheckValidUpdate " + e.Message, LogMode.Error, SourceThread.Downloader);
                return false;
            }
        }
        #endregion

        #region System

        /// <summary>
        /// Each call creates and starts a new polling thread at below-normal priority.
        /// Thread.Sleep(0) yields so the new thread can begin.
        /// </summary>
        public override void Start()
        {
            _storageUpdateThread = new Thread(StorageUpdateProcess)
                                   {Name = "CDUSBUpdate", Priority = ThreadPriority.BelowNormal};
            _storageUpdateThread.Start();
            Thread.Sleep(0);
        }

        /// <summary>
        /// Aborting raises ThreadAbortException on the polling thread, which StorageUpdateProcess
        /// and ProcessStorageUpdate catch to return.
        /// </summary>
        public override void Stop()
        {
            if (_storageUpdateThread != null)
            {
                _storageUpdateThread.Abort();
                _storageUpdateThread = null;
            }
        }


        #endregion
    }
}
