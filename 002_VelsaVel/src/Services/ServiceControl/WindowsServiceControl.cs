using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using VelsaVel.Config;
using VelsaVel.Services.Uac;
using Sfcd.Utility;

namespace VelsaVel.Services.ServiceControl
{
    /// <summary>
    /// Maintains a Windows Service state, including an installed service.
    /// </summary>
    public class WindowsServiceControl : IWindowsServiceControl
    {
        #region Constructor

        public WindowsServiceControl(string serviceName)
        {
            // Blank names are rejected as well as null.
            if (string.IsNullOrWhiteSpace(serviceName))
                throw new ArgumentNullException(nameof(serviceName));

            this.ServiceName = serviceName;
        }

        #endregion

        #region Interface implementations

        public string ServiceName { get; }

        /// <summary>
        /// Never throws: any error is saved and reported as OtherError, with isRunAsAdmin set to
        /// true because the real value may not have been read.
        /// </summary>
        public WindowsServiceState GetCurrentServiceStatus()
        {
            try
            {
                return this.GetCurrentServiceStatusInner();
            }
            catch (Exception ex)
            {
                ExceptionSaver.SaveException(nameof(this.GetCurrentServiceStatus), ex); // Swallow error.
                return new WindowsServiceState(this.ServiceName, DalrevoWSServiceExecutableStatus.Unknown, serviceExecutable: null, isRunAsAdmin: true, DalrevoWSStatus.OtherError);
            }
        }

        private WindowsServiceState GetCurrentServiceStatusInner()
        {
            // Read first so that every state returned below reports it.
            bool isRunAsAdmin = UacHelper2.IsRunAsAdmin();

            // 1. Works out the path to the service EXE from the Windows registry.

            DalrevoWSServiceExecutableStatus serviceExecutableStatus = DalrevoWSServiceExecutableStatus.Unknown;

            WindowsServiceRegistryEntry serviceRegistration = WindowsServiceRegistry.GetServiceEntry(this.ServiceName);

            // Registry outcomes are checked before opening the service, so an unreadable or
            // missing registry entry wins over the control manager's answer.
            if (serviceRegistration.EntryStatus == WindowsServiceRegistryEntryStatus.SecurityException)
            {
                return new WindowsServiceState(this.ServiceName, serviceExecutableStatus, serviceExecutable: null, isRunAsAdmin, DalrevoWSStatus.NoReadPermission);
            }

            if (serviceRegistration.EntryStatus == WindowsServiceRegistryEntryStatus.NotFound)
            {
                return new WindowsServiceState(this.ServiceName, serviceExecutableStatus, serviceExecutable: null, isRunAsAdmin, DalrevoWSStatus.NotInstalled);
            }

            FileInfo? serviceExecutable = null;

            // A registered but missing image path leaves the executable null and its status
            // Unknown, not Missing.
            if (serviceRegistration.ImagePath != null && serviceRegistration.ImagePath.Exists)
            {
                serviceExecutable = serviceRegistration.ImagePath;

                serviceExecutableStatus = GetWSServiceExecutableStatus(serviceExecutable);
            }

            // 2. With the service registration available, the Service Control can now try to be
            // instantiated.

            WindowsServiceOpenResult openResult = WindowsServiceControlManager.GetOpenServiceResult(this.ServiceName);

            switch (openResult)
            {
                case WindowsServiceOpenResult.AccessDenied:
                    // Not sure how it could be denied if the registry was just read successfully...
                    return new WindowsServiceState(this.ServiceName, serviceExecutableStatus, serviceExecutable, isRunAsAdmin, DalrevoWSStatus.NoReadPermission);
                case WindowsServiceOpenResult.ServiceDoesNotExist:
                    // Entry was in the registry before but maybe removed since.
                    return new WindowsServiceState(this.ServiceName, serviceExecutableStatus, serviceExecutable, isRunAsAdmin, DalrevoWSStatus.NotInstalled);
                case WindowsServiceOpenResult.Ok:
                    // Continue.
                    if (serviceRegistration.IsMarkedForDeletion)
                    {
                        // Don't know and don't care what the current service status is.
                        // Probably Running but we don't want people to use this service anymore until they reboot.
                        return new WindowsServiceState(this.ServiceName, serviceExecutableStatus, serviceExecutable, isRunAsAdmin, DalrevoWSStatus.Installed_MarkedForDeletion);
                    }
                    // Falls through to read start mode and status from the service controller.
                    break;
                default:
                    return new WindowsServiceState(this.ServiceName, serviceExecutableStatus, serviceExecutable, isRunAsAdmin, DalrevoWSStatus.OtherError);
            }

            // Else ready to get the running status of the Service.

            WindowsServiceStateSnapshot? snapshot = ServiceProcessServiceController.GetWindowsServiceStateSnapshot(this.ServiceName);

            // A null snapshot means the service controller threw InvalidOperationException, for
            // example because the service was removed between checks.
            if (snapshot == null)
                return new WindowsServiceState(this.ServiceName, serviceExecutableStatus, serviceExecutable, isRunAsAdmin, DalrevoWSStatus.OtherError);

            DalrevoWSStatus dalrevoWidgetAppWinServiceState = GetDalrevoWSStatus(serviceRegistration, snapshot);

            return new WindowsServiceState(this.ServiceName, serviceExecutableStatus, serviceExecutable, isRunAsAdmin, dalrevoWidgetAppWinServiceState);
        }

