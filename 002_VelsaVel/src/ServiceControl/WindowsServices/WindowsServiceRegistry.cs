/*
 * Reads a service's configuration from its key under HKEY_LOCAL_MACHINE
 * SYSTEM\CurrentControlSet\Services and turns it into a WindowsServiceRegistryEntry. A missing key
 * or a SecurityException yields an entry that carries only a status. Otherwise the method collects
 * the delete flag, the delayed-auto-start flag, whether triggers exist, and a quoted ImagePath
 * split into executable and arguments. The typed helpers return false whenever a value is absent
 * or of another registry kind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using Microsoft.Win32;

namespace VelsaVel.ServiceControl.WindowsServices
{
	public static class WindowsServiceRegistry
	{
		public static WindowsServiceRegistryEntry GetServiceEntry(string serviceName)
		{
			if (string.IsNullOrWhiteSpace(serviceName))
				throw new ArgumentNullException(nameof(serviceName));

			// The name is appended to a registry path, so a backslash would address a nested key
			// instead.
			if (serviceName.IndexOf('\\') > -1)
				throw new ArgumentException("Service names cannot contain slashes.");

			RegistryKey? service;
			try
			{
				service = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + serviceName);
			}
			catch (SecurityException)
			{
				return new WindowsServiceRegistryEntry(serviceName, WindowsServiceRegistryEntryStatus.SecurityException);
			}

			if (service == null)
			{
				return new WindowsServiceRegistryEntry(serviceName, WindowsServiceRegistryEntryStatus.NotFound);
			}

			using (service)
			{
				var serviceKeyValueNames = new HashSet<string>(service.GetValueNames(), StringComparer.OrdinalIgnoreCase);

				var isMarkedForDeletion = GetRegistryDWordValue(service, "DeleteFlag", out var deleteFlagValue) && deleteFlagValue != 0;
				var delayedAutoStart = GetRegistryDWordValue(service, "DelayedAutoStart", out var delayedAutoStartValue) && delayedAutoStartValue != 0;

				bool hasTriggers = false;
				// Triggers count as present when TriggerInfo has at least one subkey; a missing
				// TriggerInfo key means none.
				using (RegistryKey? triggerInfo = service.OpenSubKey("TriggerInfo", false))
				{
					if (triggerInfo != null)
					{
						var triggerKeyNames = triggerInfo.GetSubKeyNames();
						hasTriggers = triggerKeyNames.Any();
					}
				}

				var imagePath = GetRegistryStringValue(service, "ImagePath", out var imagePathText)
					? imagePathText
					: null;

				FileInfo? imagePathExe = null;
				string? arguments = null;

				if (!string.IsNullOrWhiteSpace(imagePath))
				{
					// Only a quoted ImagePath is split, and only when the closing quote sits past
					// index 10; otherwise the executable and arguments stay null. For example,
					// "C:\Svc\a.exe" -x closes at index 13, giving C:\Svc\a.exe and -x.
					if (imagePath[0] == '\"')
					{
						var closeDoubleQuote = imagePath.IndexOf('\"', 1);
						if (closeDoubleQuote > 10)
						{
							var endIndex = closeDoubleQuote-1;
							imagePathExe = new FileInfo(imagePath.Substring(1, endIndex));
							arguments = imagePath.Substring(closeDoubleQuote + 1).Trim();
						}
					}
				}

				return new WindowsServiceRegistryEntry(
					serviceName,
					isMarkedForDeletion,
					delayedAutoStart,
					hasTriggers,
					imagePathExe,
					arguments
				);
			}
		}

		private static bool GetRegistryDWordValue(RegistryKey key, string valueName, out int value)
		{
			value = 0;

			var rawValue = key.GetValue(valueName, null);
			if (rawValue == null)
				return false;

			var valueKind = key.GetValueKind(valueName);
			if (valueKind != RegistryValueKind.DWord)
				return false;

			// A DWord value comes back boxed as int, so the cast holds once the kind check passes.
			value = (int)rawValue;
			return true;
		}

		private static bool GetRegistryStringValue(RegistryKey key, string valueName, out string? value)
		{
			value = null;

			var rawValue = key.GetValue(valueName, null);
			if (rawValue == null)
				return false;

			var valueKind = key.GetValueKind(valueName);
			if (!(valueKind == RegistryValueKind.String || valueKind == RegistryValueKind.ExpandString))
				return false;

			value = (string) rawValue;
			return true;
		}
	}
}
