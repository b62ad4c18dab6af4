/*
 * Application context that shows a tray icon with Open and Exit menu items. Open asks
 * DownloadPlayer to open the default browser. Exit hides the icon, sets both shutdown flags and
 * exits the message loop. If the icon cannot be created, the error is logged and the context runs
 * without an icon.
 */
using System;
using System.Windows.Forms;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;
using EO.WebBrowser;

namespace DownloadPlayerWindows
{
    public class SystemTrayApp : ApplicationContext
    {
        private readonly NotifyIcon trayIcon;

        public SystemTrayApp()
        {
            try
            {
                trayIcon = new NotifyIcon
                {
                    Icon = Properties.Resources.icon_light,
                    ContextMenu = new ContextMenu(new[]{
                        new MenuItem("Open",Open),
                        new MenuItem("Exit", Exit)
                        
                    }),
                    Visible = true
                };
            }
            catch (Exception exception)
            {
                LogWriter.WriteLine("SystemTray " + exception.Message, LogMode.Error, SourceThread.Ui);
            }

        }

        private void Exit(object sender, EventArgs e)
        {
            // Hiding the icon before exiting keeps a stale icon from lingering in the tray.
            trayIcon.Visible = false;
            DownloadPlayer.ModeShutdownApp = true;
            DownloadPlayer.ModeShutdownByUser = true;
            Application.Exit();
        }

        private void Open(object sender, EventArgs e)
        {
            DownloadPlayer.OpenDefaultBrowser();
        }

        private void Web(object sender, EventArgs e)
        {
            WebView.ShowDebugUI();
        }
    }
}
