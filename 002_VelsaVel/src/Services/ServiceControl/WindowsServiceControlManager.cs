using System;
using System.ComponentModel;

namespace VelsaVel.Services.ServiceControl;

/// <summary>
/// Asks the Service Control Manager whether a service can be opened, and returns known open
/// failures as values rather than exceptions.
/// </summary>
public static class WindowsServiceControlManager
{
	/// <summary>
	/// Throws ArgumentNullException for null, empty or whitespace names. OpenService errors that
	/// match a WindowsServiceOpenResult member are returned as values, and any other failure
	/// throws.
	/// </summary>
	public static WindowsServiceOpenResult GetOpenServiceResult(string serviceName)
	{
		if (string.IsNullOrWhiteSpace(serviceName))
		{
			throw new ArgumentNullException(nameof(serviceName));
		}

		// Connect access is all the SCM handle needs for OpenService.
		var scmHandle = NativeMethods.OpenSCManager(null, null, ScmAccess.SC_MANAGER_CONNECT);
		if (scmHandle == IntPtr.Zero)
		{
			throw new Win32Exception();
		}

		// Each outcome is captured separately, so the SCM handle is always closed before anything
		// is thrown and a close failure is never hidden by an earlier error.
		WindowsServiceOpenResult? result = default;
		Win32Exception? getOpenServiceResultInnerException = default;
		Win32Exception? closeScmHandleException = default;
		try
		{
			result = GetOpenServiceResultInner(scmHandle, serviceName);
		}
		catch (Win32Exception win32Exception)
		{
			getOpenServiceResultInnerException = win32Exception;
		}
		finally
		{
			if (!NativeMethods.CloseServiceHandle(scmHandle))
			{
				closeScmHandleException = new();
			}
		}

		// No result means the inner call threw. When closing also failed, both errors are reported
		// together.
		if (!result.HasValue)
		{
			if (getOpenServiceResultInnerException is null)
			{
				if (closeScmHandleException is null)
				{
					Environment.FailFast(nameof(GetOpenServiceResultInner) + " did not return and did not throw an exception. " + nameof(closeScmHandleException) + " is null.");
				}
				else
				{
					Environment.FailFast(nameof(GetOpenServiceResultInner) + " did not return and did not throw an exception. " + nameof(closeScmHandleException) + " is not null: \"" + closeScmHandleException.Message + "\" (" + closeScmHandleException.HResult + ")");
				}
				// The above call to FailFast cannot return, but just in case e.g. if a
				//11th-dimension infinite improbability drive is misconfigured, we throw
				// an exception anyway. C#/JIT can't guarantee the non-returning
				// compiler optimization will happen on the above call to FailFast, but
				// it WILL preserve the JIT behaviors for stack-friendly exception
				// reporting. The InvalidOperationException will have a stack trace
				// showing the call to Environment.FailFast.
				throw new InvalidOperationException($"{nameof(Environment)}.{nameof(Environment.FailFast)} failed.");
			}

			if (closeScmHandleException is null)
			{
				throw new AggregateException(getOpenServiceResultInnerException);
			}

			throw new AggregateException(getOpenServiceResultInnerException, closeScmHandleException);
		}

		// The try block cannot both assign a result and catch an exception, so this state ends the
		// process.
		if (getOpenServiceResultInnerException is not null)
		{
			if (closeScmHandleException is null)
			{
				Environment.FailFast(nameof(GetOpenServiceResultInner) + " returned \"" + result.ToString() + "\" and did throw an exception. " + nameof(closeScmHandleException) + " is null.");
			}
			else
			{
				Environment.FailFast(nameof(GetOpenServiceResultInner) + " returned \"" + result.ToString() + "\" and did throw an exception. " + nameof(closeScmHandleException) + " is not null: \"" + closeScmHandleException.Message + "\" (" + closeScmHandleException.HResult + ")");
			}
			// The above call to FailFast cannot return, but just in case e.g. if a
			// 11th-dimension infinite improbability drive is misconfigured, we throw
			// an exception anyway. C#/JIT can't guarantee the non-returning
			// compiler optimization will happen on the above call to FailFast, but
			// it WILL preserve the JIT behaviors for stack-friendly exception
			// reporting. The InvalidOperationException will have a stack trace
			// showing the call to Environment.FailFast.
			throw new InvalidOperationException($"{nameof(Environment)}.{nameof(Environment.FailFast)} failed.");
		}

		// The result is returned only when the SCM handle also closed cleanly.
		if (closeScmHandleException is null)
		{
			return result.Value;
		}

		throw new AggregateException(closeScmHandleException);
	}

	private static WindowsServiceOpenResult GetOpenServiceResultInner(IntPtr scmHandle, string serviceName)
	{
		// Query-status is the narrowest access right that still shows the service can be opened.
		var serviceHandle = NativeMethods.OpenService(scmHandle, serviceName, ServiceAccess.SERVICE_QUERY_STATUS);
		if (serviceHandle == IntPtr.Zero)
		{
			int lastWin32Error = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
			// Error codes with a matching enum member are returned as results, and all others
			// throw.
			if (Enum.IsDefined(typeof(WindowsServiceOpenResult), lastWin32Error))
			{
				return (WindowsServiceOpenResult)lastWin32Error;
			}

			throw new Win32Exception();
		}

		// The handle is only a probe, so it is closed at once.
		if (!NativeMethods.CloseServiceHandle(serviceHandle))
		{
			throw new Win32Exception();
		}

		return WindowsServiceOpenResult.Ok;
	}
}
