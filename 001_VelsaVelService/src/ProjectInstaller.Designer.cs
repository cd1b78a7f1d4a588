using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.ServiceProcess;

namespace VelsaVel.Service {
    [RunInstaller(true)]
    public sealed class ProjectInstaller : Installer {
        public ProjectInstaller() {
            var InstallerProcess = new ServiceProcessInstaller {
                Account = ServiceAccount.NetworkService
            };
            this.Installers.Add(InstallerProcess);

            var InstallerService = new ServiceInstaller {
                DisplayName = "DALREVO Connector Service",
                ServiceName = VelsaVelWindowsService.WindowsServiceName,
                Description = "Collects Repair Order data and pushes it to shop-portal.example for easy access directly from your shop workers' web-browsers.",
                StartType = ServiceStartMode.Automatic,
                DelayedAutoStart = true
            };
            this.Installers.Add(InstallerService);

            var eventInstaller = new EventLogInstaller {
                Source = ServiceValues.EventSourceName,
                Log = ServiceValues.EventLogName
            };
            this.Installers.Add(eventInstaller);
        }
    }
}
