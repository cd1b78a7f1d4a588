/*
 * Holds one set of optional application settings as nullable properties, where null means "not
 * set". A loader can fill it from an XML app configuration file, either a named file or the
 * ".config" file beside an executable, and LoadFromExe can then overlay values from a fixed
 * per-user registry subkey. It can save the settings back to either the registry or that
 * configuration file, and exchange them through a plain text format of name=percent-escaped-value
 * lines. Each load path only assigns a property when the stored value parses, and each write path
 * only emits properties that are not null. In LoadFromExe the file is read first and the registry
 * second, so registry values win wherever both stores hold a setting. LastLoadInfo records which
 * file was used, whether it existed, whether the registry was read, and any registry error text.
 */
#nullable enable

using System.Diagnostics.CodeAnalysis;
using Sfcd.Utility;

namespace VelsaVel.Config
{
	/// <summary>
	/// Represents a live configuration.
	/// </summary>
	[SuppressMessage(category: "Microsoft.Maintainability", checkId: "CA1506:AvoidExcessiveClassCoupling", Justification = "Inherited. Configuration referenced everywhere.")]
	public class ActualConfig
	{
		/// <summary>
		/// Falls back to the first command-line argument only when GetEntryAssembly returns null,
		/// for example when the process was not started from a managed entry point; by .NET
		/// convention that argument holds the program's file name.
		/// </summary>
		public static string EntryAssemblyFileName { get; } = System.Reflection.Assembly.GetEntryAssembly()?.Location ?? System.Environment.GetCommandLineArgs()[0];
		/// <summary>
		/// A path relative to HKEY_CURRENT_USER, so every registry read and write in this class is
		/// per-user and never touches machine-wide keys.
		/// </summary>
		private const string _registryKeyName = @"SOFTWARE\CydeVex\Connector";

		/// <summary>
		/// Initializes a new instance of the <see cref="ActualConfig"/> class.
		/// </summary>
		/// <param name="useRegistry">
		/// A value indicating whether values should be read and written from the registry
		/// instead of the config file.
		/// </param>
		/// <param name="configurationName">The name of this configuration.</param>
		public ActualConfig(bool useRegistry, string configurationName)
		{
			// Fixed for the life of the instance; LoadFromExe computes it, while LoadFromFile and
			// the not-found paths always pass false, so those instances can only ever save to a
			// configuration file.
			this.UseRegistry = useRegistry;
			// The loaders fill this with a human-readable description rather than a lookup key,
			// for example File loaded: "C:\App\Tool.exe" with registry.
			this.ConfigurationName = configurationName;
		}

		/// <summary>
		/// Gets a value indicating whether values should be read and written from the registry
		/// instead of the config file.
		/// </summary>
		public bool UseRegistry { get; }

		/// <summary>
		/// Gets the name of this configuration.
		/// </summary>
		public string ConfigurationName { get; }

		/// <summary>
		/// Gets information about the last load attempt that generated this instance.
		/// </summary>
		public ActualConfigLoadInfo? LastLoadInfo { get; private set; }

		/// <summary>
		/// Saves all settings to the underlying configuration.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">
		/// Thrown when one of the forward exceptions are thrown.
		/// </exception>
		public void Save()
		{
			// Uses the entry assembly's path as the executable whose ".config" file is written,
			// and passes allowRegistry as true so that UseRegistry alone picks the target store.
			this.Save(System.Reflection.Assembly.GetEntryAssembly().Location, true);
		}

		/// <summary>
		/// Saves all settings to the specified <paramref name="appConfigExePath"/>.
		/// </summary>
		/// <param name="appConfigExePath">The path of the configuration file.</param>
		/// <param name="allowRegistry">
		/// Allow the configuration instance to choose the registry over the configuration file.
		/// </param>
		/// <exception cref="System.InvalidOperationException">
		/// Thrown when one of the forward exceptions are thrown.
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// Could not save the configuration file.
		/// </exception>
		/// <exception cref="System.UnauthorizedAccessException">
		/// The user does not have permission to access the file.
		/// </exception>
		/// <exception cref="System.Security.SecurityException">
		/// Security error.
		/// </exception>
		/// <exception cref="System.IO.IOException">
		/// I/O error.
		/// </exception>
		public void Save(string appConfigExePath, bool allowRegistry)
		{
			// Four expected I/O and permission exception types are wrapped in
			// InvalidOperationException with the original kept as the inner exception; any other
			// exception type is not caught here and propagates exactly as thrown.
			try
			{
				// SaveImpl can raise these four types from either branch, registry or file, so the
				// same wrapping covers both targets.
				this.SaveImpl(appConfigExePath, allowRegistry);
			}
			catch (System.ArgumentException exception)
			{
				throw new System.InvalidOperationException("Could not save Configuration.", exception);
			}
			catch (System.UnauthorizedAccessException exception)
			{
				// The registry branch can raise this when HKEY_CURRENT_USER denies write access,
				// and the file branch can raise it when the ".config" file or its folder is
				// read-only for the user.
				throw new System.InvalidOperationException("Could not save Configuration.", exception);
			}
			catch (System.Security.SecurityException exception)
			{
				throw new System.InvalidOperationException("Could not save Configuration.", exception);
			}
			catch (System.IO.IOException exception)
			{
				throw new System.InvalidOperationException("Could not save Configuration.", exception);
			}
		}

		/// <summary>
		/// Goes to the registry only when both the caller allows it and the instance was loaded
		/// with UseRegistry set; in every other case the executable's configuration file is written
		/// and then reformatted.
		/// </summary>
		private void SaveImpl(string appConfigExePath, bool allowRegistry)
		{
			// Example: an instance built by LoadFromFile has UseRegistry false, so even Save()
			// with allowRegistry true takes the file branch.
			if (allowRegistry && this.UseRegistry)
			{
				// CreateSubKey opens the subkey if it exists and creates it otherwise, here opened
				// writable; the using block closes the handle once all values are written.
				using (var changedKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(_registryKeyName, true))
				{
					// Only non-null properties are written, so registry values belonging to
					// properties that are null on this instance are left exactly as they were.
					this.SaveToRegistry(changedKey);
				}
			}
			else
			{
				// OpenExeConfiguration takes the executable's own path and resolves the
				// "<exe>.config" file beside it; nothing is written to disk until Save is called
				// below.
				var openConfig = System.Configuration.ConfigurationManager.OpenExeConfiguration(appConfigExePath);
				// Changes are made to the in-memory configuration object only; each non-null
				// property replaces its appSettings entry there.
				this.SaveToAppSettings(openConfig);
				// Minimal save mode writes only properties that were modified, so appSettings keys
				// this instance did not set keep their existing text in the file.
				openConfig.Save(System.Configuration.ConfigurationSaveMode.Minimal);
				// Must run after Save because it rereads the file from disk; the ".config" suffix
				// rebuilds the same path that OpenExeConfiguration used in this branch.
				FormatXmlFile(appConfigExePath + ".config");
			}
		}

		/// <summary>
		/// Rewrites an XML file in place with tab indentation and CRLF line endings, keeping its
		/// content but not its original whitespace layout.
		/// </summary>
		private static void FormatXmlFile([System.Diagnostics.CodeAnalysis.SuppressMessage(category: "Microsoft.Reliability", checkId: "CA2000:Dispose objects before losing scope", Justification = "The object is used in a using block.")] string fileName)
		{
			// With no resolver, loading does not fetch external resources such as referenced DTDs
			// or entity files.
			var xDocument = new System.Xml.XmlDocument { XmlResolver = null };

			// The whole file is read into a string first, so the file is already closed when the
			// writer below recreates it; streaming straight from the file would clash with
			// overwriting it.
			using (var stringReader = new System.IO.StringReader(System.IO.File.ReadAllText(fileName)))
			using (var xmlReader = System.Xml.XmlReader.Create(stringReader, new System.Xml.XmlReaderSettings { XmlResolver = null }))
			{
				// Load parses the whole document before the reader is disposed; a malformed file
				// throws an XmlException here, and the file on disk is left untouched.
				xDocument.Load(xmlReader);
			}
			// NewLineHandling.Replace also converts line breaks inside text content to the CRLF
			// sequence given here, so mixed line endings come out uniform.
			var xmlWriterSettings = new System.Xml.XmlWriterSettings
			{
				Indent = true,
				IndentChars = "\t", // Tab
				NewLineChars = "\r\n",
				NewLineHandling = System.Xml.NewLineHandling.Replace,
			};
			// XmlWriter.Create with a file name creates or truncates the file, which is why the
			// document had to be fully loaded beforehand.
			using (var xmlWriter = System.Xml.XmlWriter.Create(fileName, xmlWriterSettings))
			{
				xDocument.Save(xmlWriter);
			}
		}

