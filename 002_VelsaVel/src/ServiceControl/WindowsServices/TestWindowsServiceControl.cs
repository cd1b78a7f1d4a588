/*
 * Simulates service control without touching Windows. A single status field starts as
 * delayed-automatic running, and each action waits 500 ms before overwriting it.
 * GetCurrentServiceStatus reports that field with a Valid executable pointing at the entry
 * assembly file and the admin flag set to true.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace VelsaVel.ServiceControl.WindowsServices
{
	public class TestWindowsServiceControl : IWindowsServiceControl
	{
		private DalrevoWSStatus status = DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Running;

		public TestWindowsServiceControl()
		{
		}

		public string ServiceName => "FakeWindowsServiceName";

		public WindowsServiceState GetCurrentServiceStatus()
		{
			var entryAssembly = Assembly.GetEntryAssembly();
			return new WindowsServiceState(
				ServiceName,
				DalrevoWSServiceExecutableStatus.Valid,
				entryAssembly != null ? new FileInfo(entryAssembly.Location) : null,
				true,
				status);
		}

		public async Task SetServiceStartupAutomaticDelayedStartAsync()
		{
			await Task.Delay(500).ConfigureAwait(false);
			status = DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Running;
		}

		public async Task SetServiceDisabledAsync()
		{
			await Task.Delay(500).ConfigureAwait(false);
			status = DalrevoWSStatus.Installed_Disabled;
		}

		public async Task StartServiceAsync()
		{
			await Task.Delay(500).ConfigureAwait(false);
			// Starting always yields the delayed-automatic running state, even after
			// SetServiceDisabledAsync.
			status = DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Running;
		}

		public async Task StopServiceAsync()
		{
			await Task.Delay(500).ConfigureAwait(false);
			status = DalrevoWSStatus.Installed_EnabledAutomaticDelayed_Stopped;
		}
	}
}
