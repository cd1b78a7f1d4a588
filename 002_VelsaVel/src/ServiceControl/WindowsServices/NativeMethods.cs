/*
 * Declares the advapi32 calls for opening the service control manager, opening a service and
 * closing either handle, and the one access right they use.
 */
using System;
using System.Runtime.InteropServices;

namespace VelsaVel.ServiceControl.WindowsServices
{
	/// <summary>
	/// The Service Control Manager calls (advapi32) that WindowsServiceControlManager makes.
	/// </summary>
	internal static class NativeMethods
	{
		/// <summary>
		/// The W entry points with ExactSpelling bind the Unicode functions directly; SetLastError
		/// lets callers read the Win32 error after an IntPtr.Zero return.
		/// </summary>
		[DllImport("advapi32.dll", EntryPoint = "OpenSCManagerW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
		internal static extern IntPtr OpenSCManager(string? machineName, string? databaseName, ScmAccess desiredAccess);

		[DllImport("advapi32.dll", EntryPoint = "OpenServiceW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true)]
		internal static extern IntPtr OpenService(IntPtr scmHandle, string serviceName, ServiceAccess desiredAccess);

		[DllImport("advapi32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool CloseServiceHandle(IntPtr handle);
	}

	/// <summary>
	/// Only SERVICE_QUERY_STATUS is used here.
	/// </summary>
	[Flags]
	internal enum ServiceAccess : uint
	{
		SERVICE_QUERY_STATUS = 0x0004,
	}
}
