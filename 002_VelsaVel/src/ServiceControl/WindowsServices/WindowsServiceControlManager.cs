/*
 * Asks the service control manager whether a service can be opened with query-status access, and
 * maps the Win32 error to a WindowsServiceOpenResult. The public method owns the manager handle
 * and closes it in every case. It then reconciles three outcomes (a result, an inner
 * Win32Exception and a close failure) into a return value, an AggregateException, or a process
 * fail-fast for combinations the inner method cannot produce by returning normally.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace VelsaVel.ServiceControl.WindowsServices
{
	public static class WindowsServiceControlManager
	{
		public static WindowsServiceOpenResult GetOpenServiceResult(string serviceName)
		{
			if (string.IsNullOrWhiteSpace(serviceName))
				throw new ArgumentNullException(nameof(serviceName));

			// Null machine and database names select the local machine's active database. A zero
			// handle is thrown as a Win32Exception built from the last error.
			var scmHandle = NativeMethods.OpenSCManager(null, null, ScmAccess.SC_MANAGER_CONNECT);
			if (scmHandle == IntPtr.Zero)
				throw new Win32Exception();

			WindowsServiceOpenResult? result = null;
			Win32Exception? getOpenServiceResultInnerException = null;
			Win32Exception? closeScmHandleException = null;

			try
			{
				result = GetOpenServiceResultInner(scmHandle, serviceName);
			}
			catch (Win32Exception ex)
			{
				getOpenServiceResultInnerException = ex;
			}
			finally
			{
				if (!NativeMethods.CloseServiceHandle(scmHandle))
				{
					// This is built right after the failed close so it reads that call's last
					// error. Throwing here would replace the inner exception, so the failure is
					// only recorded.
					closeScmHandleException = new Win32Exception(); // Rethrow after handling the interesting exceptions.
				}
			}

			// A missing result with no caught exception cannot come from a normal return, so the
			// process is ended. With a caught exception, it and any close failure are wrapped
			// together.
			if (result == null)
			{
				if (getOpenServiceResultInnerException == null)
				{
					if (closeScmHandleException == null)
					{
						Environment.FailFast("GetOpenServiceResultInner did not return and did not throw an exception. closeScmHandleException is null.");
					}
					else
					{
						Environment.FailFast($"GetOpenServiceResultInner did not return and did not throw an exception. closeScmHandleException is not null: \"{closeScmHandleException.Message}\" ({closeScmHandleException.HResult})");
					}
					throw new InvalidOperationException("Environment.FailFast failed.");
				}

				if (closeScmHandleException == null)
				{
					throw new AggregateException(getOpenServiceResultInnerException);
				}

				throw new AggregateException(getOpenServiceResultInnerException, closeScmHandleException);
			}

			if (getOpenServiceResultInnerException != null)
			{
				if (closeScmHandleException == null)
				{
					Environment.FailFast($"GetOpenServiceResultInner returned \"{result}\" and did throw an exception. closeScmHandleException is null.");
				}
				else
				{
					Environment.FailFast($"GetOpenServiceResultInner returned \"{result}\" and did throw an exception. closeScmHandleException is not null: \"{closeScmHandleException.Message}\" ({closeScmHandleException.HResult})");
				}
				throw new InvalidOperationException("Environment.FailFast failed.");
			}

			if (closeScmHandleException == null)
			{
				return result.Value;
			}

			throw new AggregateException(closeScmHandleException);
		}

		private static WindowsServiceOpenResult GetOpenServiceResultInner(IntPtr scmHandle, string serviceName)
		{
			var serviceHandle = NativeMethods.OpenService(scmHandle, serviceName, ServiceAccess.SERVICE_QUERY_STATUS);
			if (serviceHandle == IntPtr.Zero)
			{
				var winError = Marshal.GetLastWin32Error();
				// Only errors named in WindowsServiceOpenResult become results; any other code
				// throws.
				if (Enum.IsDefined(typeof(WindowsServiceOpenResult), winError))
				{
					return (WindowsServiceOpenResult) winError;
				}

				throw new Win32Exception();
			}

			// close immediately
			if (!NativeMethods.CloseServiceHandle(serviceHandle))
				throw new Win32Exception();
			return WindowsServiceOpenResult.Ok;
		}
	}
}
