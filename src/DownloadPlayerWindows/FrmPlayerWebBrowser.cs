/*
 * Full-screen form that hosts an embedded WebView pointed at the player's own HTTP endpoint, built
 * from the configured IP and port. Closing the form disposes the view, flags the app for shutdown
 * and exits the message loop.
 */
using System;
using EO.WebBrowser;
using System.Windows.Forms;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;

namespace DownloadPlayerWindows
{
    public partial class FrmPlayerWebBrowser : Form
    {
        private readonly WebView _webView;
        private readonly string _baseUrl;

        public FrmPlayerWebBrowser()
        {
            
            InitializeComponent();
            _baseUrl = "http://"+DownloadPlayer.GeneralSettings.HttpIp+":"+DownloadPlayer.GeneralSettings.HttpPort;
            _webView = new WebView();
            var box = new PictureBox(){Dock = DockStyle.Fill};
            Controls.Add(box);
             // The view is created on the native window handle of a PictureBox that fills the
             // form.
             _webView.Create(box.Handle);
            Cursor.Show();
            // Engine exceptions are written to the log at verbose level instead of being raised to
            // the form.
            EO.Base.Runtime.Exception += Runtime_Exception; //Handle error
            
        }

        private void FrmPlayerWebBrowser_Load(object sender, EventArgs e)
        {
            // Navigation starts on Load, after the constructor has created the view.
            _webView.Url = _baseUrl;
        }

        private void Runtime_Exception(object sender, EO.Base.ExceptionEventArgs e)
        {
            LogWriter.WriteLine(0, e.ErrorException.Message, LogMode.Verbose, SourceThread.Ui);
        }

        private void FrmPlayerWebBrowser_FormClosing(object sender, FormClosingEventArgs e)
        {
            _webView.Dispose();
            DownloadPlayer.ModeShutdownApp = true;
            Application.Exit();
        }
    }
}
