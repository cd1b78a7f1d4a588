/*
 * Reads a Windows service's registration from HKLM\SYSTEM\CurrentControlSet\Services into a
 * WindowsServiceRegistryEntry. The entry holds the deletion mark, delayed auto-start, whether
 * trigger subkeys exist, and the executable path split from its arguments. A missing key, or a
 * SecurityException while opening it, comes back as a status and is not thrown. The typed helpers
 * return false when a value is absent or has another registry kind, so a wrongly typed value reads
 * the same as a missing one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using Microsoft.Win32;
using System.Diagnostics.CodeAnalysis;

namespace VelsaVel.Services.ServiceControl;

public static class WindowsServiceRegistry
{
	public static WindowsServiceRegistryEntry GetServiceEntry(string serviceName)
	{
		if (string.IsNullOrWhiteSpace(serviceName))
		{
			throw new ArgumentNullException(nameof(serviceName));
		}

		// A backslash would turn the name into a nested subkey path under Services, so it is
		// refused.
		if (serviceName.IndexOf('\\') > -1)
		{
			throw new ArgumentException("Service names cannot contain slashes.", nameof(serviceName));
		}

		RegistryKey? key;
		try
		{
			key = Registry.LocalMachine.OpenSubKey($@"SYSTEM\CurrentControlSet\Services\{serviceName}", writable: false);
			if (key == null)
			{
				return new WindowsServiceRegistryEntry(serviceName, WindowsServiceRegistryEntryStatus.NotFound);
			}
		}
		catch (SecurityException)
		{
			return new WindowsServiceRegistryEntry(serviceName, WindowsServiceRegistryEntryStatus.SecurityException);
		}

		using (key)
		{
			var stringValueNames = new HashSet<string>(key.GetValueNames(), StringComparer.OrdinalIgnoreCase);

			// An absent or non-DWORD value counts as false, as does zero.
			bool deleteFlag = GetRegistryDWordValue(key, "DeleteFlag", out int valDeleteFlag) && valDeleteFlag != 0;

			bool delayedAutoStart = GetRegistryDWordValue(key, "DelayedAutoStart", out int valDelayedAutoStart) && valDelayedAutoStart != 0;

			bool hasTriggers = false;
			using (var key2 = key.OpenSubKey("TriggerInfo", writable: false))
			{
				// True only when TriggerInfo exists and has at least one subkey.
				hasTriggers = key2 != null && key2.GetSubKeyNames().Any();
			}

			string? imagePathFull = GetRegistryStringValue(key, "ImagePath", out string? valImagePath) ? valImagePath : null;

			FileInfo? imagePath = null;
			string? imageArgs = null;
			// Only a quoted image path is split. For example, "C:\Program Files\X\svc.exe" -run
			// has its closing quote at index 27, which gives the path C:\Program Files\X\svc.exe
			// (26 characters from index 1) and the arguments -run. An unquoted path leaves both
			// null.
			if (!string.IsNullOrWhiteSpace(imagePathFull) && imagePathFull[0] == '"')
			{
				var idxSecondQuote = imagePathFull.IndexOf('"', 1);
				// IndexOf returns -1 when there is no closing quote. That, or a closing quote at
				// index 10 or lower, leaves imagePath and imageArgs null.
				if (idxSecondQuote > 10)
				{
					var len = idxSecondQuote - 1;
					imagePath = new FileInfo(imagePathFull.Substring(1, len));
					imageArgs = imagePathFull.Substring(idxSecondQuote + 1).Trim();
				}
			}

			return new WindowsServiceRegistryEntry(
				serviceName,
				deleteFlag,
				delayedAutoStart,
				hasTriggers,
				imagePath,
				imageArgs
			);
		}
	}

	private static bool GetRegistryDWordValue(RegistryKey key, string valueName, out int value)
	{
		value = 0;
		var nulvalue = key.GetValue(valueName, null);
		if (nulvalue == null)
		{
			return false;
		}
		var kind = key.GetValueKind(valueName);
		if (kind != RegistryValueKind.DWord)
		{
			return false;
		}
		// The unboxing cast is valid because GetValue returns a boxed Int32 for a DWORD.
		value = (int)nulvalue;
		return true;
	}

	private static bool GetRegistryStringValue(RegistryKey key, string valueName, [NotNullWhen(true)] out string? value)
	{
		value = null;
		var nulvalue = key.GetValue(valueName, null);
		if (nulvalue == null)
		{
			return false;
		}
		var kind = key.GetValueKind(valueName);
		if (kind != RegistryValueKind.String && kind != RegistryValueKind.ExpandString)
		{
			return false;
		}
		// For ExpandString, GetValue with default options has already expanded the environment
		// variables.
		value = (string)nulvalue;
		return true;
	}
}
