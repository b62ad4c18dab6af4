/*
 * Splash window shown while the player starts. It copies log messages from the System thread into
 * its progress label and polls every 100 ms until DownloadPlayer.IsRunning becomes true, then
 * detaches from the log event and closes. Its colors and font come from the current skin when it
 * is constructed.
 */
using System;
using System.Windows.Forms;
using Torrino.Shared.Logging;
using Torrino.Shared.Player;


namespace DownloadPlayerWindows
{
    public partial class FrmSplash : Form
    {

        public FrmSplash()
        {
   
            InitializeComponent();
            SetSkinForView();
        }

        private void FrmSplash_Load(object sender, EventArgs e)
        {
            // Polling decides when to close, so the splash stays up to about 100 ms after startup
            // completes.
            TmrLoadingCaption.Interval = 100;
            TmrLoadingCaption.Enabled = true;
            LogWriter.LogChangedEvent += LogWriter_LogChangedEvent;

        }

        private void LogWriter_LogChangedEvent(object sender, LogEventArgs e)
        {
            // Only messages tagged SourceThread.System are shown; messages from the UI, server or
            // downloader threads are ignored.
            if (e.Name != SourceThread.System) return;
            UpdateProgressText(e.Message);
        }

        private delegate void SafeCallDelegate(string text);

        /// <summary>
        /// Log events can be raised on any thread. When called off the UI thread, the method
        /// re-invokes itself through Invoke, which waits until the label has been updated.
        /// </summary>
        private void UpdateProgressText(string text)
        {
            if (LblProgress.InvokeRequired)
            {
                var safeCallDelegate = new SafeCallDelegate(UpdateProgressText);
                LblProgress.Invoke(safeCallDelegate, text);
            }
            else { LblProgress.Text = text; }
        }

        private void SetSkinForView()
        {
            // If applying the skin fails, the failure is logged and the designer colors stay in
            // place.
            try
            {
                UiHelper.SkinControl(LblProgress, UiHelper.UiFromSkinColor(DownloadPlayer.Skin.TextColor1), DownloadPlayer.Skin.FontHeading1);
                BackColor = UiHelper.UiFromSkinColor(DownloadPlayer.Skin.BackgroundColor1);
            }
            catch (Exception exception)
            {
               LogWriter.WriteLine("SetSkinForView " + exception.Message, LogMode.Error, SourceThread.Ui);
            }
        }

        private void TmrLoadingCaption_Tick(object sender, EventArgs e)
        {
            if(DownloadPlayer.IsRunning)
            {
                // Log lines from other threads must not reach the closed splash.
                LogWriter.LogChangedEvent -= LogWriter_LogChangedEvent;
                Close();
            }
        }
    }
}
