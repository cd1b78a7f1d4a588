/*
 * Reports and changes the state of one named Windows service. GetCurrentServiceStatus checks, in
 * order, the registry entry, the service executable's version, the service control manager's open
 * result and a ServiceController snapshot, returning at the first check that settles the
 * DalrevoWSStatus; any exception becomes OtherError. The change methods launch sc.exe via
 * CommandLineServiceControl and return completed tasks, so they finish when sc is launched, not
 * when the service has changed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Threading.Tasks;
using VelsaVel.Services.Uac;
using Meldanor.Utility;

namespace VelsaVel.ServiceControl.WindowsServices
{
	public class WindowsServiceControl : IWindowsServiceControl
	{
		public WindowsServiceControl(string serviceName)
		{
			if (string.IsNullOrWhiteSpace(serviceName))
				throw new ArgumentNullException(nameof(serviceName));

			ServiceName = serviceName;
		}

		public string ServiceName { get; }

		public WindowsServiceState GetCurrentServiceStatus()
		{
			try
			{
				return GetCurrentServiceStatusInner();
			}
			catch (Exception ex)
			{
				// Exceptions from any step, including an AggregateException from the open check,
				// end here as OtherError with Unknown executable status and the admin flag
				// reported as true.
				ExceptionSaver.SaveException("GetCurrentServiceStatus", ex);
				return new WindowsServiceState(ServiceName,
					DalrevoWSServiceExecutableStatus.Unknown, null, true, DalrevoWSStatus.OtherError);
			}
		}

		private WindowsServiceState GetCurrentServiceStatusInner()
		{
			var isRunAsAdmin = UacHelper2.IsRunAsAdmin();
			var dalrevoWSServiceExeStatus = DalrevoWSServiceExecutableStatus.Unknown;

			var windowsServiceRegistryEntry = WindowsServiceRegistry.GetServiceEntry(ServiceName);
			// Without read access or without a key, the service control manager is never asked and
			// no executable is reported.
			if (windowsServiceRegistryEntry.EntryStatus == WindowsServiceRegistryEntryStatus.SecurityException)
				return new WindowsServiceState(ServiceName, dalrevoWSServiceExeStatus, null, isRunAsAdmin, DalrevoWSStatus.NoReadPermission);

			if (windowsServiceRegistryEntry.EntryStatus == WindowsServiceRegistryEntryStatus.NotFound)
				return new WindowsServiceState(ServiceName, dalrevoWSServiceExeStatus, null, isRunAsAdmin, DalrevoWSStatus.NotInstalled);

			FileInfo? velsaVelServiceExeFileInfo = null;
			// The version check runs only when ImagePath parsed to an existing file; otherwise the
			// executable status stays Unknown.
			if (windowsServiceRegistryEntry.ImagePath is { Exists: true })
			{
				velsaVelServiceExeFileInfo = windowsServiceRegistryEntry.ImagePath;

				dalrevoWSServiceExeStatus = GetWSServiceExecutableStatus(velsaVelServiceExeFileInfo);
			}

			var openResult = WindowsServiceControlManager.GetOpenServiceResult(ServiceName);
			// A present registry key does not settle the status. AccessDenied gives
			// NoReadPermission, ServiceDoesNotExist gives NotInstalled, and InvalidHandle or
			// InvalidName fall through to OtherError.
			switch (openResult)
			{
				case WindowsServiceOpenResult.AccessDenied:
					return new WindowsServiceState(ServiceName, dalrevoWSServiceExeStatus, velsaVelServiceExeFileInfo, isRunAsAdmin, DalrevoWSStatus.NoReadPermission);
				case WindowsServiceOpenResult.ServiceDoesNotExist:
					return new WindowsServiceState(ServiceName, dalrevoWSServiceExeStatus, velsaVelServiceExeFileInfo, isRunAsAdmin, DalrevoWSStatus.NotInstalled);
				case WindowsServiceOpenResult.Ok:
					if (windowsServiceRegistryEntry.IsMarkedForDeletion)
					{
						return new WindowsServiceState(ServiceName, dalrevoWSServiceExeStatus, velsaVelServiceExeFileInfo, isRunAsAdmin, DalrevoWSStatus.Installed_MarkedForDeletion);
					}

					break;
				default:
					return new WindowsServiceState(ServiceName, dalrevoWSServiceExeStatus, velsaVelServiceExeFileInfo, isRunAsAdmin, DalrevoWSStatus.OtherError);
			}

			WindowsServiceStateSnapshot? snapshot = ServiceProcessServiceController.GetWindowsServiceStateSnapshot(ServiceName);
			// Null here means ServiceController threw InvalidOperationException after the open
			// check had succeeded.
			if (snapshot == null)
				return new WindowsServiceState(ServiceName, dalrevoWSServiceExeStatus, velsaVelServiceExeFileInfo, isRunAsAdmin, DalrevoWSStatus.OtherError);

			var dalrevoWSStatus = GetDalrevoWSStatus(windowsServiceRegistryEntry, snapshot);

			return new WindowsServiceState(ServiceName, dalrevoWSServiceExeStatus, velsaVelServiceExeFileInfo, isRunAsAdmin, dalrevoWSStatus);
		}

		private static DalrevoWSServiceExecutableStatus GetWSServiceExecutableStatus(FileInfo velsaVelServiceExeFileInfo)
		{
			if (!velsaVelServiceExeFileInfo.Exists)
			{
				return DalrevoWSServiceExecutableStatus.Missing;
			}

			// An empty or non-numeric FileVersion counts as IncorrectVersion rather than Unknown.
			if (!Version.TryParse(FileVersionInfo.GetVersionInfo(velsaVelServiceExeFileInfo.FullName).FileVersion, out var dalrevoWSServiceVersion))
			{
				return DalrevoWSServiceExecutableStatus.IncorrectVersion;
			}

			var velsaVelExeVersion = Assembly.GetExecutingAssembly().GetName().Version;
			if (velsaVelExeVersion == null)
			{
				return DalrevoWSServiceExecutableStatus.Unknown;
			}

			if (velsaVelExeVersion > dalrevoWSServiceVersion)
				return DalrevoWSServiceExecutableStatus.IncorrectVersion;

			var dalrevoWSServiceExeBuildDateTime = dalrevoWSServiceVersion.GetBuildDateTime();
			var velsaVelExeBuildDateTime = velsaVelExeVersion.GetBuildDateTime();
			var buildDateDiff = dalrevoWSServiceExeBuildDateTime.Subtract(velsaVelExeBuildDateTime);
			if (buildDateDiff.TotalSeconds > 60)
				return DalrevoWSServiceExecutableStatus.IncorrectVersion;

			return DalrevoWSServiceExecutableStatus.Valid;
		}

		/// <summary>
		/// Only Disabled and delayed Automatic get their own groups; Manual, Boot, System and plain
		/// Automatic map to the EnabledOther states. Pending or paused run states give the Other
		/// variants, so delayed Automatic while StartPending yields
		/// Installed_EnabledAutomaticDelayed_Other.
		/// </summary>
		private static DalrevoWSStatus GetDalrevoWSStatus(WindowsServiceRegistryEntry serviceRegistration, WindowsServiceStateSnapshot snapshot)
		{
			var startMode = snapshot.StartMode;
			switch (startMode)
			{
				case ServiceStartMode.Disabled:
					return DalrevoWSStatus.Installed_Disabled;
				case ServiceStartMode.Automatic when serviceRegistration.DelayedAutoStart:
					switch (snapshot.Status)
					{
						case ServiceControllerStatus.Stopped:
							return DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Stopped;
						case ServiceControllerStatus.Running:
							return DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Running;
						default:
							return DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Other;
					}
			}

			switch (snapshot.Status)
			{
				case ServiceControllerStatus.Stopped:
					return DalrevoWSStatus.Installed_EnabledOther_Stopped;
				case ServiceControllerStatus.Running:
					return DalrevoWSStatus.Installed_EnabledOther_Running;
				default:
					return DalrevoWSStatus.Installed_EnabledOther_Other;
			}
		}

		/// <summary>
		/// Exceptions from launching sc are thrown synchronously by this call, not carried by the
		/// returned task.
		/// </summary>
		public Task StartServiceAsync()
		{
			CommandLineServiceControl.StartService(ServiceName);

			return Task.CompletedTask;
		}

		public Task StopServiceAsync()
		{
			CommandLineServiceControl.StopService(ServiceName);

			return Task.CompletedTask;
		}

		public Task SetServiceStartupAutomaticDelayedStartAsync()
		{
			CommandLineServiceControl.SetServiceStartup(ServiceName, CommandLineServiceStart.DelayedAuto);

			return Task.CompletedTask;
		}

		public Task SetServiceDisabledAsync()
		{
			CommandLineServiceControl.SetServiceStartup(ServiceName, CommandLineServiceStart.Disabled);

			return Task.CompletedTask;
		}
	}
}
