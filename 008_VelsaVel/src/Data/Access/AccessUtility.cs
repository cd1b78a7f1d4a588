/*
 * Helpers for Access databases reached through OLE DB: they build and check connection strings,
 * pick an installed Jet or ACE provider for a file, test that required tables exist, and open
 * connections. Provider choice runs from CreateBestConnectionStringAsync through either format
 * detection of the file or its extension into GetBestInstalledOleProviderOrNull. That method
 * matches ordered preference lists against a process-wide cache of installed provider names,
 * filled on first use. ConnectAsync opens a connection and, when OLE DB refuses, runs
 * VerifyPermissions to turn the failure into a diagnostic message with the password masked.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Text;
using System.Threading.Tasks;
using Sfcd.Utility;

namespace VelsaVel.Data.Access
{
	// This is a static utility, because the functions don't require any instance data. . . .
	public static class AccessUtility
	{
		/// <summary>
		/// Four null elements place no restriction on catalog, schema, table name or table type, so
		/// the schema query returns every table; the array is shared by all calls.
		/// </summary>
		private static readonly object[] _oleDbSchemaTableQueryRestrictions = new object[4];

		/// <summary>
		/// Preference lists are searched in order and the first installed name wins, so order
		/// matters: for Jet 3.0 files Jet 4.0 is tried before Jet 3.0, and ACE 14.0 is the last
		/// resort.
		/// </summary>
		private static readonly IReadOnlyList<string> _providersForJet30 = new string[]
		{
			"Microsoft.Jet.OLEDB.4.0",
			"Microsoft.Jet.OLEDB.3.0",

			"Microsoft.ACE.OLEDB.14.0",
		};
		/// <summary>
		/// Also used for JetUnknown (a .mdb file whose version could not be read); after Jet 4.0 it
		/// falls back to ACE providers from oldest to newest.
		/// </summary>
		private static readonly IReadOnlyList<string> _providersForJet40 = new string[]
		{
			"Microsoft.Jet.OLEDB.4.0",

			"Microsoft.ACE.OLEDB.12.0",
			"Microsoft.ACE.OLEDB.14.0",
			"Microsoft.ACE.OLEDB.15.0",
			"Microsoft.ACE.OLEDB.16.0",
		};
		/// <summary>
		/// ACE lists run newest first and hold only versions at or above the file's own, so an
		/// Ace14 file with only 12.0 installed gets null.
		/// </summary>
		private static readonly IReadOnlyList<string> _providersForAce12 = new string[]
		{
			"Microsoft.ACE.OLEDB.16.0",
			"Microsoft.ACE.OLEDB.15.0",
			"Microsoft.ACE.OLEDB.14.0",
			"Microsoft.ACE.OLEDB.12.0",
		};
		private static readonly IReadOnlyList<string> _providersForAce14 = new string[]
		{
			"Microsoft.ACE.OLEDB.16.0",
			"Microsoft.ACE.OLEDB.15.0",
			"Microsoft.ACE.OLEDB.14.0",
		};
		private static readonly IReadOnlyList<string> _providersForAce15 = new string[]
		{
			"Microsoft.ACE.OLEDB.16.0",
			"Microsoft.ACE.OLEDB.15.0",
		};
		private static readonly IReadOnlyList<string> _providersForAce16 = new string[]
		{
			"Microsoft.ACE.OLEDB.16.0",
		};

		/// <summary>
		/// Of these names, JET40 is used below as the provider when neither the caller nor the file
		/// extension supplies one.
		/// </summary>
		private const string JET30 = "Microsoft.Jet.OLEDB.3.0";
		private const string JET40 = "Microsoft.Jet.OLEDB.4.0";
		private const string ACE12 = "Microsoft.ACE.OLEDB.12.0";
		private const string ACE14 = "Microsoft.ACE.OLEDB.14.0";
		private const string ACE15 = "Microsoft.ACE.OLEDB.15.0";
		private const string ACE16 = "Microsoft.ACE.OLEDB.16.0";

		/// <summary>
		/// Checks run in a fixed order and the first failure is returned: list the folder, confirm
		/// the file exists, read raw bytes, change the last-write time, then open it through OLE DB
		/// and read a system table. Passing every step sets the file's last-write time to now as a
		/// side effect.
		/// </summary>
		public static AccessPermissionsResult VerifyPermissions(string connectionString)
		{
			if (connectionString == null)
				throw new ArgumentNullException(nameof(connectionString));

			if (string.IsNullOrWhiteSpace(connectionString))
				return AccessPermissionsResult.InvalidConnectionString;

			string mdbFileName = connectionString.GetSubstringBetween("Data Source=", ";", StringComparison.OrdinalIgnoreCase);
			if (string.IsNullOrWhiteSpace(mdbFileName))
				return AccessPermissionsResult.InvalidConnectionString;

			// A bare file name gives an empty directory and a root path gives null;
			// Directory.GetFiles rejects both with an ArgumentException, which reports
			// CannotEnumerateFilesInDirectory.
			string mdbDirectory = Path.GetDirectoryName(mdbFileName);
			AccessPermissionsResult result;
			{
				string[] fileNames = null;
				result = TryVerifyPermissionsStep(
					AccessPermissionsResultStatus.CannotEnumerateFilesInDirectory,
					() =>
					{
						fileNames = Directory.GetFiles(mdbDirectory);
					});
				if (result != null)
					return result;

				if (fileNames.Length == 0)
					return new AccessPermissionsResult(AccessPermissionsResultStatus.CannotEnumerateFilesInDirectory, DataResources.AccessUtility_VerifyPermissions_GetFilesReturnedEmpty);
			}

			if (!File.Exists(mdbFileName))
				return new AccessPermissionsResult(AccessPermissionsResultStatus.FileDoesNotExist);

			{
				int bytesRead = -1;
				result = TryVerifyPermissionsStep(
					AccessPermissionsResultStatus.CannotReadFileRaw,
					() =>
					{
						const int ReadBufferSize = 1024;
						// Sharing ReadWrite and Delete lets the probe open a file that another
						// process already holds open; only the first 1 KB is read.
						using (FileStream fs = new FileStream(mdbFileName, FileMode.Open, FileSystemRights.Read, FileShare.ReadWrite | FileShare.Delete, 4096, FileOptions.None))
						{
							byte[] readBuffer = new byte[ReadBufferSize];
							bytesRead = fs.Read(readBuffer, 0, readBuffer.Length);
						}
					});

				if (result != null)
					return result;

				if (bytesRead == 0)
					return new AccessPermissionsResult(AccessPermissionsResultStatus.CannotReadFileRaw, DataResources.AccessUtility_VerifyPermissions_FileStreamReadReturnedZero);
			}

			// Writing the timestamp is the step that proves write access to the file itself.
			result = TryVerifyPermissionsStep(
				AccessPermissionsResultStatus.CannotSetLastWriteTime,
				() =>
				{
					File.SetLastWriteTimeUtc(mdbFileName, DateTime.UtcNow);
				});
			if (result != null)
				return result;

			result = TryVerifyPermissionsStep(
				AccessPermissionsResultStatus.OleDbConnectionFails,
				() =>
				{
					using (OleDbConnection conn = new OleDbConnection(connectionString))
					using (OleDbCommand cmd = conn.CreateCommand())
					{
						conn.Open();

						// Every row is read and discarded, so errors raised during execution or
						// reading also map to OleDbConnectionFails.
						cmd.CommandText = "SELECT * FROM MSysObjects";

						using (OleDbDataReader rdr = cmd.ExecuteReader())
						{
							while (rdr.Read())
							{
							}
						}
					}
				});

			if (result != null)
				return result;

			return new AccessPermissionsResult(AccessPermissionsResultStatus.Ok);
		}

		/// <summary>
		/// Returns null when the action completes, otherwise a result carrying failureStatus and
		/// the exception. Only the exception types listed here are converted; any other type
		/// propagates to the caller. OleDbException is caught through DbException.
		/// </summary>
		private static AccessPermissionsResult TryVerifyPermissionsStep(AccessPermissionsResultStatus failureStatus, Action action)
		{
			try
			{
				action();
				return null;
			}
			catch (ArgumentException ex)
			{
				return new AccessPermissionsResult(failureStatus, ex);
			}
			catch (NotSupportedException ex)
			{
				return new AccessPermissionsResult(failureStatus, ex);
			}
			catch (System.Security.SecurityException ex)
			{
				return new AccessPermissionsResult(failureStatus, ex);
			}
			catch (IOException ex)
			{
				return new AccessPermissionsResult(failureStatus, ex);
			}
			catch (UnauthorizedAccessException ex)
			{
				return new AccessPermissionsResult(failureStatus, ex);
			}
			catch (DbException ex)
			{
				return new AccessPermissionsResult(failureStatus, ex);
			}
			catch (InvalidOperationException ex)
			{
				return new AccessPermissionsResult(failureStatus, ex);
			}
		}

		/// <summary>
		/// Empty or malformed strings return a failure result without touching the database, but
		/// errors from opening the connection propagate as exceptions.
		/// </summary>
		public static async Task<DatabaseTestResult> TestDatabaseAsync(string connectionString, IReadOnlyList<string> requiredTableNames)
		{
			if (string.IsNullOrWhiteSpace(connectionString))
				return new DatabaseTestResult("Connection string is not set.");

			if (!ValidateConnectionString(connectionString))
				return new DatabaseTestResult("Connection string is invalid.");

			using (var conn = new OleDbConnection(connectionString))
			using (var cmd = conn.CreateCommand())
			{
				await conn.OpenAsync().ConfigureAwait(false);

				var r = TestDatabase(cmd, requiredTableNames);
				return r;
			}
		}

		private static DatabaseTestResult TestDatabase(OleDbCommand cmd, IReadOnlyList<string> requiredTableNames)
		{
			if (cmd == null) throw new ArgumentNullException("cmd");

			// Tables_Info lists tables of every type, system tables included, so a required name
			// matches whatever kind of table carries it.
			DataTable tablesInfo = cmd.Connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables_Info, _oleDbSchemaTableQueryRestrictions);

			// The set uses the default comparer, so required names must match the stored table
			// names in case exactly.
			var allTableNames = new HashSet<string>();
			foreach (DataRow row in tablesInfo.Rows)
			{
				string tableType = (string)row["TABLE_TYPE"];
				string tableName = (string)row["TABLE_NAME"];

				allTableNames.Add(tableName);
			}

			// An empty requiredTableNames passes. On failure the message lists every required
			// name, not only the missing ones.
			bool allTablesExist = requiredTableNames.All(tn => allTableNames.Contains(tn));
			if (allTablesExist)
				return DatabaseTestResult.Success;

			return new DatabaseTestResult(DataResources.Utility_Test_TablesDoNotExist.Fmt(LocalizationUtility.CommaList(requiredTableNames)));
		}

		/// <summary>
		/// Any exception, including one from a null or malformed path, becomes a null return, as
		/// does a file whose format or extension maps to no installed provider.
		/// </summary>
		public static async Task<string> CreateBestConnectionStringAsync(string accessFileName, string password)
		{
			try
			{
				FileInfo fi = new FileInfo(accessFileName);
				if (fi.Exists)
				{
					// An existing file is inspected for its actual format version; a missing file
					// falls back to a guess from its extension.
					string bestProviderName = await GetBestOleDbProviderNameFromFileOrNullAsync(fi)
						.ConfigureAwait(continueOnCapturedContext: false);
					if (bestProviderName != null)
						return CreateConnectionString(bestProviderName, fi, password);
				}
				else
				{
					string bestProviderName = GetBestOleDbProviderNameFromExtensionOrNull(fi);
					if (bestProviderName != null)
						return CreateConnectionString(bestProviderName, fi, password);
				}

				return null;
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static string CreateConnectionString(string provider, FileInfo accessDatabaseFile, string password)
		{
			if (string.IsNullOrWhiteSpace(provider))
				provider = GetBestOleDbProviderNameFromExtensionOrNull(accessDatabaseFile) ?? JET40;

			// A whitespace-only password counts as none. Otherwise the segment Jet OLEDB:Database
			// Password=…; is placed between Data Source and Persist Security Info, for example
			// Provider=Microsoft.ACE.OLEDB.12.0;Data Source=C:\db\a.accdb;Persist Security
			// Info=False; when no password is given.
			string passwordPortion = string.IsNullOrWhiteSpace(password) ? "" : "Jet OLEDB:Database Password=" + password + ";";

			// "Provider={0};Data Source={1};{2}Persist Security Info=False;"
			string connectionString = StringFormatExtensions.FmtInv(
				"Provider={0};Data Source={1};{2}Persist Security Info=False;",
				provider,
				accessDatabaseFile.FullName,
				passwordPortion);
			return connectionString;
		}

		public static bool ValidateConnectionString(string connectionString)
		{
			try
			{
				// A string the builder cannot parse throws, which is reported as false rather than
				// propagated.
				var csb = new OleDbConnectionStringBuilder(connectionString);
				//===========================================================================
				// Even the OleDbConnectionStringBuilder class will happily construct the dud:  "Provider=;"
				//===========================================================================
				return csb.Provider.IsSet() && csb.DataSource.IsSet();
			}
			catch
			{
				return false;
			}
		}

		private static string GetBestOleDbProviderNameFromExtensionOrNull(FileInfo accessDatabaseFile)
		{
			// The extension match ignores case; any extension other than .accdb or .mdb yields
			// null.
			if (".accdb".Equals(accessDatabaseFile.Extension, StringComparison.OrdinalIgnoreCase))
				return GetBestInstalledOleProviderOrNull(AccessFormatVersion.AceUnknown);
			else if (".mdb".Equals(accessDatabaseFile.Extension, StringComparison.OrdinalIgnoreCase))
				return GetBestInstalledOleProviderOrNull(AccessFormatVersion.JetUnknown);
			return null;
		}

		public static async Task<string> GetBestOleDbProviderNameFromFileOrNullAsync(FileInfo accessDatabaseFile)
		{
			if (accessDatabaseFile == null) throw new ArgumentNullException(nameof(accessDatabaseFile));

			var version = await AccessFileUtility.DetermineAccessDatabaseFormatAndVersionAsync(accessDatabaseFile)
				.ConfigureAwait(continueOnCapturedContext: false);

			return GetBestInstalledOleProviderOrNull(version);
		}

		// ProviderName:  "Microsoft.Jet.OLEDB.4.0"  or "Microsoft.ACE.OLEDB.12.0"  or. . . . ?
		//
		public static string GetBestInstalledOleProviderOrNull(AccessFormatVersion fileVersion)
		{
			// The cache is filled only while it is empty; if enumeration finds no providers it
			// stays empty and is re-queried on the next call.
			lock (_installedProvidersLock)
			{
				if (_installedProviders.Count == 0)
				{
					foreach (OleDbSource si in OleDbUtility.GetOleDbSources())
					{
						_installedProviders.Add(si.Name);
					}
				}
			}
			switch (fileVersion)
			{
				case AccessFormatVersion.JetUnknown:
					return GetPreferredInstalledProvider(_providersForJet40); // ".mdb"
				// Picks the name that sorts highest textually among installed ACE providers, for
				// example 16.0 over 12.0 when both are present; null when none is installed.
				case AccessFormatVersion.AceUnknown:
					// Probably a .accdb file, but cannot tell the DB-version (which should correspond to ACE-version). Use highest installed Ace OLEDB provider . . . .
					return _installedProviders
						.Where(p => p.StartsWith("Microsoft.ACE.OLEDB.", StringComparison.OrdinalIgnoreCase))
						.OrderByDescending(p => p)
						.FirstOrDefault();

				case AccessFormatVersion.Jet30:
					return GetPreferredInstalledProvider(_providersForJet30);
				case AccessFormatVersion.Jet40:
					return GetPreferredInstalledProvider(_providersForJet40);
				case AccessFormatVersion.Ace12:
					return GetPreferredInstalledProvider(_providersForAce12);
				case AccessFormatVersion.Ace14:
					return GetPreferredInstalledProvider(_providersForAce14);
				case AccessFormatVersion.Ace15:
					return GetPreferredInstalledProvider(_providersForAce15);
				case AccessFormatVersion.Ace16:
					return GetPreferredInstalledProvider(_providersForAce16);
				case AccessFormatVersion.InvalidOrUnknown:
				default:
					return null;
			}
		}

		/// <summary>
		/// The cache's case-insensitive comparer lets listed names match whatever casing the
		/// provider enumeration returned.
		/// </summary>
		private static string GetPreferredInstalledProvider(IReadOnlyList<string> preferredProviders)
		{
			foreach (var preferredName in preferredProviders)
			{
				if (_installedProviders.Contains(preferredName))
					return preferredName;
			}
			return null;
		}

		private static readonly object _installedProvidersLock = new object();
		private static readonly HashSet<string> _installedProviders = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// On success the caller owns the open connection and must dispose it. Only an
		/// OleDbException is wrapped; cancellation and other exceptions propagate unchanged.
		/// </summary>
		public static async Task<OleDbConnection> ConnectAsync(string connectionString, System.Threading.CancellationToken cancellationToken)
		{
			try
			{
				var conn = new OleDbConnection(connectionString);

				await conn.OpenAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

				return conn;
			}
			catch (OleDbException ex)
			{
				// The permission check runs synchronously and may update the file's last-write
				// time before the exception is thrown.
				AccessPermissionsResult permissions = VerifyPermissions(connectionString);

				var sb = new StringBuilder();

				// The string includes the account name and whether the process is interactive,
				// alongside the permission status.
				sb.AppendFormat(CultureInfo.CurrentCulture,
					"OleDbConnection.Open failed. Connection string: \"{0}\". Permission test result: {1}. Username: {2}\\{3} (UserInteractive: {4}).",
					RedactPassword(connectionString),
					permissions.Status,
					Environment.UserDomainName,
					Environment.UserName,
					Environment.UserInteractive);

				if (permissions.Message != null)
					sb.AppendFormat(CultureInfo.CurrentCulture, " Message: \"{0}\".", permissions.Message);

				sb.AppendLine();

				if (permissions.Exception != null)
				{
					sb.AppendLine("Permission test exception: ");
					permissions.Exception.WriteTo(sb);
					sb.AppendLine();
				}

				string message = sb.ToString();
				// The original OleDbException is kept as the inner exception.
				throw new OleDbConnectionException(message, ex);
			}
		}

		private static string RedactPassword(string connectionString)
		{
			try
			{
				// Key lookup in the builder ignores case; the returned string is the builder's own
				// rebuilt form, so it can differ in layout from the input.
				var csb = new OleDbConnectionStringBuilder(connectionString);
				if (csb.ContainsKey("Jet OLEDB:Database Password"))
					csb["Jet OLEDB:Database Password"] = "*****";
				return csb.ConnectionString;
			}
			catch (ArgumentException)
			{
				return "(unreadable connection string)";
			}
		}
	}
}
