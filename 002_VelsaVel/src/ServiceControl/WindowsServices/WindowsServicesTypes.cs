using System;

namespace VelsaVel.ServiceControl.WindowsServices
{
	/// <summary>
	/// Values are used only through GetStartArg's mapping to sc keywords.
	/// </summary>
	public enum CommandLineServiceStart
	{
		Boot = 0,
		System = 1,
		Auto = 2,
		Demand = 3,
		Disabled = 4,
		DelayedAuto = 5,
	}

	public enum WindowsServiceRegistryEntryStatus
	{
		OK,
		SecurityException,
		NotFound,
	}

	/// <summary>
	/// Numbers equal Win32 error codes and are cast directly from GetLastWin32Error, so the numbers
	/// must not change.
	/// </summary>
	public enum WindowsServiceOpenResult
	{
		/// <summary>
		/// Indicates that an error did not occur.
		/// </summary>
		Ok = 0,
		/// <summary>
		/// The handle does not have the required access right.
		/// </summary>
		AccessDenied = 5,
		/// <summary>
		/// The handle specified is invalid.
		/// </summary>
		InvalidHandle = 6,
		/// <summary>
		/// The specified service does not exist as an installed service.
		/// </summary>
		ServiceDoesNotExist = 1060,
		/// <summary>
		/// The specified service name is invalid.
		/// </summary>
		InvalidName = 123,
	}

	/// <summary>
	/// Only SC_MANAGER_CONNECT is used here.
	/// </summary>
	[Flags]
	internal enum ScmAccess : uint  // https://www.pinvoke.net/default.aspx/Enums.SCM_ACCESS
	{
		/// <summary>
		/// Required to connect to the service control manager.
		/// </summary>
		SC_MANAGER_CONNECT = 0x00000001,
		SC_MANAGER_CREATE_SERVICE = 0x00000002,
		SC_MANAGER_ENUMERATE_SERVICE = 0x00000004,
		SC_MANAGER_LOCK = 0x00000008,
		SC_MANAGER_QUERY_LOCK_STATUS = 0x00000010,
		SC_MANAGER_MODIFY_BOOT_CONFIG = 0x00000020,

		SC_MANAGER_ALL_ACCESS = 0xf003f,
		GENERIC_READ = 0x00020014,
		GENERIC_WRITE = 0x00020022,
		GENERIC_EXECUTE = 0x00020009,
		GENERIC_ALL = 0x000f003f,
	}
}