		/// <summary>
		/// Loads a configuration from the specified file.
		/// </summary>
		/// <param name="configurationFileName">The path of the file.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage(
			category: "Microsoft.Reliability",
			checkId: "CA2000:Dispose objects before losing scope",
			Justification = "The object is used and returned.")]
		public static ActualConfig LoadFromFile(string configurationFileName)
		{
			// A missing file does not throw. It returns an instance with every setting null, a
			// name describing the missing path, and load info carrying the path with both flags
			// false, so callers must check LastLoadInfo to detect this case.
			if (!System.IO.File.Exists(configurationFileName))
			{
				return new ActualConfig(useRegistry: false, "File not found: \"" + configurationFileName + "\"") { LastLoadInfo = new ActualConfigLoadInfo(configurationFileName, false, false, null) };
			}

			// The file map lets any file name be opened as a configuration, not only one named
			// after an executable.
			var fileMap = new System.Configuration.ExeConfigurationFileMap { ExeConfigFilename = configurationFileName };
			// ConfigurationUserLevel.None opens the mapped file without any per-user roaming or
			// local configuration layered on top.
			var openMappedExeConfiguration = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(fileMap, System.Configuration.ConfigurationUserLevel.None);

			// Passes useRegistry false, so this instance never reads or writes the registry,
			// whatever any UseRegistry entry in the file says.
			var result = new ActualConfig(useRegistry: false, "File loaded: \"" + configurationFileName + "\"");
			// Fills only the properties whose appSettings entries exist and parse; everything else
			// stays null.
			result.PopulateFromAppSettings(openMappedExeConfiguration);

			// The existence flag is recomputed from the path the configuration actually resolved,
			// and the registry flag is false with no error text because this path never touches
			// the registry.
			result.LastLoadInfo = new ActualConfigLoadInfo(openMappedExeConfiguration.FilePath, System.IO.File.Exists(openMappedExeConfiguration.FilePath), false, null);

			return result;
		}

		/// <summary>
		/// Loads a configuration from the specified executable.
		/// </summary>
		/// <param name="appConfigExePath">
		/// The full path of the executable from which to read th configuration file.
		/// </param>
		/// <param name="allowRegistry">
		/// Allow the configuration instance to choose the registry over the configuration file.
		/// </param>
		/// <returns>The loaded configuration.</returns>
		/// <exception cref="System.InvalidOperationException">
		/// Thrown when one of the forward exceptions are thrown.
		/// </exception>
		[System.Diagnostics.CodeAnalysis.SuppressMessage(
			category: "Microsoft.Reliability",
			checkId: "CA2000:Dispose objects before losing scope",
			Justification = "The object is passed in a closure and returned.")]
		public static ActualConfig LoadFromExe(string appConfigExePath, bool allowRegistry)
		{
			// Example: for "C:\App\Tool.exe" the file checked is "C:\App\Tool.exe.config", the
			// same file that OpenExeConfiguration resolves below.
			var configurationFilePath = appConfigExePath + ".config";
			if (!System.IO.File.Exists(configurationFilePath))
			{
				// Same not-found shape as LoadFromFile; the registry is not consulted either, even
				// when allowRegistry is true.
				return new ActualConfig(useRegistry: false, "File not found: \"" + configurationFilePath + "\"") { LastLoadInfo = new ActualConfigLoadInfo(configurationFilePath, false, false, null) };
			}

			// Opens the configuration that belongs to the executable, not an arbitrary mapped
			// file, so the same path can later be handed to Save.
			var openExeConfiguration = System.Configuration.ConfigurationManager.OpenExeConfiguration(appConfigExePath);
			// Starts from the caller's permission; the file's UseRegistry entry is only consulted
			// when that permission is true. Example: allowRegistry true with UseRegistry "false"
			// gives false; with the entry missing or set to "yes", TryParse fails and the value
			// stays true; allowRegistry false always gives false.
			var useRegistry = allowRegistry;
			if (useRegistry)
			{
				// The lambda assigns the captured local, so a parsed entry overrides the starting
				// value before the instance is constructed.
				GetAppSettingBoolean(openExeConfiguration, "UseRegistry", v => useRegistry = v);
			}

			// UseRegistry is fixed at construction, so the decision must be final before this
			// point; the name records both the executable path and that choice.
			var result = new ActualConfig(useRegistry, "File loaded: \"" + appConfigExePath + "\"" + (useRegistry ? " with registry" : " without registry"));
			// File values go in first so the registry pass below can overwrite them; settings
			// present only in the file survive because the registry readers skip missing or
			// mistyped values.
			result.PopulateFromAppSettings(openExeConfiguration);
			// Stays null unless one of the three caught exception types occurs while the registry
			// is being read.
			string? registryExceptionMessage = null;
			// Set to true only after PopulateFromRegistry returns, so a failure partway through
			// leaves it false even though some registry values may already have been applied.
			var registryWasRead = false;
			if (useRegistry)
			{
				try
				{
					// Opened read-only, but CreateSubKey still creates the subkey when it is
					// missing, so the first load for a user can leave an empty key behind.
					using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(_registryKeyName, false))
					{
						// Registry values replace the file values already set on the instance, one
						// setting at a time.
						result.PopulateFromRegistry(key);
						registryWasRead = true;
					}
				}
				catch (System.Security.SecurityException sex)
				{
					// Registry errors of these three types do not fail the load; the text produced
					// by WriteTo is kept in LastLoadInfo and the file values remain in effect.
					registryExceptionMessage = sex.WriteTo();
				}
				catch (System.UnauthorizedAccessException urex)
				{
					// Raised when the user lacks rights to the subkey; handled the same way as the
					// other two types.
					registryExceptionMessage = urex.WriteTo();
				}
				catch (System.IO.IOException ioex)
				{
					// Any other exception type from the registry pass is not caught and escapes
					// LoadFromExe.
					registryExceptionMessage = ioex.WriteTo();
				}
			}
			// The existence flag is rechecked against the resolved configuration path, next to the
			// registry outcome and the error text, if any.
			result.LastLoadInfo = new ActualConfigLoadInfo(openExeConfiguration.FilePath, System.IO.File.Exists(openExeConfiguration.FilePath), registryWasRead, registryExceptionMessage);

			return result;
		}

		/// <summary>
		/// Removing first makes this call always replace an existing entry instead of depending on
		/// how Add treats a key that is already present.
		/// </summary>
		private static void SetAppSetting(System.Configuration.Configuration config, string key, string value)
		{
			// Remove does nothing when the key is absent, so the first save of a setting needs no
			// special case.
			config.AppSettings.Settings.Remove(key);
			config.AppSettings.Settings.Add(key, value);
		}

		private static void GetAppSettingString(System.Configuration.Configuration config, string key, System.Action<string> gotValue)
		{
			// The indexer gives null when the key is absent from appSettings, which the check
			// below relies on.
			var element = config.AppSettings.Settings[key];
			// Empty or whitespace-only entries are treated as absent, so they never overwrite a
			// property with an empty string; the value that is passed on is not trimmed.
			if (element != null && !string.IsNullOrWhiteSpace(element.Value))
			{
				gotValue(element.Value);
			}
		}

		/// <summary>
		/// Missing keys reach TryParse as null, which simply fails. It accepts "true" or "false" in
		/// any letter case, with surrounding whitespace, so "TRUE " sets true while "1" or "yes"
		/// leaves the property unchanged.
		/// </summary>
		private static void GetAppSettingBoolean(System.Configuration.Configuration config, string key, System.Action<bool> gotValue)
		{
			if (bool.TryParse(config.AppSettings.Settings[key]?.Value, out var v))
			{
				gotValue(v);
			}
		}

		/// <summary>
		/// Invariant culture with NumberStyles.Integer allows a leading sign and surrounding
		/// whitespace but no thousands separators, so "-5" is accepted, "1,000" is rejected, and
		/// values outside the int range also fail.
		/// </summary>
		private static void GetAppSettingInt32(System.Configuration.Configuration config, string key, System.Action<int> gotValue)
		{
			if (int.TryParse(config.AppSettings.Settings[key]?.Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var v))
			{
				gotValue(v);
			}
		}

		/// <summary>
		/// Parsing ignores letter case and also accepts numeric text, so "2" yields an enum value 2
		/// even when no named member has that value.
		/// </summary>
		private static void GetAppSettingEnum<TEnum>(System.Configuration.Configuration config, string key, System.Action<TEnum> gotValue)
			where TEnum : struct
		{
			if (System.Enum.TryParse(config.AppSettings.Settings[key]?.Value, true, out TEnum v))
			{
				gotValue(v);
			}
		}

		/// <summary>
		/// Gets a string value corresponding to the specified <paramref name="name"/> from the registry,
		/// or <see langword="null"/> if the <paramref name="name"/> value doesn't exist.
		/// </summary>
		/// <param name="name">The name of the registry value to query.</param>
		/// <returns>The registry value or <see langword="null"/>.</returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage(
			category: "Microsoft.Reliability",
			checkId: "CA2000:Dispose objects before losing scope",
			Justification = "The object is passed in a closure and returned.")]
		public static string? GetVelsaVelRegistryString(string name)
		{
			// Opens the subkey read-only, creating it first if it is missing, and returns null
			// both when the value is absent and when GetRegistryString rejects it.
			using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(_registryKeyName, false))
			{
				// Stays null unless the callback below fires, which is how "not found" becomes a
				// null return.
				string? value = null;
				// The callback only runs for non-blank values of string kind, so a value of
				// another registry kind also comes back as null.
				GetRegistryString(key, name, s => value = s);
				return value;
			}
		}

		/// <summary>
		/// Writes the specified string <paramref name="value"/> into the specified
		/// registry value corresponding to <paramref name="name"/>.
		/// </summary>
		/// <param name="name">The registry value name.</param>
		/// <param name="value">The value to write.</param>
		[System.Diagnostics.CodeAnalysis.SuppressMessage(
			category: "Microsoft.Reliability",
			checkId: "CA2000:Dispose objects before losing scope",
			Justification = "The object is disposed in the using block.")]
		public static void SetVelsaVelRegistryString(string name, string value)
		{
			// Creates the subkey when it is missing and stores the value as a plain string,
			// including empty text, which the getter above would later report as null.
			using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(_registryKeyName, true))
			{
				key.SetValue(name, value, Microsoft.Win32.RegistryValueKind.String);
			}
		}

		/// <summary>
		/// Reports a registry value only when it exists, is stored as a plain string, and is not
		/// blank; anything else leaves the target property untouched.
		/// </summary>
		private static void GetRegistryString(Microsoft.Win32.RegistryKey key, string name, System.Action<string> gotValue)
		{
			// GetValue returns null for a missing name, and that null short-circuits the check
			// below before GetValueKind is called.
			var value = key.GetValue(name);
			// Checking the kind before casting avoids an invalid cast when the same name holds a
			// number; expandable strings are rejected too, since only the plain string kind
			// passes.
			if (value != null && key.GetValueKind(name) == Microsoft.Win32.RegistryValueKind.String)
			{
				var stringValue = (string)value;
				if (!string.IsNullOrWhiteSpace(stringValue))
				{
					gotValue(stringValue);
				}
			}
		}

		/// <summary>
		/// Reads a boolean from a DWORD value, the same form SaveToRegistry writes; a string such
		/// as "true" stored under the name is ignored.
		/// </summary>
		private static void GetRegistryBoolean(Microsoft.Win32.RegistryKey key, string name, System.Action<bool> gotValue)
		{
			var value = key.GetValue(name);
			if (value != null && key.GetValueKind(name) == Microsoft.Win32.RegistryValueKind.DWord)
			{
				// The registry API returns a DWORD boxed as an int, so this unboxing cast matches
				// the kind checked above.
				var intValue = (int)value;
				// Any nonzero DWORD means true, so 1 and 2 both read as true and only 0 reads as
				// false.
				var boolValue = intValue != 0;
				gotValue(boolValue);
			}
		}

		/// <summary>
		/// DWORDs come back as signed ints, so a stored 4294967295 reads as -1; this mirrors
		/// SaveToRegistry, which writes the int values directly.
		/// </summary>
		private static void GetRegistryInt32(Microsoft.Win32.RegistryKey key, string name, System.Action<int> gotValue)
		{
			var value = key.GetValue(name);
			if (value != null && key.GetValueKind(name) == Microsoft.Win32.RegistryValueKind.DWord)
			{
				var intValue = (int)value;
				gotValue(intValue);
			}
		}

		private static void GetRegistryEnum<TEnum>(Microsoft.Win32.RegistryKey key, string name, System.Action<TEnum> gotValue)
			where TEnum : struct
		{
			var value = key.GetValue(name);
			// Enums are accepted only as string values, matching the member names that
			// SaveToRegistry writes; matching ignores letter case, and numeric text is accepted by
			// TryParse as well.
			if (value != null && key.GetValueKind(name) == Microsoft.Win32.RegistryValueKind.String && System.Enum.TryParse((string)value, true, out TEnum intValue))
			{
				gotValue(intValue);
			}
		}

		/// <summary>
		/// Imports the properties from the specified <paramref name="fileName"/>
		/// into the current object.
		/// </summary>
		/// <param name="fileName">The full name (including path) of the file to import.</param>
		/// <returns>An awaitable <see cref="System.Threading.Tasks.Task"/> instance.</returns>
		public async System.Threading.Tasks.Task ImportAsync(string fileName)
		{
			// Merges the file into the current instance: properties not named in the file keep
			// their present values. Opening with FileShare.Read lets other readers keep the file
			// open at the same time.
			using (var fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read, 4096, useAsync: true))
			using (var rdr = new System.IO.StreamReader(fs))
			{
				// Reads one line per iteration and stops at end of file; there is no limit on line
				// count or line length.
				for (; ; )
				{
					// ReadLineAsync returns null only at end of stream, which the check below
					// turns into the loop's exit.
					var line = await rdr.ReadLineAsync().ConfigureAwait(false);
					if (line == null)
					{
						break;
					}
					// The key is requested as the part bounded by the line start and "=", compared
					// ordinally; lines the helper yields no usable key for are skipped.
					var key = line.GetSubstringBetween(null, "=", System.StringComparison.Ordinal);
					if (key.IsSet())
					{
						// The value is requested as the part after "=". Because export
						// percent-escapes values, a raw "=" can only come from the separator in
						// files this class wrote.
						var encodedValue = line.GetSubstringBetween("=", null, System.StringComparison.Ordinal);
						if (encodedValue.IsSet())
						{
							// Reverses the escaping done in WriteSettingLine. Example:
							// "Server%3Dx%3BDb%3Dy" becomes "Server=x;Db=y".
							var value = System.Uri.UnescapeDataString(encodedValue);
							// Unknown keys fall through the switch in ImportSetting and are
							// ignored, so files carrying extra settings still import.
							this.ImportSetting(key, value);
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes the settings to the specified file.
		/// </summary>
		/// <param name="fileName">The name of the file to receive the settings.</param>
		/// <param name="cancellationToken">A cancellation token.</param>
		/// <returns>An awaitable <see cref="System.Threading.Tasks.Task"/>.</returns>
		public async System.Threading.Tasks.Task ExportAsync(string fileName, System.Threading.CancellationToken cancellationToken)
		{
			// The whole text is built in memory before the file is opened, so an error while
			// formatting leaves any existing file untouched.
			var sb = new System.Text.StringBuilder();
			using (var wtr = new System.IO.StringWriter(sb, Sfcd.Utility.CultureInfo2.InvariantCultureWithIso8601))
			{
				// ExportTo only writes to the supplied writer, so disposing the string writer
				// afterwards leaves the builder's content intact.
				this.ExportTo(wtr);
			}
			// FileMode.Create replaces any existing file and FileShare.None blocks other access
			// while writing; the 1 MiB buffer and async flag suit the single bulk write below.
			using (var fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None, 1048576, true))
			using (var wtr = new System.IO.StreamWriter(fs, Sfcd.Utility.Encoding2.Utf8NoBom))
			{
				// The token is passed only to this write; the in-memory build above cannot be
				// cancelled.
				await sb.WriteToTextWriterAsync(wtr, cancellationToken).ConfigureAwait(false);
			}
		}

		private static void WriteBooleanSettingLine(System.IO.TextWriter wtr, string name, bool boolValue)
		{
			// Lower-case "true" and "false" are exactly what bool.TryParse in ImportSetting reads
			// back.
			WriteSettingLine(wtr, name, boolValue ? "true" : "false");
		}

		/// <summary>
		/// Writes one name=value line; names are written unescaped and only the value is
		/// percent-escaped.
		/// </summary>
		private static void WriteSettingLine(System.IO.TextWriter wtr, string name, string value)
		{
			// Every character except unreserved ones is escaped, so "=", spaces and line breaks
			// become %3D, %20 and %0D%0A, which keeps each setting on one line and keeps the first
			// "=" as the separator.
			var encodedValue = System.Uri.EscapeDataString(value);
			wtr.Write(name);
			wtr.Write('=');
			wtr.Write(encodedValue);
			wtr.WriteLine();
		}

		/// <summary>
		/// Gets or sets the value of the <c>AllNameComponents</c> AppSetting.
		/// </summary>
		public bool? AllNameComponents { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>AutoRefreshEnabled</c> AppSetting.
		/// </summary>
		public bool? AutoRefreshEnabled { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>AutoRefreshInterval</c> AppSetting.
		/// </summary>
		public int? AutoRefreshInterval { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>CheckForUpdates</c> AppSetting.
		/// </summary>
		public bool? CheckForUpdates { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>ConnectionString</c> AppSetting.
		/// </summary>
		public string? ConnectionString { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>DefaultStatus</c> AppSetting.
		/// </summary>
		public string? DefaultStatus { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>EmailDIBodyTemplate</c> AppSetting.
		/// </summary>
		public string? EmailDIBodyTemplate { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>EmailDISubjectTemplate</c> AppSetting.
		/// </summary>
		public string? EmailDISubjectTemplate { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>EmailROBodyTemplate</c> AppSetting.
		/// </summary>
		public string? EmailROBodyTemplate { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>EmailROSubjectTemplate</c> AppSetting.
		/// </summary>
		public string? EmailROSubjectTemplate { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>LastNameFirst</c> AppSetting.
		/// </summary>
		public bool? LastNameFirst { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>OpErrorPolicy</c> AppSetting.
		/// </summary>
		public OpErrPolicy? OpErrorPolicy { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>PhoneColumnWidth</c> AppSetting.
		/// </summary>
		public int? PhoneColumnWidth { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>PhoneLinkMode</c> AppSetting.
		/// </summary>
		public PhoneLinkMode? PhoneLinkMode { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>QuickListEnabled</c> AppSetting.
		/// </summary>
		public bool? QuickListEnabled { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>QuickListStatuses</c> AppSetting.
		/// </summary>
		public string? QuickListStatuses { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>DalrevoCompanyKey</c> AppSetting.
		/// </summary>
		public string? DalrevoCompanyKey { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>ServiceBaseUri</c> AppSetting.
		/// </summary>
		public System.Uri? ServiceBaseUri { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>ShopId</c> AppSetting.
		/// </summary>
		public string? ShopId { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>ShowActionsColumn</c> AppSetting.
		/// </summary>
		public bool? ShowActionsColumn { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>ShowDateAppointmentColumn</c> AppSetting.
		/// </summary>
		public bool? ShowDateAppointmentColumn { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>ShowDateArrivedColumn</c> AppSetting.
		/// </summary>
		public bool? ShowDateArrivedColumn { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>ShowDateCreatedColumn</c> AppSetting.
		/// </summary>
		public bool? ShowDateCreatedColumn { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>ShowDateDueColumn</c> AppSetting.
		/// </summary>
		public bool? ShowDateDueColumn { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>ShowDateFinishedColumn</c> AppSetting.
		/// </summary>
		public bool? ShowDateFinishedColumn { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>ShowDatePaidColumn</c> AppSetting.
		/// </summary>
		public bool? ShowDatePaidColumn { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>ShowDatePromisedColumn</c> AppSetting.
		/// </summary>
		public bool? ShowDatePromisedColumn { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>ShowEstimateColumn</c> AppSetting.
		/// </summary>
		public bool? ShowEstimateColumn { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>ShowInvoiceColumn</c> AppSetting.
		/// </summary>
		public bool? ShowInvoiceColumn { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>ShowPhoneColumn</c> AppSetting.
		/// </summary>
		public bool? ShowPhoneColumn { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>ShowPhoneNumbers</c> AppSetting.
		/// </summary>
		public bool? ShowPhoneNumbers { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>ShowPrimaryKeyColumn</c> AppSetting.
		/// </summary>
		public bool? ShowPrimaryKeyColumn { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>ShowSettingsButton</c> AppSetting.
		/// </summary>
		public bool? ShowSettingsButton { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>ShowStatusColumn</c> AppSetting.
		/// </summary>
		public bool? ShowStatusColumn { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>SignalRBaseUri</c> AppSetting.
		/// </summary>
		public System.Uri? SignalRBaseUri { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>TargetSystem</c> AppSetting.
		/// </summary>
		public TargetSystem? TargetSystem { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>ThemeAccent</c> AppSetting.
		/// </summary>
		public string? ThemeAccent { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>ThemeBase</c> AppSetting.
		/// </summary>
		public string? ThemeBase { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>TitleCaseCustomers</c> AppSetting.
		/// </summary>
		public bool? TitleCaseCustomers { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>TitleCaseVehicles</c> AppSetting.
		/// </summary>
		public bool? TitleCaseVehicles { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>TrafficLogEnabled</c> AppSetting.
		/// </summary>
		public bool? TrafficLogEnabled { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>UseAncSignalRClient</c> AppSetting.
		/// </summary>
		public bool? UseAncSignalRClient { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>WebHookOnlyMode</c> AppSetting.
		/// </summary>
		public bool? WebHookOnlyMode { get; set; }

		/// <summary>
		/// Gets or sets the value of the <c>EnableApiMetrics</c> AppSetting.
		/// </summary>
		public bool? EnableApiMetrics { get; set; }

		/// <summary>
		/// Writes each non-null setting in the registry kind that the matching GetRegistry reader
		/// accepts: booleans as DWORD 1 or 0, text as plain strings, enums as member names, ints as
		/// DWORD. Null properties are skipped, so this method cannot remove a value already stored.
		/// </summary>
		private void SaveToRegistry(Microsoft.Win32.RegistryKey key)
		{
			// The property is non-null inside this branch, so the comparison with false yields 1
			// for true and 0 for false.
			if (this.AllNameComponents != null)
				key.SetValue("AllNameComponents", this.AllNameComponents != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.AutoRefreshEnabled != null)
				key.SetValue("AutoRefreshEnabled", this.AutoRefreshEnabled != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.CheckForUpdates != null)
				key.SetValue("CheckForUpdates", this.CheckForUpdates != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.LastNameFirst != null)
				key.SetValue("LastNameFirst", this.LastNameFirst != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.QuickListEnabled != null)
				key.SetValue("QuickListEnabled", this.QuickListEnabled != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.ShowActionsColumn != null)
				key.SetValue("ShowActionsColumn", this.ShowActionsColumn != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.ShowDateAppointmentColumn != null)
				key.SetValue("ShowDateAppointmentColumn", this.ShowDateAppointmentColumn != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.ShowDateArrivedColumn != null)
				key.SetValue("ShowDateArrivedColumn", this.ShowDateArrivedColumn != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.ShowDateCreatedColumn != null)
				key.SetValue("ShowDateCreatedColumn", this.ShowDateCreatedColumn != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.ShowDateDueColumn != null)
				key.SetValue("ShowDateDueColumn", this.ShowDateDueColumn != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.ShowDateFinishedColumn != null)
				key.SetValue("ShowDateFinishedColumn", this.ShowDateFinishedColumn != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.ShowDatePaidColumn != null)
				key.SetValue("ShowDatePaidColumn", this.ShowDatePaidColumn != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.ShowDatePromisedColumn != null)
				key.SetValue("ShowDatePromisedColumn", this.ShowDatePromisedColumn != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.ShowEstimateColumn != null)
				key.SetValue("ShowEstimateColumn", this.ShowEstimateColumn != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.ShowInvoiceColumn != null)
				key.SetValue("ShowInvoiceColumn", this.ShowInvoiceColumn != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.ShowPhoneColumn != null)
				key.SetValue("ShowPhoneColumn", this.ShowPhoneColumn != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.ShowPhoneNumbers != null)
				key.SetValue("ShowPhoneNumbers", this.ShowPhoneNumbers != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.ShowPrimaryKeyColumn != null)
				key.SetValue("ShowPrimaryKeyColumn", this.ShowPrimaryKeyColumn != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.ShowSettingsButton != null)
				key.SetValue("ShowSettingsButton", this.ShowSettingsButton != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.ShowStatusColumn != null)
				key.SetValue("ShowStatusColumn", this.ShowStatusColumn != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.TitleCaseCustomers != null)
				key.SetValue("TitleCaseCustomers", this.TitleCaseCustomers != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.TitleCaseVehicles != null)
				key.SetValue("TitleCaseVehicles", this.TitleCaseVehicles != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.TrafficLogEnabled != null)
				key.SetValue("TrafficLogEnabled", this.TrafficLogEnabled != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.UseAncSignalRClient != null)
				key.SetValue("UseAncSignalRClient", this.UseAncSignalRClient != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.WebHookOnlyMode != null)
				key.SetValue("WebHookOnlyMode", this.WebHookOnlyMode != false ? 1 : 0, Microsoft.Win32.RegistryValueKind.DWord);
			// Strings are written as they are, even when empty or blank, although
			// GetRegistryString treats blank values as absent when reading them back.
			if (this.ConnectionString != null)
				key.SetValue("ConnectionString", this.ConnectionString, Microsoft.Win32.RegistryValueKind.String);
			if (this.DefaultStatus != null)
				key.SetValue("DefaultStatus", this.DefaultStatus, Microsoft.Win32.RegistryValueKind.String);
			if (this.EmailDIBodyTemplate != null)
				key.SetValue("EmailDIBodyTemplate", this.EmailDIBodyTemplate, Microsoft.Win32.RegistryValueKind.String);
			if (this.EmailDISubjectTemplate != null)
				key.SetValue("EmailDISubjectTemplate", this.EmailDISubjectTemplate, Microsoft.Win32.RegistryValueKind.String);
			if (this.EmailROBodyTemplate != null)
				key.SetValue("EmailROBodyTemplate", this.EmailROBodyTemplate, Microsoft.Win32.RegistryValueKind.String);
			if (this.EmailROSubjectTemplate != null)
				key.SetValue("EmailROSubjectTemplate", this.EmailROSubjectTemplate, Microsoft.Win32.RegistryValueKind.String);
			if (this.QuickListStatuses != null)
				key.SetValue("QuickListStatuses", this.QuickListStatuses, Microsoft.Win32.RegistryValueKind.String);
			if (this.DalrevoCompanyKey != null)
				key.SetValue("DalrevoCompanyKey", this.DalrevoCompanyKey, Microsoft.Win32.RegistryValueKind.String);
			if (this.ShopId != null)
				key.SetValue("ShopId", this.ShopId, Microsoft.Win32.RegistryValueKind.String);
			if (this.ThemeAccent != null)
				key.SetValue("ThemeAccent", this.ThemeAccent, Microsoft.Win32.RegistryValueKind.String);
			if (this.ThemeBase != null)
				key.SetValue("ThemeBase", this.ThemeBase, Microsoft.Win32.RegistryValueKind.String);
			// Format "G" writes the member name, or the bare number for a value that matches no
			// member; GetRegistryEnum parses either form back.
			if (this.OpErrorPolicy != null)
				key.SetValue("OpErrorPolicy", this.OpErrorPolicy.Value.ToString("G"), Microsoft.Win32.RegistryValueKind.String);
			if (this.PhoneLinkMode != null)
				key.SetValue("PhoneLinkMode", this.PhoneLinkMode.Value.ToString("G"), Microsoft.Win32.RegistryValueKind.String);
			if (this.TargetSystem != null)
				key.SetValue("TargetSystem", this.TargetSystem.Value.ToString("G"), Microsoft.Win32.RegistryValueKind.String);
			// The int is boxed and stored as a DWORD, so a negative width such as -1 is saved and
			// then read back as -1 by GetRegistryInt32.
			if (this.AutoRefreshInterval != null)
				key.SetValue("AutoRefreshInterval", this.AutoRefreshInterval.Value, Microsoft.Win32.RegistryValueKind.DWord);
			if (this.PhoneColumnWidth != null)
				key.SetValue("PhoneColumnWidth", this.PhoneColumnWidth.Value, Microsoft.Win32.RegistryValueKind.DWord);
		}

		/// <summary>
		/// The same settings as SaveToRegistry, but converted to text for appSettings: booleans as
		/// "true" or "false", enums as names, and ints through FmtInv so that GetAppSettingInt32's
		/// invariant-culture parse can read them. Null properties leave their existing entries in
		/// place.
		/// </summary>
		private void SaveToAppSettings(System.Configuration.Configuration config)
		{
			// Uses the lower-case strings that GetAppSettingBoolean accepts, so a saved file
			// round-trips through PopulateFromAppSettings.
			if (this.AllNameComponents != null)
				SetAppSetting(config, "AllNameComponents", this.AllNameComponents.Value ? "true" : "false");
			if (this.AutoRefreshEnabled != null)
				SetAppSetting(config, "AutoRefreshEnabled", this.AutoRefreshEnabled.Value ? "true" : "false");
			if (this.CheckForUpdates != null)
				SetAppSetting(config, "CheckForUpdates", this.CheckForUpdates.Value ? "true" : "false");
			if (this.LastNameFirst != null)
				SetAppSetting(config, "LastNameFirst", this.LastNameFirst.Value ? "true" : "false");
			if (this.QuickListEnabled != null)
				SetAppSetting(config, "QuickListEnabled", this.QuickListEnabled.Value ? "true" : "false");
			if (this.ShowActionsColumn != null)
				SetAppSetting(config, "ShowActionsColumn", this.ShowActionsColumn.Value ? "true" : "false");
			if (this.ShowDateAppointmentColumn != null)
				SetAppSetting(config, "ShowDateAppointmentColumn", this.ShowDateAppointmentColumn.Value ? "true" : "false");
			if (this.ShowDateArrivedColumn != null)
				SetAppSetting(config, "ShowDateArrivedColumn", this.ShowDateArrivedColumn.Value ? "true" : "false");
			if (this.ShowDateCreatedColumn != null)
				SetAppSetting(config, "ShowDateCreatedColumn", this.ShowDateCreatedColumn.Value ? "true" : "false");
			if (this.ShowDateDueColumn != null)
				SetAppSetting(config, "ShowDateDueColumn", this.ShowDateDueColumn.Value ? "true" : "false");
			if (this.ShowDateFinishedColumn != null)
				SetAppSetting(config, "ShowDateFinishedColumn", this.ShowDateFinishedColumn.Value ? "true" : "false");
			if (this.ShowDatePaidColumn != null)
				SetAppSetting(config, "ShowDatePaidColumn", this.ShowDatePaidColumn.Value ? "true" : "false");
			if (this.ShowDatePromisedColumn != null)
				SetAppSetting(config, "ShowDatePromisedColumn", this.ShowDatePromisedColumn.Value ? "true" : "false");
			if (this.ShowEstimateColumn != null)
				SetAppSetting(config, "ShowEstimateColumn", this.ShowEstimateColumn.Value ? "true" : "false");
			if (this.ShowInvoiceColumn != null)
				SetAppSetting(config, "ShowInvoiceColumn", this.ShowInvoiceColumn.Value ? "true" : "false");
			if (this.ShowPhoneColumn != null)
				SetAppSetting(config, "ShowPhoneColumn", this.ShowPhoneColumn.Value ? "true" : "false");
			if (this.ShowPhoneNumbers != null)
				SetAppSetting(config, "ShowPhoneNumbers", this.ShowPhoneNumbers.Value ? "true" : "false");
			if (this.ShowPrimaryKeyColumn != null)
				SetAppSetting(config, "ShowPrimaryKeyColumn", this.ShowPrimaryKeyColumn.Value ? "true" : "false");
			if (this.ShowSettingsButton != null)
				SetAppSetting(config, "ShowSettingsButton", this.ShowSettingsButton.Value ? "true" : "false");
			if (this.ShowStatusColumn != null)
				SetAppSetting(config, "ShowStatusColumn", this.ShowStatusColumn.Value ? "true" : "false");
			if (this.TitleCaseCustomers != null)
				SetAppSetting(config, "TitleCaseCustomers", this.TitleCaseCustomers.Value ? "true" : "false");
			if (this.TitleCaseVehicles != null)
				SetAppSetting(config, "TitleCaseVehicles", this.TitleCaseVehicles.Value ? "true" : "false");
			if (this.TrafficLogEnabled != null)
				SetAppSetting(config, "TrafficLogEnabled", this.TrafficLogEnabled.Value ? "true" : "false");
			if (this.UseAncSignalRClient != null)
				SetAppSetting(config, "UseAncSignalRClient", this.UseAncSignalRClient.Value ? "true" : "false");
			if (this.WebHookOnlyMode != null)
				SetAppSetting(config, "WebHookOnlyMode", this.WebHookOnlyMode.Value ? "true" : "false");
			// Stored unchanged, even when blank, although GetAppSettingString skips blank entries
			// on the next load.
			if (this.ConnectionString != null)
				SetAppSetting(config, "ConnectionString", this.ConnectionString);
			if (this.DefaultStatus != null)
				SetAppSetting(config, "DefaultStatus", this.DefaultStatus);
			if (this.EmailDIBodyTemplate != null)
				SetAppSetting(config, "EmailDIBodyTemplate", this.EmailDIBodyTemplate);
			if (this.EmailDISubjectTemplate != null)
				SetAppSetting(config, "EmailDISubjectTemplate", this.EmailDISubjectTemplate);
			if (this.EmailROBodyTemplate != null)
				SetAppSetting(config, "EmailROBodyTemplate", this.EmailROBodyTemplate);
			if (this.EmailROSubjectTemplate != null)
				SetAppSetting(config, "EmailROSubjectTemplate", this.EmailROSubjectTemplate);
			if (this.QuickListStatuses != null)
				SetAppSetting(config, "QuickListStatuses", this.QuickListStatuses);
			if (this.DalrevoCompanyKey != null)
				SetAppSetting(config, "DalrevoCompanyKey", this.DalrevoCompanyKey);
			if (this.ShopId != null)
				SetAppSetting(config, "ShopId", this.ShopId);
			if (this.ThemeAccent != null)
				SetAppSetting(config, "ThemeAccent", this.ThemeAccent);
			if (this.ThemeBase != null)
				SetAppSetting(config, "ThemeBase", this.ThemeBase);
			// Format "G" gives the member name that GetAppSettingEnum parses back ignoring letter
			// case.
			if (this.OpErrorPolicy != null)
				SetAppSetting(config, "OpErrorPolicy", this.OpErrorPolicy.Value.ToString("G"));
			if (this.PhoneLinkMode != null)
				SetAppSetting(config, "PhoneLinkMode", this.PhoneLinkMode.Value.ToString("G"));
			if (this.TargetSystem != null)
				SetAppSetting(config, "TargetSystem", this.TargetSystem.Value.ToString("G"));
			// Paired with the invariant-culture parse in GetAppSettingInt32, so the value reads
			// back the same whatever the current culture is.
			if (this.AutoRefreshInterval != null)
				SetAppSetting(config, "AutoRefreshInterval", this.AutoRefreshInterval.Value.FmtInv());
			if (this.PhoneColumnWidth != null)
				SetAppSetting(config, "PhoneColumnWidth", this.PhoneColumnWidth.Value.FmtInv());
		}

		/// <summary>
		/// Each helper calls its setter only for a present, parsable entry, so missing or malformed
		/// entries leave the property as it was, which on a fresh instance is null. Each key sets a
		/// different property, so the order of calls does not matter.
		/// </summary>
		private void PopulateFromAppSettings(System.Configuration.Configuration appSettings)
		{
			// "UseRegistry" is not among these keys; it is read separately in LoadFromExe before
			// construction, because UseRegistry is a get-only property.
			GetAppSettingBoolean(appSettings, "AllNameComponents", v => this.AllNameComponents = v);
			GetAppSettingBoolean(appSettings, "AutoRefreshEnabled", v => this.AutoRefreshEnabled = v);
			GetAppSettingBoolean(appSettings, "CheckForUpdates", v => this.CheckForUpdates = v);
			GetAppSettingBoolean(appSettings, "LastNameFirst", v => this.LastNameFirst = v);
			GetAppSettingBoolean(appSettings, "QuickListEnabled", v => this.QuickListEnabled = v);
			GetAppSettingBoolean(appSettings, "ShowActionsColumn", v => this.ShowActionsColumn = v);
			GetAppSettingBoolean(appSettings, "ShowDateAppointmentColumn", v => this.ShowDateAppointmentColumn = v);
			GetAppSettingBoolean(appSettings, "ShowDateArrivedColumn", v => this.ShowDateArrivedColumn = v);
			GetAppSettingBoolean(appSettings, "ShowDateCreatedColumn", v => this.ShowDateCreatedColumn = v);
			GetAppSettingBoolean(appSettings, "ShowDateDueColumn", v => this.ShowDateDueColumn = v);
			GetAppSettingBoolean(appSettings, "ShowDateFinishedColumn", v => this.ShowDateFinishedColumn = v);
			GetAppSettingBoolean(appSettings, "ShowDatePaidColumn", v => this.ShowDatePaidColumn = v);
			GetAppSettingBoolean(appSettings, "ShowDatePromisedColumn", v => this.ShowDatePromisedColumn = v);
			GetAppSettingBoolean(appSettings, "ShowEstimateColumn", v => this.ShowEstimateColumn = v);
			GetAppSettingBoolean(appSettings, "ShowInvoiceColumn", v => this.ShowInvoiceColumn = v);
			GetAppSettingBoolean(appSettings, "ShowPhoneColumn", v => this.ShowPhoneColumn = v);
			GetAppSettingBoolean(appSettings, "ShowPhoneNumbers", v => this.ShowPhoneNumbers = v);
			GetAppSettingBoolean(appSettings, "ShowPrimaryKeyColumn", v => this.ShowPrimaryKeyColumn = v);
			GetAppSettingBoolean(appSettings, "ShowSettingsButton", v => this.ShowSettingsButton = v);
			GetAppSettingBoolean(appSettings, "ShowStatusColumn", v => this.ShowStatusColumn = v);
			GetAppSettingBoolean(appSettings, "TitleCaseCustomers", v => this.TitleCaseCustomers = v);
			GetAppSettingBoolean(appSettings, "TitleCaseVehicles", v => this.TitleCaseVehicles = v);
			GetAppSettingBoolean(appSettings, "TrafficLogEnabled", v => this.TrafficLogEnabled = v);
			GetAppSettingBoolean(appSettings, "UseAncSignalRClient", v => this.UseAncSignalRClient = v);
			GetAppSettingBoolean(appSettings, "WebHookOnlyMode", v => this.WebHookOnlyMode = v);

			// Blank strings are skipped and non-blank ones are kept untrimmed, unlike
			// ImportSetting, which trims.
			GetAppSettingString(appSettings, "ConnectionString", v => this.ConnectionString = v);
			GetAppSettingString(appSettings, "DefaultStatus", v => this.DefaultStatus = v);
			GetAppSettingString(appSettings, "EmailDIBodyTemplate", v => this.EmailDIBodyTemplate = v);
			GetAppSettingString(appSettings, "EmailDISubjectTemplate", v => this.EmailDISubjectTemplate = v);
			GetAppSettingString(appSettings, "EmailROBodyTemplate", v => this.EmailROBodyTemplate = v);
			GetAppSettingString(appSettings, "EmailROSubjectTemplate", v => this.EmailROSubjectTemplate = v);
			GetAppSettingString(appSettings, "QuickListStatuses", v => this.QuickListStatuses = v);
			GetAppSettingString(appSettings, "DalrevoCompanyKey", v => this.DalrevoCompanyKey = v);
			GetAppSettingString(appSettings, "ShopId", v => this.ShopId = v);
			GetAppSettingString(appSettings, "ThemeAccent", v => this.ThemeAccent = v);
			GetAppSettingString(appSettings, "ThemeBase", v => this.ThemeBase = v);

			// The type argument picks the enum to parse into; a name that is not a member of it
			// leaves the property unchanged.
			GetAppSettingEnum<OpErrPolicy>(appSettings, "OpErrorPolicy", v => this.OpErrorPolicy = v);
			GetAppSettingEnum<PhoneLinkMode>(appSettings, "PhoneLinkMode", v => this.PhoneLinkMode = v);
			GetAppSettingEnum<TargetSystem>(appSettings, "TargetSystem", v => this.TargetSystem = v);

			GetAppSettingInt32(appSettings, "AutoRefreshInterval", v => this.AutoRefreshInterval = v);
			GetAppSettingInt32(appSettings, "PhoneColumnWidth", v => this.PhoneColumnWidth = v);
		}

		/// <summary>
		/// Runs after PopulateFromAppSettings in LoadFromExe, so every value accepted here replaces
		/// the file's value; values that are missing, blank or of the wrong registry kind are
		/// skipped and keep the file's value.
		/// </summary>
		private void PopulateFromRegistry(Microsoft.Win32.RegistryKey key)
		{
			// Booleans must be DWORDs here, the form SaveToRegistry uses, while the file path
			// stores them as text.
			GetRegistryBoolean(key, "AllNameComponents", v => this.AllNameComponents = v);
			GetRegistryBoolean(key, "AutoRefreshEnabled", v => this.AutoRefreshEnabled = v);
			GetRegistryBoolean(key, "CheckForUpdates", v => this.CheckForUpdates = v);
			GetRegistryBoolean(key, "LastNameFirst", v => this.LastNameFirst = v);
			GetRegistryBoolean(key, "QuickListEnabled", v => this.QuickListEnabled = v);
			GetRegistryBoolean(key, "ShowActionsColumn", v => this.ShowActionsColumn = v);
			GetRegistryBoolean(key, "ShowDateAppointmentColumn", v => this.ShowDateAppointmentColumn = v);
			GetRegistryBoolean(key, "ShowDateArrivedColumn", v => this.ShowDateArrivedColumn = v);
			GetRegistryBoolean(key, "ShowDateCreatedColumn", v => this.ShowDateCreatedColumn = v);
			GetRegistryBoolean(key, "ShowDateDueColumn", v => this.ShowDateDueColumn = v);
			GetRegistryBoolean(key, "ShowDateFinishedColumn", v => this.ShowDateFinishedColumn = v);
			GetRegistryBoolean(key, "ShowDatePaidColumn", v => this.ShowDatePaidColumn = v);
			GetRegistryBoolean(key, "ShowDatePromisedColumn", v => this.ShowDatePromisedColumn = v);
			GetRegistryBoolean(key, "ShowEstimateColumn", v => this.ShowEstimateColumn = v);
			GetRegistryBoolean(key, "ShowInvoiceColumn", v => this.ShowInvoiceColumn = v);
			GetRegistryBoolean(key, "ShowPhoneColumn", v => this.ShowPhoneColumn = v);
			GetRegistryBoolean(key, "ShowPhoneNumbers", v => this.ShowPhoneNumbers = v);
			GetRegistryBoolean(key, "ShowPrimaryKeyColumn", v => this.ShowPrimaryKeyColumn = v);
			GetRegistryBoolean(key, "ShowSettingsButton", v => this.ShowSettingsButton = v);
			GetRegistryBoolean(key, "ShowStatusColumn", v => this.ShowStatusColumn = v);
			GetRegistryBoolean(key, "TitleCaseCustomers", v => this.TitleCaseCustomers = v);
			GetRegistryBoolean(key, "TitleCaseVehicles", v => this.TitleCaseVehicles = v);
			GetRegistryBoolean(key, "TrafficLogEnabled", v => this.TrafficLogEnabled = v);
			GetRegistryBoolean(key, "UseAncSignalRClient", v => this.UseAncSignalRClient = v);
			GetRegistryBoolean(key, "WebHookOnlyMode", v => this.WebHookOnlyMode = v);

			// Registry strings must be non-blank plain strings; the value is kept untrimmed.
			GetRegistryString(key, "ConnectionString", v => this.ConnectionString = v);
			GetRegistryString(key, "DefaultStatus", v => this.DefaultStatus = v);
			GetRegistryString(key, "EmailDIBodyTemplate", v => this.EmailDIBodyTemplate = v);
			GetRegistryString(key, "EmailDISubjectTemplate", v => this.EmailDISubjectTemplate = v);
			GetRegistryString(key, "EmailROBodyTemplate", v => this.EmailROBodyTemplate = v);
			GetRegistryString(key, "EmailROSubjectTemplate", v => this.EmailROSubjectTemplate = v);
			GetRegistryString(key, "QuickListStatuses", v => this.QuickListStatuses = v);
			GetRegistryString(key, "DalrevoCompanyKey", v => this.DalrevoCompanyKey = v);
			GetRegistryString(key, "ShopId", v => this.ShopId = v);
			GetRegistryString(key, "ThemeAccent", v => this.ThemeAccent = v);
			GetRegistryString(key, "ThemeBase", v => this.ThemeBase = v);

			// Enum names are read from string values and parsed ignoring letter case.
			GetRegistryEnum<OpErrPolicy>(key, "OpErrorPolicy", v => this.OpErrorPolicy = v);
			GetRegistryEnum<PhoneLinkMode>(key, "PhoneLinkMode", v => this.PhoneLinkMode = v);
			GetRegistryEnum<TargetSystem>(key, "TargetSystem", v => this.TargetSystem = v);

			// Ints must be DWORD values; a string holding digits is ignored.
			GetRegistryInt32(key, "AutoRefreshInterval", v => this.AutoRefreshInterval = v);
			GetRegistryInt32(key, "PhoneColumnWidth", v => this.PhoneColumnWidth = v);
		}

		/// <summary>
		/// Applies one imported line. Keys are matched case-sensitively by the switch, unmatched
		/// keys are ignored, and a value that fails to parse leaves the property unchanged without
		/// any error.
		/// </summary>
		private void ImportSetting(string key, string value)
		{
			// Has no default branch, so keys such as "UseRegistry" or misspelled names change
			// nothing.
			switch (key)
			{
				// bool.TryParse ignores letter case and surrounding whitespace, so "True" sets
				// true, while "1" is rejected.
				case "AllNameComponents":
					if (bool.TryParse(value, out var vAllNameComponents))
					{
						this.AllNameComponents = vAllNameComponents;
					}
					break;
				case "AutoRefreshEnabled":
					if (bool.TryParse(value, out var vAutoRefreshEnabled))
					{
						this.AutoRefreshEnabled = vAutoRefreshEnabled;
					}
					break;
				case "CheckForUpdates":
					if (bool.TryParse(value, out var vCheckForUpdates))
					{
						this.CheckForUpdates = vCheckForUpdates;
					}
					break;
				case "LastNameFirst":
					if (bool.TryParse(value, out var vLastNameFirst))
					{
						this.LastNameFirst = vLastNameFirst;
					}
					break;
				case "QuickListEnabled":
					if (bool.TryParse(value, out var vQuickListEnabled))
					{
						this.QuickListEnabled = vQuickListEnabled;
					}
					break;
				case "ShowActionsColumn":
					if (bool.TryParse(value, out var vShowActionsColumn))
					{
						this.ShowActionsColumn = vShowActionsColumn;
					}
					break;
				case "ShowDateAppointmentColumn":
					if (bool.TryParse(value, out var vShowDateAppointmentColumn))
					{
						this.ShowDateAppointmentColumn = vShowDateAppointmentColumn;
					}
					break;
				case "ShowDateArrivedColumn":
					if (bool.TryParse(value, out var vShowDateArrivedColumn))
					{
						this.ShowDateArrivedColumn = vShowDateArrivedColumn;
					}
					break;
				case "ShowDateCreatedColumn":
					if (bool.TryParse(value, out var vShowDateCreatedColumn))
					{
						this.ShowDateCreatedColumn = vShowDateCreatedColumn;
					}
					break;
				case "ShowDateDueColumn":
					if (bool.TryParse(value, out var vShowDateDueColumn))
					{
						this.ShowDateDueColumn = vShowDateDueColumn;
					}
					break;
				case "ShowDateFinishedColumn":
					if (bool.TryParse(value, out var vShowDateFinishedColumn))
					{
						this.ShowDateFinishedColumn = vShowDateFinishedColumn;
					}
					break;
				case "ShowDatePaidColumn":
					if (bool.TryParse(value, out var vShowDatePaidColumn))
					{
						this.ShowDatePaidColumn = vShowDatePaidColumn;
					}
					break;
				case "ShowDatePromisedColumn":
					if (bool.TryParse(value, out var vShowDatePromisedColumn))
					{
						this.ShowDatePromisedColumn = vShowDatePromisedColumn;
					}
					break;
				case "ShowEstimateColumn":
					if (bool.TryParse(value, out var vShowEstimateColumn))
					{
						this.ShowEstimateColumn = vShowEstimateColumn;
					}
					break;
				case "ShowInvoiceColumn":
					if (bool.TryParse(value, out var vShowInvoiceColumn))
					{
						this.ShowInvoiceColumn = vShowInvoiceColumn;
					}
					break;
				case "ShowPhoneColumn":
					if (bool.TryParse(value, out var vShowPhoneColumn))
					{
						this.ShowPhoneColumn = vShowPhoneColumn;
					}
					break;
				case "ShowPhoneNumbers":
					if (bool.TryParse(value, out var vShowPhoneNumbers))
					{
						this.ShowPhoneNumbers = vShowPhoneNumbers;
					}
					break;
				case "ShowPrimaryKeyColumn":
					if (bool.TryParse(value, out var vShowPrimaryKeyColumn))
					{
						this.ShowPrimaryKeyColumn = vShowPrimaryKeyColumn;
					}
					break;
				case "ShowSettingsButton":
					if (bool.TryParse(value, out var vShowSettingsButton))
					{
						this.ShowSettingsButton = vShowSettingsButton;
					}
					break;
				case "ShowStatusColumn":
					if (bool.TryParse(value, out var vShowStatusColumn))
					{
						this.ShowStatusColumn = vShowStatusColumn;
					}
					break;
				case "TitleCaseCustomers":
					if (bool.TryParse(value, out var vTitleCaseCustomers))
					{
						this.TitleCaseCustomers = vTitleCaseCustomers;
					}
					break;
				case "TitleCaseVehicles":
					if (bool.TryParse(value, out var vTitleCaseVehicles))
					{
						this.TitleCaseVehicles = vTitleCaseVehicles;
					}
					break;
				case "TrafficLogEnabled":
					if (bool.TryParse(value, out var vTrafficLogEnabled))
					{
						this.TrafficLogEnabled = vTrafficLogEnabled;
					}
					break;
				case "UseAncSignalRClient":
					if (bool.TryParse(value, out var vUseAncSignalRClient))
					{
						this.UseAncSignalRClient = vUseAncSignalRClient;
					}
					break;
				case "WebHookOnlyMode":
					if (bool.TryParse(value, out var vWebHookOnlyMode))
					{
						this.WebHookOnlyMode = vWebHookOnlyMode;
					}
					break;

				// Unlike the file and registry loaders, imported strings are trimmed. Example: "
				// Open  " becomes "Open", and a value IsSet rejects leaves the property unchanged.
				case "ConnectionString":
					if (value.IsSet())
					{
						this.ConnectionString = value.Trim();
					}
					break;
				case "DefaultStatus":
					if (value.IsSet())
					{
						this.DefaultStatus = value.Trim();
					}
					break;
				case "EmailDIBodyTemplate":
					if (value.IsSet())
					{
						this.EmailDIBodyTemplate = value.Trim();
					}
					break;
				case "EmailDISubjectTemplate":
					if (value.IsSet())
					{
						this.EmailDISubjectTemplate = value.Trim();
					}
					break;
				case "EmailROBodyTemplate":
					if (value.IsSet())
					{
						this.EmailROBodyTemplate = value.Trim();
					}
					break;
				case "EmailROSubjectTemplate":
					if (value.IsSet())
					{
						this.EmailROSubjectTemplate = value.Trim();
					}
					break;
				case "QuickListStatuses":
					if (value.IsSet())
					{
						this.QuickListStatuses = value.Trim();
					}
					break;
				case "DalrevoCompanyKey":
					if (value.IsSet())
					{
						this.DalrevoCompanyKey = value.Trim();
					}
					break;
				case "ShopId":
					if (value.IsSet())
					{
						this.ShopId = value.Trim();
					}
					break;
				case "ThemeAccent":
					if (value.IsSet())
					{
						this.ThemeAccent = value.Trim();
					}
					break;
				case "ThemeBase":
					if (value.IsSet())
					{
						this.ThemeBase = value.Trim();
					}
					break;

				// Parsing ignores letter case and also accepts numeric text, matching the enum
				// handling of the other loaders.
				case "OpErrorPolicy":
					if (System.Enum.TryParse(value, true, out OpErrPolicy oepValue))
					{
						this.OpErrorPolicy = oepValue;
					}
					break;
				case "PhoneLinkMode":
					if (System.Enum.TryParse(value, true, out PhoneLinkMode pnmValue))
					{
						this.PhoneLinkMode = pnmValue;
					}
					break;
				case "TargetSystem":
					if (System.Enum.TryParse(value, true, out TargetSystem tsValue))
					{
						this.TargetSystem = tsValue;
					}
					break;

				// Invariant culture with NumberStyles.Integer: "-30" is accepted, while "30.5" or
				// "1,000" leave the property unchanged.
				case "AutoRefreshInterval":
					if (int.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var iValue))
					{
						this.AutoRefreshInterval = iValue;
					}
					break;
				case "PhoneColumnWidth":
					if (int.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var pcwValue))
					{
						this.PhoneColumnWidth = pcwValue;
					}
					break;
			}
		}

		/// <summary>
		/// Writes one line per non-null setting in a fixed order: booleans, then strings, then
		/// enums, then ints. ImportSetting matches keys by name, so it reads the lines in any
		/// order.
		/// </summary>
		private void ExportTo(System.IO.TextWriter wtr)
		{
			// Null settings produce no line, so importing the result never clears a property on
			// the receiving instance.
			if (this.AllNameComponents != null)
				WriteBooleanSettingLine(wtr, "AllNameComponents", this.AllNameComponents.Value);
			if (this.AutoRefreshEnabled != null)
				WriteBooleanSettingLine(wtr, "AutoRefreshEnabled", this.AutoRefreshEnabled.Value);
			if (this.CheckForUpdates != null)
				WriteBooleanSettingLine(wtr, "CheckForUpdates", this.CheckForUpdates.Value);
			if (this.LastNameFirst != null)
				WriteBooleanSettingLine(wtr, "LastNameFirst", this.LastNameFirst.Value);
			if (this.QuickListEnabled != null)
				WriteBooleanSettingLine(wtr, "QuickListEnabled", this.QuickListEnabled.Value);
			if (this.ShowActionsColumn != null)
				WriteBooleanSettingLine(wtr, "ShowActionsColumn", this.ShowActionsColumn.Value);
			if (this.ShowDateAppointmentColumn != null)
				WriteBooleanSettingLine(wtr, "ShowDateAppointmentColumn", this.ShowDateAppointmentColumn.Value);
			if (this.ShowDateArrivedColumn != null)
				WriteBooleanSettingLine(wtr, "ShowDateArrivedColumn", this.ShowDateArrivedColumn.Value);
			if (this.ShowDateCreatedColumn != null)
				WriteBooleanSettingLine(wtr, "ShowDateCreatedColumn", this.ShowDateCreatedColumn.Value);
			if (this.ShowDateDueColumn != null)
				WriteBooleanSettingLine(wtr, "ShowDateDueColumn", this.ShowDateDueColumn.Value);
			if (this.ShowDateFinishedColumn != null)
				WriteBooleanSettingLine(wtr, "ShowDateFinishedColumn", this.ShowDateFinishedColumn.Value);
			if (this.ShowDatePaidColumn != null)
				WriteBooleanSettingLine(wtr, "ShowDatePaidColumn", this.ShowDatePaidColumn.Value);
			if (this.ShowDatePromisedColumn != null)
				WriteBooleanSettingLine(wtr, "ShowDatePromisedColumn", this.ShowDatePromisedColumn.Value);
			if (this.ShowEstimateColumn != null)
				WriteBooleanSettingLine(wtr, "ShowEstimateColumn", this.ShowEstimateColumn.Value);
			if (this.ShowInvoiceColumn != null)
				WriteBooleanSettingLine(wtr, "ShowInvoiceColumn", this.ShowInvoiceColumn.Value);
			if (this.ShowPhoneColumn != null)
				WriteBooleanSettingLine(wtr, "ShowPhoneColumn", this.ShowPhoneColumn.Value);
			if (this.ShowPhoneNumbers != null)
				WriteBooleanSettingLine(wtr, "ShowPhoneNumbers", this.ShowPhoneNumbers.Value);
			if (this.ShowPrimaryKeyColumn != null)
				WriteBooleanSettingLine(wtr, "ShowPrimaryKeyColumn", this.ShowPrimaryKeyColumn.Value);
			if (this.ShowSettingsButton != null)
				WriteBooleanSettingLine(wtr, "ShowSettingsButton", this.ShowSettingsButton.Value);
			if (this.ShowStatusColumn != null)
				WriteBooleanSettingLine(wtr, "ShowStatusColumn", this.ShowStatusColumn.Value);
			if (this.TitleCaseCustomers != null)
				WriteBooleanSettingLine(wtr, "TitleCaseCustomers", this.TitleCaseCustomers.Value);
			if (this.TitleCaseVehicles != null)
				WriteBooleanSettingLine(wtr, "TitleCaseVehicles", this.TitleCaseVehicles.Value);
			if (this.TrafficLogEnabled != null)
				WriteBooleanSettingLine(wtr, "TrafficLogEnabled", this.TrafficLogEnabled.Value);
			if (this.UseAncSignalRClient != null)
				WriteBooleanSettingLine(wtr, "UseAncSignalRClient", this.UseAncSignalRClient.Value);
			if (this.WebHookOnlyMode != null)
				WriteBooleanSettingLine(wtr, "WebHookOnlyMode", this.WebHookOnlyMode.Value);

			// Strings are exported untrimmed, but import trims them, so " x " round-trips as "x".
			if (this.ConnectionString != null)
				WriteSettingLine(wtr, "ConnectionString", this.ConnectionString);
			if (this.DefaultStatus != null)
				WriteSettingLine(wtr, "DefaultStatus", this.DefaultStatus);
			if (this.EmailDIBodyTemplate != null)
				WriteSettingLine(wtr, "EmailDIBodyTemplate", this.EmailDIBodyTemplate);
			if (this.EmailDISubjectTemplate != null)
				WriteSettingLine(wtr, "EmailDISubjectTemplate", this.EmailDISubjectTemplate);
			if (this.EmailROBodyTemplate != null)
				WriteSettingLine(wtr, "EmailROBodyTemplate", this.EmailROBodyTemplate);
			if (this.EmailROSubjectTemplate != null)
				WriteSettingLine(wtr, "EmailROSubjectTemplate", this.EmailROSubjectTemplate);
			if (this.QuickListStatuses != null)
				WriteSettingLine(wtr, "QuickListStatuses", this.QuickListStatuses);
			if (this.DalrevoCompanyKey != null)
				WriteSettingLine(wtr, "DalrevoCompanyKey", this.DalrevoCompanyKey);
			if (this.ShopId != null)
				WriteSettingLine(wtr, "ShopId", this.ShopId);
			if (this.ThemeAccent != null)
				WriteSettingLine(wtr, "ThemeAccent", this.ThemeAccent);
			if (this.ThemeBase != null)
				WriteSettingLine(wtr, "ThemeBase", this.ThemeBase);

			// Format "G" writes member names, which ImportSetting parses back ignoring letter
			// case.
			if (this.OpErrorPolicy != null)
				WriteSettingLine(wtr, "OpErrorPolicy", this.OpErrorPolicy.Value.ToString("G"));
			if (this.PhoneLinkMode != null)
				WriteSettingLine(wtr, "PhoneLinkMode", this.PhoneLinkMode.Value.ToString("G"));
			if (this.TargetSystem != null)
				WriteSettingLine(wtr, "TargetSystem", this.TargetSystem.Value.ToString("G"));

			// Formatted through FmtInv to pair with the invariant-culture int parse in
			// ImportSetting.
			if (this.AutoRefreshInterval != null)
				WriteSettingLine(wtr, "AutoRefreshInterval", this.AutoRefreshInterval.Value.FmtInv());
			if (this.PhoneColumnWidth != null)
				WriteSettingLine(wtr, "PhoneColumnWidth", this.PhoneColumnWidth.Value.FmtInv());
		}
	}
}
