/*
 * Installer that installation tools pick up through RunInstaller(true). It registers the service
 * to run as LocalSystem, and both of its after-install handlers are empty.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace DownloadPlayerWindows
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller() { InitializeComponent(); }

        private void ServiceProcessInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {

        }

        private void ServiceInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {

        }
    }
}
