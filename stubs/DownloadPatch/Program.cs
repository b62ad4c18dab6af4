// Stand-in for DownloadPatch.exe, which the player starts for a restart command before it exits.
// The real program patches and restarts the machine; this one only records that it was started,
// by appending a line to DownloadPatch.log beside itself.
using System;
using System.IO;

namespace DownloadPatch
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var folder = Path.GetDirectoryName(typeof(Program).Assembly.Location) ?? ".";
            File.AppendAllText(Path.Combine(folder, "DownloadPatch.log"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " DownloadPatch started" + Environment.NewLine);
        }
    }
}
