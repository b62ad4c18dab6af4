/*
 * Windows service host. When the service control manager starts or stops the service, it writes an
 * Information entry to the event log under the application name and then hands control to
 * Program.StartService or Program.StopService.
 */
using System.Diagnostics;
using System.ServiceProcess;
using Torrino.Shared.Player;

namespace DownloadPlayerWindows
{
    public partial class DownloadPlayerService : ServiceBase
    {

        public DownloadPlayerService() {
        
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            EventLog.WriteEntry(DownloadPlayer.ApplicationName, "Starting", EventLogEntryType.Information);
            Program.StartService();
            base.OnStart(args);
        }

        protected override void OnStop()
        {
            EventLog.WriteEntry(DownloadPlayer.ApplicationName, "Stopping", EventLogEntryType.Information);
            Program.StopService();
            base.OnStop();
        }
    }
}
