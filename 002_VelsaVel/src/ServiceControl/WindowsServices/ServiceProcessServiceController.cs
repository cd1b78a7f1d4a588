/*
 * Thin wrappers over System.ServiceProcess.ServiceController that turn failures into null or false
 * instead of exceptions. WindowsServiceControl uses the snapshot to read a service's run status
 * and start type.
 */
using System;
using System.ComponentModel;
using System.ServiceProcess;

namespace VelsaVel.ServiceControl.WindowsServices
{
	public static class ServiceProcessServiceController
	{
		public static WindowsServiceStateSnapshot? GetWindowsServiceStateSnapshot(string serviceName)
		{
			try
			{
				using var sc = new ServiceController(serviceName);
				return new WindowsServiceStateSnapshot(sc.ServiceName, sc.Status, sc.DisplayName, sc.StartType);
			}
			catch (InvalidOperationException) // does not exist
			{
				// Reading the properties of a service that is not installed throws
				// InvalidOperationException, which is reported here as null.
				return null;
			}
		}

		public static bool StartService(string serviceName)
		{
			try
			{
				using var serviceController = new ServiceController(serviceName);
				serviceController.Start();
				return true;
			}
			catch (Win32Exception)
			{
				// Win32Exception and InvalidOperationException both become false; any other
				// exception type propagates.
				return false;
			}
			catch (InvalidOperationException)
			{
				return false;
			}
		}

		public static bool StopService(string serviceName)
		{
			try
			{
				using var serviceController = new ServiceController(serviceName);
				serviceController.Stop();
				return true;
			}
			catch (Win32Exception)
			{
				return false;
			}
			catch (InvalidOperationException)
			{
				return false;
			}
		}
	}
}
