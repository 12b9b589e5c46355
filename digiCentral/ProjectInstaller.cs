using System.Configuration.Install;
using System.ComponentModel;
using System.ServiceProcess;

namespace digiCentral
{
    /// <summary>
    /// RunInstaller(true) lets installer tools find this class and register the service.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components;

        private ServiceProcessInstaller serviceProcessInstaller;
        private ServiceInstaller serviceInstaller;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            serviceProcessInstaller = new ServiceProcessInstaller();
            serviceInstaller = new ServiceInstaller();

            // Service account information
            // - LocalService: Operates code with the credentials of the local computer and uses the computer account. Services that run in the context of the LocalService account access network resources as a null session without credentials.
            // - NetworkService: Operates code with the credentials of the local computer and it accesses network resources it presents the credentials of the computer.
            // - LocalSystem: Operates code with the highest privileges in the local computer and acts as the computer on the network.
            serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
            serviceProcessInstaller.Password = null;
            serviceProcessInstaller.Username = null;

            // Service information.
            // - Automatic: Service is started at boot.
            // - Manual: The service is started by user only.
            serviceInstaller.Description = "Central repository for Digital Tachograph files.";
            serviceInstaller.DisplayName = "Fabrikam digiCentral";
            serviceInstaller.ServiceName = "digiCentral";
            serviceInstaller.StartType = ServiceStartMode.Automatic;

            // Add installers to collection.
            this.Installers.AddRange(new Installer[] { serviceProcessInstaller, serviceInstaller });
        }
    }
}
