/*
 * Holds an immutable copy of a service's name, run status, display name and start mode, taken from
 * one ServiceController read. The constructor rejects a null name or display name.
 */
using System;
using System.ServiceProcess;

namespace VelsaVel.ServiceControl.WindowsServices
{
	public class WindowsServiceStateSnapshot
	{
		public WindowsServiceStateSnapshot(string serviceName, ServiceControllerStatus status, string displayName, ServiceStartMode startMode)
		{
			ServiceName = serviceName ?? throw new ArgumentNullException(nameof(serviceName));
			Status = status;
			DisplayName = displayName ?? throw new ArgumentNullException(nameof(displayName));
			StartMode = startMode;
		}

		public string ServiceName { get; }

		public ServiceControllerStatus Status { get; }

		public string DisplayName { get; }

		public ServiceStartMode StartMode { get; }
	}
}
