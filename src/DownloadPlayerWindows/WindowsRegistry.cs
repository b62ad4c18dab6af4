/*
 * Stores the application path as the Path value under HKEY_CURRENT_USER\Software\DownloadPlayer,
 * and Registry.SetValue creates the key if it is absent. Any failure, such as denied access, is
 * only logged.
 */
using Torrino.Shared.Logging;
using Microsoft.Win32;

namespace DownloadPlayerWindows
{
    public static class WindowsRegistry
    {
        public static void UpdatePath(string applicationPath)
        {
            try
            {
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\DownloadPlayer", "Path",
                    applicationPath);
            }
            catch (System.Exception exception)
            {
                LogWriter.WriteLine("Main() " + exception, LogMode.Error, SourceThread.System);
            }

        }
    }
}
