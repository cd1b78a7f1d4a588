/*
 * Maps an installation directory to the expected paths of the desktop executable, the service
 * executable, their .config files and the service JSON configuration. The FileInfo objects are
 * only paths; nothing here checks whether the files exist, so callers must test Exists themselves.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using VelsaVel.ServiceControl.WindowsServices;

namespace VelsaVel.ServiceControl
{
    public class ExistingInstallationInfo
    {
        internal ExistingInstallationInfo( DirectoryInfo installationDirectory )
        {
            this.InstallationDirectory = installationDirectory;

            // A null directory fails here with a NullReferenceException.
            var baseDirString = installationDirectory.FullName;
            this.VelsaVelExe = new FileInfo( Path.Combine( baseDirString, "VelsaVel.exe" ) );
            this.VelsaVelExeAppConfig = new FileInfo( Path.Combine( baseDirString, "VelsaVel.exe.config" ) );
            this.VelsaVelServiceExe = new FileInfo( Path.Combine( baseDirString, "VelsaVel.Service.exe" ) );
            this.VelsaVelServiceExeAppConfig = new FileInfo( Path.Combine( baseDirString, "VelsaVel.Service.exe.config" ) );
            this.VelsaVelServiceConfigurationJson = new FileInfo( Path.Combine( baseDirString, "VelsaVelServiceConfiguration.json" ) );
        }

        public DirectoryInfo InstallationDirectory { get; }

        public FileInfo VelsaVelExe { get; }
        public FileInfo VelsaVelExeAppConfig { get; }

        public FileInfo VelsaVelServiceExe { get; }
        public FileInfo VelsaVelServiceExeAppConfig { get; }
        public FileInfo VelsaVelServiceConfigurationJson { get; }
    }
}
