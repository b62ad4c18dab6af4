using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Torrino.Shared.Logging;

namespace Torrino.Shared.Utilities
{
    /// <summary>
    /// Runs the system's mount, umount and shell for the offline update.
    /// </summary>
    public static class Exec
    {
        public static bool IsMounted(string device)
        {
            // A device counts as mounted when it is the first field of a /proc/mounts line. It
            // must match that field exactly as written there.
            return File.ReadAllLines("/proc/mounts").Any(line => line.Split(' ')[0] == device);
        }

        public static bool Umount(string device)
        {
            // The quotes keep a device path with spaces as one argument. The time limit is 30
            // seconds.
            return Run("umount", "\"" + device + "\"", 30000);
        }

        public static bool Mount(string device, string mountPoint, string fileSystemType)
        {
            // mount needs the mount point to exist. CreateDirectory does nothing if the folder is
            // already there.
            Directory.CreateDirectory(mountPoint);
            return Run("mount", "-t " + fileSystemType + " \"" + device + "\" \"" + mountPoint + "\"", 30000);
        }

        /// <summary>
        /// Runs the script with the shell in the temp folder; a missing script is skipped. The script
        /// is stopped once the time limit has passed.
        /// </summary>
        public static void RunInTmpAsRoot(string script, int timeoutInMilliseconds)
        {
            if (File.Exists(script))
                Run("/bin/sh", "\"" + script + "\"", timeoutInMilliseconds);
        }

        /// <summary>
        /// Returns true only when the process exits with code 0 within the time limit. A start
        /// failure or a timeout is logged and gives false.
        /// </summary>
        private static bool Run(string fileName, string arguments, int timeoutInMilliseconds)
        {
            try
            {
                using (var process = Process.Start(new ProcessStartInfo(fileName, arguments)
                       {
                           UseShellExecute = false,
                           WorkingDirectory = Path.GetTempPath()
                       }))
                {
                    if (!process.WaitForExit(timeoutInMilliseconds))
                    {
                        process.Kill();
                        LogWriter.WriteLine(fileName + " " + arguments + " timed out.", LogMode.Error, SourceThread.System);
                        return false;
                    }
                    return process.ExitCode == 0;
                }
            }
            catch (Exception ex)
            {
                LogWriter.WriteLine(fileName + " " + arguments + " " + ex.Message, LogMode.Error, SourceThread.System);
                return false;
            }
        }
    }
}
