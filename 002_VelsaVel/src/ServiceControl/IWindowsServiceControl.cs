/*
 * Defines the status values and the contract that WindowsServiceControl and
 * TestWindowsServiceControl implement. GetCurrentServiceStatus folds installation, start mode and
 * run state into one DalrevoWSStatus plus an executable status. The async methods start, stop or
 * disable the service, or set delayed-automatic startup.
 */
using System.Threading.Tasks;

namespace VelsaVel.ServiceControl
{
	public enum DalrevoWSServiceExecutableStatus
	{
		Unknown,
		Valid,
		Missing,
		IncorrectVersion,
	}

	public enum DalrevoWSStatus
	{
		OtherError,

		NoReadPermission,
		NotInstalled,
		Installed_MarkedForDeletion,
		Installed_Disabled,
		Installed_EnabledOther_Stopped,
		Installed_EnabledOther_Other,
		Installed_EnabledOther_Running,
		Installed_EnabledAutomaticDelayed_Stopped,
		Installed_EnabledAutomaticDelayed_Other,
		Installed_EnabledAutomaticDelayed_Running,
	}

	public interface IWindowsServiceControl
	{
		string ServiceName { get; }

		WindowsServiceState GetCurrentServiceStatus();

		Task SetServiceStartupAutomaticDelayedStartAsync();

		Task SetServiceDisabledAsync();

		Task StartServiceAsync();

		Task StopServiceAsync();
	}
}
