/*
 * Finds an installation directory from one of three places: the registered Windows service's
 * executable path, the folder of the running assembly, or an InstallLocation value in the 32-bit
 * view of HKLM. Each directory found is wrapped in ExistingInstallationInfo. The methods returning
 * a nullable give null when their source has no usable entry.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security;
using Microsoft.Win32;
using VelsaVel.Services.ServiceControl;

namespace VelsaVel.Services.InstallationLocator;

public class ExistingInstallationLocatorService : IExistingInstallationLocatorService
{
	public ExistingInstallationInfo? GetExistingInstallationInfoFromServiceRegistration(string serviceName)
	{
		var wsrEntry = WindowsServiceRegistry.GetServiceEntry(serviceName);
		// A missing registration means no installation. Any other non-OK status, such as a
		// SecurityException while opening the key, throws instead.
		if (wsrEntry.EntryStatus == WindowsServiceRegistryEntryStatus.NotFound)
		{
			return null;
		}
		if (wsrEntry.EntryStatus != WindowsServiceRegistryEntryStatus.OK)
		{
			throw new InvalidOperationException($"Could not load the \"{serviceName}\" service registration: {nameof(wsrEntry.EntryStatus)} == {wsrEntry.EntryStatus}");
		}
		return new ExistingInstallationInfo(wsrEntry.ImagePath.Directory);
	}

	public ExistingInstallationInfo GetExistingInstallationInfoFromCurrentExecutable()
	{
		var exeFileInfo = new FileInfo(Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName);
		return new ExistingInstallationInfo(exeFileInfo.Directory);
	}

	public ExistingInstallationInfo? GetExistingInstallationInfoFromMsiInstallDir()
	{
		// Registry32 makes the read go through the 32-bit view, so on 64-bit Windows the key is
		// looked up under the WOW6432Node redirection.
		using (var key32 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
		{
			using (var key = key32.OpenSubKey(@"SOFTWARE\CydeVex\InstalledProducts\VelsaVel", writable: false))
			{
				if (key is null)
				{
					return null;
				}
				// A missing value, or a value that is not a string, counts as no installation.
				if (key.GetValue("InstallLocation", null) is string installLocation)
				{
					// DirectoryInfo throws these for malformed, overlong or disallowed paths, and
					// each is reported as no installation rather than thrown.
					try
					{
						return new ExistingInstallationInfo(new DirectoryInfo(installLocation));
					}
					catch (ArgumentException)
					{
						return null;
					}
					catch (PathTooLongException)
					{
						return null;
					}
					catch (SecurityException)
					{
						return null;
					}
				}
				return null;
			}
		}
	}
}
