/*
 * Reads a registry value as a string array only when it exists, is stored as REG_MULTI_SZ and
 * comes back as string[]; any other case returns false with a null value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;

namespace VelsaVel
{
	public static class WindowsRegistryExtensions
	{
		public static bool TryGetMultiStringValue(this RegistryKey key, string name, [NotNullWhen(true)] out string[]? value)
		{
			if(key == null) {
				throw new ArgumentNullException(nameof(key));
			}
			object? valObject = key.GetValue(name, null, RegistryValueOptions.None);
			if(valObject == null) {
				value = null;
				return false;
			}
			if(key.GetValueKind(name) == RegistryValueKind.MultiString) {
				if(valObject is string[] strArray) {
					value = strArray;
					return true;
				}
			}
			value = null;
			return false;
		}
	}
}
