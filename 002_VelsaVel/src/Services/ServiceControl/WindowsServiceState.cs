/*
 * The immutable result of one service status query: the name, the executable check, the executable
 * file, the admin flag and the DalrevoWSStatus. It also holds the config file location derived
 * from the executable. IsRunning and the Can properties delegate to the extension methods, so
 * every caller applies the same status rules.
 */
using System.IO;
using VelsaVel.Config;

namespace VelsaVel.Services.ServiceControl
{
    /// <summary>
    /// Maintains a Windows Service state, including an installed service.
    /// </summary>
    public class WindowsServiceState
    {
        internal WindowsServiceState(string serviceName,
                                     DalrevoWSServiceExecutableStatus serviceExecutableStatus,
                                     FileInfo? serviceExecutable,
                                     bool isRunAsAdmin,
                                     DalrevoWSStatus serviceStatus)
        {
            this.ServiceName = serviceName;
            this.ServiceExecutableStatus = serviceExecutableStatus;
            this.ServiceExecutable = serviceExecutable;
            this.IsRunAsAdmin = isRunAsAdmin;
            this.WSServiceStatus = serviceStatus;

            // The config file is expected next to the executable: for an exe in D:\App\, it is
            // D:\App\ joined with ServiceConfigFile.DefaultFileName. With no executable,
            // ServiceConfigurationFile stays null.
            if (serviceExecutable != null)
            {
                // An executable without a parent directory is rejected, because no config path
                // could be built from it.
                if (serviceExecutable.Directory == null)
                    throw new ArgumentException("serviceExecutable.Directory is null", nameof(serviceExecutable));

                DirectoryInfo serviceDirectory = serviceExecutable.Directory;
                this.ServiceConfigurationFile = new FileInfo(Path.Combine(serviceDirectory.FullName, ServiceConfigFile.DefaultFileName));
            }
        }

        public string ServiceName { get; }

        public DalrevoWSServiceExecutableStatus ServiceExecutableStatus { get; }

        public FileInfo? ServiceExecutable { get; }

        public bool IsRunAsAdmin { get; }

        public DalrevoWSStatus WSServiceStatus { get; }

        public FileInfo? ServiceConfigurationFile { get; }

        public bool IsRunning => this.WSServiceStatus.IsRunning();

        public bool CanEnable => this.WSServiceStatus.CanEnable();

        public bool CanDisable => this.WSServiceStatus.CanDisable();

        public bool CanStart => this.WSServiceStatus.CanStart();

        public bool CanStop => this.WSServiceStatus.CanStop();

        /// <summary>
        /// Both stopped and running instances of the Service can have their config files edited.
        /// </summary>
        public bool CanConfigure => this.WSServiceStatus >= DalrevoWSStatus.Installed_Disabled;
    }
}