        /// <summary>
        /// Valid only when this assembly's version is not newer than the service's, and the
        /// service's build time is at most 60 seconds after this assembly's.
        /// </summary>
        private static DalrevoWSServiceExecutableStatus GetWSServiceExecutableStatus(FileInfo velsaVelServiceExeFileInfo)
        {
            // Criteria:
            //
            // - A version in the same way. No value in fussing about compatibility checks: just say
            //   "The service exe you are using is the wrong version. Please update your installation."

            if (!velsaVelServiceExeFileInfo.Exists)
                return DalrevoWSServiceExecutableStatus.Missing;

            FileVersionInfo serviceExeVersion = FileVersionInfo.GetVersionInfo(velsaVelServiceExeFileInfo.FullName);
            // A missing or unparsable FileVersion counts as the wrong version.
            if (!Version.TryParse(serviceExeVersion.FileVersion, out Version? wsServiceExeVersion))
                return DalrevoWSServiceExecutableStatus.IncorrectVersion;

            // Else file exists and has a parsable FileVersion attribute.

            // If they aren't the same version don't use.

            // Version of this .NET assembly. Shouldn't be null for the default constructor.
            Version? thisAssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;

            if (thisAssemblyVersion == null)
                return DalrevoWSServiceExecutableStatus.Unknown;

            // System.Version compares major, minor, build and revision in order; the first
            // difference decides.
            if (thisAssemblyVersion > wsServiceExeVersion)
                return DalrevoWSServiceExecutableStatus.IncorrectVersion;

            DateTime serviceBuildTs = wsServiceExeVersion.GetBuildDateTime();
            DateTime selfBuildTs = thisAssemblyVersion.GetBuildDateTime();

            // The 60-second margin allows two builds of the same release to differ slightly in
            // their build timestamps.
            if (serviceBuildTs.Subtract(selfBuildTs).TotalSeconds > 60d)
                return DalrevoWSServiceExecutableStatus.IncorrectVersion;

            return DalrevoWSServiceExecutableStatus.Valid;
        }

        private static DalrevoWSStatus GetDalrevoWSStatus(WindowsServiceRegistryEntry serviceRegistration, WindowsServiceStateSnapshot snapshot)
        {
            #pragma warning disable IDE0072 // Add missing cases

            // Only Automatic with the delayed flag and Disabled are handled here; every other
            // start mode falls to the generic enabled states below.
            switch (snapshot.StartMode)
            {
                case ServiceStartMode.Automatic:
                    // The delayed flag comes from the registry, while StartMode comes from the
                    // service controller.
                    if (serviceRegistration.DelayedAutoStart)
                    {
                        // New state. Note that the DelayedAutoStart flag changes only with reboots.

                        switch (snapshot.Status)
                        {
                            case ServiceControllerStatus.Stopped:
                                return DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Stopped;
                            case ServiceControllerStatus.Running:
                                return DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Running;
                            default:
                                // An "other" state because it might not be the
                                // service's fault: the user might be using the
                                // services.msc panel or something to control the
                                // service.
                                return DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Other;
                        }
                    }
                    // Automatic without the delayed flag is treated like the other enabled modes.
                    break;
                case ServiceStartMode.Disabled:
                    return DalrevoWSStatus.Installed_Disabled;
            }

            // Strictly doesn't have to automatic to be enabled but that's the
            // only suitable option without further configuration support. The
            // DelayedAutoStart registry flag can be changed to make this label
            // accurate.

            switch (snapshot.Status)
            {
                case ServiceControllerStatus.Stopped:
                    return DalrevoWSStatus.Installed_EnabledOther_Stopped;
                case ServiceControllerStatus.Running:
                    return DalrevoWSStatus.Installed_EnabledOther_Running;
                default:
                    // An "other" state because it might not be the
                    // service's fault: the user might be using the
                    // services.msc panel or something to control the
                    // service.
                    return DalrevoWSStatus.Installed_EnabledOther_Other;
            }

            #pragma warning restore
        }

        /// <summary>
        /// Returns as soon as the elevated sc.exe has been launched; the service may not have
        /// changed state yet.
        /// </summary>
        public Task StartServiceAsync()
        {
            CommandLineServiceControl.StartService(this.ServiceName);
            return Task.CompletedTask;
        }

        public Task StopServiceAsync()
        {
            CommandLineServiceControl.StopService(this.ServiceName);
            return Task.CompletedTask;
        }

        public Task SetServiceStartupAutomaticDelayedStartAsync()
        {
            CommandLineServiceControl.SetServiceStartup(this.ServiceName, CommandLineServiceStart.DelayedAuto);
            return Task.CompletedTask;
        }

        public Task SetServiceDisabledAsync()
        {
            CommandLineServiceControl.SetServiceStartup(this.ServiceName, CommandLineServiceStart.Disabled);
            return Task.CompletedTask;
        }

        #endregion
    }
}
