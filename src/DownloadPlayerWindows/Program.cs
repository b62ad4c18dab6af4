using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceProcess;
using System.Windows.Forms;
using Torrino.Shared.Configuration;
using Torrino.Shared.Logging;
using Torrino.Shared.Models.Ui;
using Torrino.Shared.Player;
using Torrino.Shared.Player.App;
using Torrino.Shared.Web;

namespace DownloadPlayerWindows
{
    public static class Program
    {
        private static SharedDiskUpdate _diskUpdate;

        /// <summary>
        /// Started by the service host it runs as the service; otherwise the splash shows while the
        /// player starts, then the embedded web window (zone 1 in WebUIEmbedded mode) or the tray
        /// icon. Leaving the window or the tray stops the player.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            var applicationPath = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            // The restart command starts DownloadPatch.exe by name from the program's folder.
            Environment.CurrentDirectory = applicationPath;
            WindowsRegistry.UpdatePath(applicationPath);
            DownloadPlayer.GeneralSettings = new GeneralSettings();
            DownloadPlayer.GeneralSettings.Read(applicationPath);
            DownloadPlayer.DownloaderSettings = new DownloadConfiguration();
            DownloadPlayer.DownloaderSettings.Read();

            if (StartedByServiceHost())
            {
                ServiceBase.Run(new DownloadPlayerService());
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var splash = new FrmSplash();
            // Started once the splash shows, so it shows the start's log lines.
            splash.Shown += (sender, e) => StartService();
            Application.Run(splash);

            if (DownloadPlayer.Channels.Count > 1 && DownloadPlayer.Channels[1].Settings.UserInterfaceMode == UserInterfaceType.WebUIEmbedded)
                Application.Run(new PlayerWindow());
            else
                Application.Run(new SystemTrayApp());
            StopService();
        }

        /// <summary>
        /// Creates and starts the server, the downloader, the offline update and a player per zone;
        /// each runs on its own thread, so this returns at once. Channels[0], the platform-wide
        /// entry, holds no player (null).
        /// </summary>
        public static void StartService()
        {
            var settings = DownloadPlayer.GeneralSettings;
            LogWriter.Level = settings.LogLevel;
            LogWriter.WriteLine("Starting " + DownloadPlayer.ApplicationName, LogMode.Information, SourceThread.System);

            DownloadPlayer.Channels = new List<SharedPlayerChannel> { null };
            for (var i = 1; i <= settings.Channels; i++)
            {
                var zone = new PlayerSettings { Index = i };
                zone.Read();
                DownloadPlayer.Channels.Add(new NativePlayer(zone));
            }

            DownloadPlayer.Server = new NativeServer(settings);
            DownloadPlayer.Downloader = new NativeDownloader(DownloadPlayer.DownloaderSettings);
            _diskUpdate = new SharedDiskUpdate(DownloadPlayer.DownloaderSettings);
            DownloadPlayer.Server.Start(new WebApiClientConnectionSettings { BaseUrl = settings.ServiceUrl });
            DownloadPlayer.Downloader.Start();
            _diskUpdate.Start();
            for (var i = 1; i < DownloadPlayer.Channels.Count; i++)
                DownloadPlayer.Channels[i].Start();

            DownloadPlayer.IsRunning = true;
        }

        /// <summary>
        /// Sets ModeShutdownApp, then stops the zones, the offline update, the downloader and the
        /// server.
        /// </summary>
        public static void StopService()
        {
            DownloadPlayer.ModeShutdownApp = true;
            LogWriter.WriteLine("Stopping " + DownloadPlayer.ApplicationName, LogMode.Information, SourceThread.System);
            for (var i = 1; i < DownloadPlayer.Channels.Count; i++)
                DownloadPlayer.Channels[i].Stop();
            _diskUpdate.Stop();
            DownloadPlayer.Downloader.Stop();
            DownloadPlayer.Server.Stop();
            DownloadPlayer.IsRunning = false;
        }

        /// <summary>
        /// Mono's Application.Exit raises FormClosing again for every open form, so the window's
        /// FormClosing, which calls Application.Exit, would recurse until the stack overflows: here
        /// the window's closing runs once.
        /// </summary>
        private class PlayerWindow : FrmPlayerWebBrowser
        {
            private bool _closing;

            protected override void OnFormClosing(FormClosingEventArgs e)
            {
                if (_closing) return;
                _closing = true;
                base.OnFormClosing(e);
            }
        }

        /// <summary>
        /// Under Mono the service host is mono-service, which runs this program inside its own
        /// process, so the process's first argument is mono-service.exe (no argument of ours is
        /// needed, and a desktop start can't be mistaken for it). On Windows the service control
        /// manager starts the program itself, outside an interactive session.
        /// </summary>
        private static bool StartedByServiceHost()
        {
            var host = Path.GetFileName(Environment.GetCommandLineArgs()[0]);
            if (host.StartsWith("mono-service", StringComparison.OrdinalIgnoreCase)) return true;
            return Type.GetType("Mono.Runtime") == null && !Environment.UserInteractive;
        }
    }
}
