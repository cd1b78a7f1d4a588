/*
 * Sorts MS Access connection-strings into OLE-DB or ODBC by looking for "Provider=", "Driver=" or
 * "DSN=", then opens, probes and reads through whichever API matched.
 * HybridAccessUtility.VerifyPermissions diagnoses access to the database file by running a fixed
 * sequence of steps and stopping at the first failure. The last step is a connection attempt
 * supplied by OdbcAccessUtility or OleDbAccessUtility. OleDbAccessUtility also chooses an
 * installed OLE-DB provider from the file's format or extension and builds connection-strings. It
 * caches the installed provider names in a static set filled on first use. When an OLE-DB open
 * fails, its ConnectAsync runs the permission diagnosis and wraps the result, with passwords
 * redacted, in an OleDbConnectionException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

using OneOf;
using OneOf.Types;

namespace VelsaVel.Data.Access;

using Meldanor.Utility;

#pragma warning disable CA1054 // Uri parameters should not be strings

/// <summary>Utilities for working with MS Access databases with <see cref="OleDbConnection"/> and <see cref="OdbcConnection"/>.</summary>
public static class HybridAccessUtility
{
	/// <summary>
	/// Shared by the three detectors below. Matching is case-insensitive, so "provider =" and
	/// "PROVIDER=" are both recognised.
	/// </summary>
	private const RegexOptions _opts = RegexOptions.IgnoreCase | RegexOptions.Compiled;

	/// <summary>
	/// The \b word boundary keeps keys such as "MyProvider=" from matching. Whitespace is allowed
	/// before the equals sign.
	/// </summary>
	private static readonly Regex _oleDbProvider = new(@"\bProvider\s*\=", _opts);
	private static readonly Regex _odbcDriver = new(@"\bDriver\s*\=", _opts);
	private static readonly Regex _dsn = new(@"\bDSN\s*\=", _opts);

	/// <summary>This does not check the contents of the connection-string.</summary>
	public static OneOf<string, OleDbConnectionStringBuilder, OdbcConnectionStringBuilder> TryDetectDbApiOrErrorMessage([AllowNull] String connectionString)
	{
		if (string.IsNullOrWhiteSpace(connectionString))
		{
			return "Connection-string is empty.";
		}

		Boolean m1 = _oleDbProvider.IsMatch(connectionString);
		Boolean m2 = _odbcDriver.IsMatch(connectionString);
		Boolean m3 = _dsn.IsMatch(connectionString);

		// Only the presence of the keys decides the API. For example,
		// "Provider=Microsoft.ACE.OLEDB.16.0;Data Source=C:\db.accdb" matches only m1 and is
		// parsed as OLE-DB, while "DSN=Shop" matches only m3 and is parsed as ODBC.
		if (m1 && !m2)
		{
			try
			{
				return new OleDbConnectionStringBuilder(connectionString);
			}
			catch (ArgumentException ex)
			{
				// A parse failure is returned as a message instead of thrown, so callers handle it
				// like any other detection error.
				return "Detected OLE-DB, but could not parse connection-string: " + ex.Message;
			}
		}
		else if (!m1 && (m2 || m3))
		{
			try
			{
				return new OdbcConnectionStringBuilder(connectionString);
			}
			catch (ArgumentException ex)
			{
				return "Detected ODBC, but could not parse connection-string: " + ex.Message;
			}
		}
		else if (m1 && m2)
		{
			// Reached when both "Provider=" and "Driver=" are present.
			return "MS Access connection-string cannot specify both OLE-DB and DSN parameters simultaneously (Detected OLE-DB \"Provider=\" and ODBC \"Driver=\" or \"DSN=\" parameters)";
		}
		else
		{
			// Reached when none of the three keys appears, e.g. "Data Source=C:\db.mdb" on its
			// own.
			return "Invalid connection string: could not detect either OLE-DB or ODBC";
		}
	}

	/// <summary>Tries to detect if <paramref name="connectionString"/> is either OLE-DB or ODBC.  Returns <see cref="None"/> if <paramref name="connectionString"/> cannot be parsed as either OLE-DB or ODBC.  This does not check the contents of the connection-string.</summary>
	public static OneOf<None, OleDbConnectionStringBuilder, OdbcConnectionStringBuilder> TryDetectDbApi([AllowNull] String connectionString)
	{
		OneOf<String, OleDbConnectionStringBuilder, OdbcConnectionStringBuilder> errorOrDetect = TryDetectDbApiOrErrorMessage(connectionString);
		// Any error message is discarded, so a blank, ambiguous or unparseable string all collapse
		// to None.
		if (errorOrDetect.TryPickT0(out _, out OneOf<OleDbConnectionStringBuilder, OdbcConnectionStringBuilder> detect))
		{
			return new None();
		}
		else
		{
			// Re-wraps the two-way result into the three-way type with None in first place.
			return detect.Match<OneOf<None, OleDbConnectionStringBuilder, OdbcConnectionStringBuilder>>(oleDb => oleDb, odbc => odbc);
		}
	}

	/// <summary>
	/// Runs the checks in order: parse the path, list its directory, check the file exists, read
	/// raw bytes, touch the write time, then connect. The first failure is returned, so the status
	/// names the earliest layer that failed, and later steps can assume that the earlier ones
	/// passed.
	/// </summary>
	internal static AccessPermissionsResult VerifyPermissions(String connectionString, Func<String, AccessPermissionsResult> doTryVerifyConnection)
	{
		if (connectionString is null) throw new ArgumentNullException(nameof(connectionString));

		if (String.IsNullOrWhiteSpace(connectionString))
		{
			return AccessPermissionsResult.InvalidConnectionString;
		}

		// e.g. '...; Data Source=C:\blahblah\db.mdb; ...'
		String? mdbFileName = connectionString.GetSubstringBetween("Data Source=", ";", StringComparison.OrdinalIgnoreCase);
		// Without a Data Source value none of the file-system checks can run.
		if (String.IsNullOrWhiteSpace(mdbFileName))
		{
			return AccessPermissionsResult.InvalidConnectionString;
		}

		// Enumerate the directory before checking if the file exists (so we can differentiate between the different reasons for why would "File.Exists(mdbFile)" could return false)
		String[]? fileNames = null;
		// This is null for a root path and empty for a bare file name. Directory.GetFiles then
		// throws ArgumentException or ArgumentNullException, which the step turns into
		// CannotEnumerateFilesInDirectory.
		String? mdbDirectory = Path.GetDirectoryName(mdbFileName);

		AccessPermissionsResult? outcome;
		{
			outcome = TryVerifyPermissionsStep(AccessPermissionsResultStatus.CannotEnumerateFilesInDirectory, () => fileNames = Directory.GetFiles(mdbDirectory));
			if (outcome != null) return outcome;

			// An empty listing means the file cannot be in that directory, so it is reported as an
			// enumeration problem with its own message instead of FileDoesNotExist.
			if (fileNames!.Length == 0) return new AccessPermissionsResult(AccessPermissionsResultStatus.CannotEnumerateFilesInDirectory, DataResources.AccessUtility_VerifyPermissions_GetFilesReturnedEmpty);
		}

		if (!File.Exists(mdbFileName)) return new AccessPermissionsResult(AccessPermissionsResultStatus.FileDoesNotExist);

		{
			// -1 stays if the lambda never runs to completion; the outcome check below returns
			// first in that case.
			Int32 readResult = -1;
			outcome = TryVerifyPermissionsStep(AccessPermissionsResultStatus.CannotReadFileRaw, () =>
			{
				// Sharing ReadWrite and Delete lets the open succeed while another process has the
				// database open for writing, so a lock held by Access itself is not mistaken for a
				// permission problem.
				using (FileStream fs = new FileStream(mdbFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
				{
					Byte[] buf = new Byte[1024];
					readResult = fs.Read(buf, 0, buf.Length);
				}
			});

			if (outcome != null) return outcome;

			// Zero bytes read from the start of the file means the file is empty.
			if (readResult == 0)
			{
				return new AccessPermissionsResult(AccessPermissionsResultStatus.CannotReadFileRaw, DataResources.AccessUtility_VerifyPermissions_FileStreamReadReturnedZero);
			}
		}

		// Setting the write time proves write access without changing the contents, but it does
		// update the file's timestamp each time the check runs.
		outcome = TryVerifyPermissionsStep(AccessPermissionsResultStatus.CannotSetLastWriteTime, () => File.SetLastWriteTimeUtc(mdbFileName, DateTime.UtcNow));
		if (outcome != null) return outcome;

		// The provider-specific attempt returns null on success, which becomes Ok.
		return doTryVerifyConnection(connectionString) ?? new AccessPermissionsResult(AccessPermissionsResultStatus.Ok);
	}

	/// <summary>
	/// Returns null when the action completes. Each listed exception type becomes a result carrying
	/// failureStatus and the exception, and any other type propagates. ArgumentNullException is
	/// caught by the ArgumentException clause. OleDbException and OdbcException are caught as
	/// DbException.
	/// </summary>
	public static AccessPermissionsResult? TryVerifyPermissionsStep(AccessPermissionsResultStatus failureStatus, Action action)
	{
		if (action is null) throw new ArgumentNullException(nameof(action));

		try
		{
			action();
			return null;
		}
		catch (ArgumentException argEx)
		{
			return new AccessPermissionsResult(failureStatus, argEx);
		}
		catch (NotSupportedException notSup)
		{
			return new AccessPermissionsResult(failureStatus, notSup);
		}
		catch (SecurityException secEx)
		{
			return new AccessPermissionsResult(failureStatus, secEx);
		}
		catch (IOException ioEx)
		{
			return new AccessPermissionsResult(failureStatus, ioEx);
		}
		catch (UnauthorizedAccessException auth)
		{
			return new AccessPermissionsResult(failureStatus, auth);
		}
		catch (DbException dbEx)
		{
			return new AccessPermissionsResult(failureStatus, dbEx);
		}
		catch (InvalidOperationException invEx)
		{
			return new AccessPermissionsResult(failureStatus, invEx);
		}
	}

	/// <summary>Detects the type of connection-string (odbc or oledb) returns the new <see cref="DbConnection"/> instance.</summary>
	public static async Task<DbConnection> ConnectAsync(String connectionString, CancellationToken cancellationToken)
	{
		// An undetectable or unparseable string throws InvalidOperationException here, before any
		// connection object exists.
		DbConnection conn = CreateDbConnection(connectionString);

		try
		{
			await conn.OpenAsync(cancellationToken).ConfigureAwait(false);

			return conn;
		}
		catch (DbException)
		{
			// Disposed only for DbException so a failed open does not leak the connection. On
			// success the caller owns the open connection and must dispose it.
			conn.Dispose();
			throw;
		}
	}

	public static DbConnection CreateDbConnection(String connectionString)
	{
		OneOf<String, OleDbConnectionStringBuilder, OdbcConnectionStringBuilder> errorOrDetect = TryDetectDbApiOrErrorMessage(connectionString);
		if (errorOrDetect.TryPickT0(out String? error, out OneOf<OleDbConnectionStringBuilder, OdbcConnectionStringBuilder> detect))
		{
			throw new InvalidOperationException(error);
		}

		// The original string is passed on, not the builder's normalised form. The builder only
		// chose the connection type.
		return detect.TryPickT0(out _, out _) ? new OleDbConnection(connectionString) : (DbConnection)new OdbcConnection(connectionString);
	}

	/// <summary>
	/// The parameter name is empty because both OLE-DB and ODBC bind parameters by position to "?"
	/// placeholders. Calls must therefore follow the order of the placeholders in CommandText. Size
	/// is the declared maximum length.
	/// </summary>
	public static void AddWCharParameter(this DbCommand cmd, String paramName, Int32 size, String value)
	{
		if (cmd is null) throw new ArgumentNullException(nameof(cmd));
		if (paramName is null) throw new ArgumentNullException(nameof(paramName));

		if (cmd is OleDbCommand ole)
		{
			ole.Parameters.Add("", OleDbType.WChar, size).Value = value;
		}
		else if (cmd is OdbcCommand odbc)
		{
			odbc.Parameters.Add("", OdbcType.NVarChar, size).Value = value;
		}
		else
		{
			throw new ArgumentException("Unsupported DbCommand type: " + cmd.GetType().FullName);
		}
	}

	public static async Task<List<T>> OleDbReadListAsync<T>(this DbCommand cmd, Func<OleDbDataReader, T> reader, CancellationToken cancellationToken)
	{
		if (cmd is null) throw new ArgumentNullException(nameof(cmd));

		// Only OLE-DB commands are accepted, because the reader delegate takes an OleDbDataReader.
		// Any other command type throws ArgumentException.
		return cmd is OleDbCommand ole
			? await ole.ReadListAsync(reader, cancellationToken).ConfigureAwait(false)
			: throw new ArgumentException("Expected DbCommand to be OleDbCommand, but encountered \"" + cmd.GetType().FullName + "\".");
	}

	public static async Task<List<T>> CommonReadListAsync<T>(this DbCommand cmd, Func<DbDataReader, T> reader, CancellationToken cancellationToken)
	{
		if (cmd is null) throw new ArgumentNullException(nameof(cmd));

		// Unlike OleDbReadListAsync, this accepts both command types, because the delegate only
		// needs a DbDataReader. Other types throw InvalidOperationException.
		return cmd switch
		{
			OleDbCommand ole => await ole.ReadListAsync(reader, cancellationToken).ConfigureAwait(false),
			OdbcCommand  odb => await odb.ReadListAsync(reader, cancellationToken).ConfigureAwait(false),
			_                => throw new InvalidOperationException("Unsupported DbCommand subclass: " + cmd.GetType().FullName),
		};
	}
}

#region MS-Access-specific extensions

public static class OdbcAccessUtility
{
	public static AccessPermissionsResult VerifyPermissions(String connectionString)
	{
		// Runs the shared file checks, then an ODBC connection attempt as the final step.
		return HybridAccessUtility.VerifyPermissions(connectionString, TryDoConnectAttempt);
	}

	private static AccessPermissionsResult? TryDoConnectAttempt(String connectionString)
	{
		// Any failure while opening, querying or reading is reported as OdbcConnectionFails.
		return HybridAccessUtility.TryVerifyPermissionsStep(AccessPermissionsResultStatus.OdbcConnectionFails, delegate
		{
			using (OdbcConnection conn = new OdbcConnection(connectionString))
			using (OdbcCommand cmd = conn.CreateCommand())
			{
				conn.Open();

				cmd.CommandText = "SELECT * FROM MSysObjects";

				using (OdbcDataReader rdr = cmd.ExecuteReader())
				{
					// Every row is read so that failures that only appear while streaming results
					// are caught as well.
					while (rdr.Read()) { }
				}
			}
		});
	}
}

public static class OleDbAccessUtility
{
	// see: https://www.microsoft.com/en-us/download/confirmation.aspx?id=13255
	// see: http://www.microsoft.com/en-us/download/confirmation.aspx?id=23734

	private const String JET30 = "Microsoft.Jet.OLEDB.3.0";
	private const String JET40 = "Microsoft.Jet.OLEDB.4.0";

	// AceOLEDB 12.0: 2007 era
	// AceOLEDB 14.0: 2010 era
	// AceOLEDB 15.0: 2013 era
	// AceOLEDB 16.0: 2016 era
	// AceOLEDB 16.0 works for accdb 2007-era onwards, as well as mdb - but the 32-bit version is needed for 32-bit apps.

	private const String ACE12 = "Microsoft.ACE.OLEDB.12.0";
	private const String ACE14 = "Microsoft.ACE.OLEDB.14.0";
	private const String ACE15 = "Microsoft.ACE.OLEDB.15.0";
	private const String ACE16 = "Microsoft.ACE.OLEDB.16.0";

	/// <summary>
	/// Four null restrictions, one per Tables_Info restriction column, leave the schema query
	/// unfiltered so every table is returned.
	/// </summary>
	private static readonly Object?[] _oleDbSchemaTableQueryRestrictions = new Object[4];
	/// <summary>
	/// Each list is in preference order, and the first installed entry wins. For a Jet 4.0 file
	/// JET40 is chosen ahead of any ACE provider. For an Ace14 file the order is ACE16, ACE15, then
	/// ACE14.
	/// </summary>
	private static readonly IReadOnlyList<String> _providersForJet30 = new[] { JET40, JET30, ACE14 };
	private static readonly IReadOnlyList<String> _providersForJet40 = new[] { JET40, ACE12, ACE14, ACE15, ACE16 };

	private static readonly IReadOnlyList<String> _providersForAce12 = new[] { ACE16, ACE15, ACE14, ACE12 };
	private static readonly IReadOnlyList<String> _providersForAce14 = new[] { ACE16, ACE15, ACE14 };
	private static readonly IReadOnlyList<String> _providersForAce15 = new[] { ACE16, ACE15 };
	private static readonly IReadOnlyList<String> _providersForAce16 = new[] { ACE16 };

	private static readonly Object _installedProvidersLock = new Object();
	/// <summary>
	/// Case-insensitive cache of installed provider names, guarded by the lock above. When no
	/// providers are installed it stays empty and is enumerated again on each call.
	/// </summary>
	private static readonly HashSet<String> _installedProviders = new HashSet<String>(StringComparer.OrdinalIgnoreCase);

	public static AccessPermissionsResult VerifyPermissions(String connectionString)
	{
		return HybridAccessUtility.VerifyPermissions(connectionString, TryDoConnectAttempt);
	}

	private static AccessPermissionsResult? TryDoConnectAttempt(String connectionString)
	{
		// Same probe as the ODBC version, but through OLE-DB; failures report
		// OleDbConnectionFails.
		return HybridAccessUtility.TryVerifyPermissionsStep(AccessPermissionsResultStatus.OleDbConnectionFails, delegate
		{
			using (OleDbConnection conn = new OleDbConnection(connectionString))
			using (OleDbCommand cmd = conn.CreateCommand())
			{
				conn.Open();

				cmd.CommandText = "SELECT * FROM MSysObjects";

				using (OleDbDataReader rdr = cmd.ExecuteReader())
				{
					while (rdr.Read()) { }
				}
			}
		});
	}

	/// <summary>
	/// Blank and invalid strings come back as failed results, but errors while opening the
	/// connection propagate as exceptions.
	/// </summary>
	public static async Task<DatabaseTestResult> TestDatabaseAsync(
		[AllowNull] String connectionString,
		IReadOnlyList<String> requiredTableNames,
		CancellationToken cancellationToken)
	{
		if (String.IsNullOrWhiteSpace(connectionString))
		{
			return new DatabaseTestResult("Connection string is not set.");
		}

		if (!ValidateConnectionString(connectionString))
		{
			return new DatabaseTestResult("Connection string is invalid.");
		}

		using (OleDbConnection conn = new OleDbConnection(connectionString))
		using (OleDbCommand cmd = conn.CreateCommand())
		{
			await conn.OpenAsync(cancellationToken).ConfigureAwait(false);

			return TestDatabase(cmd, requiredTableNames);
		}
	}

	private static DatabaseTestResult TestDatabase(OleDbCommand cmd, IReadOnlyList<String> requiredTableNames)
	{
		if (cmd is null)
		{
			throw new ArgumentNullException(nameof(cmd));
		}

		if (cmd.Connection is null)
		{
			throw new ArgumentException($"{nameof(OleDbCommand)}.{nameof(OleDbCommand.Connection)} is null", nameof(cmd));
		}

		// The connection must already be open; TestDatabaseAsync opens it before calling here.
		DataTable? schema = cmd.Connection.GetOleDbSchemaTable(
			OleDbSchemaGuid.Tables_Info,
			_oleDbSchemaTableQueryRestrictions);
		if (schema is null)
		{
			throw new InvalidOperationException("OLE-DB Schema Table is null.");
		}

		// The default comparer is case-sensitive, so "Orders" does not satisfy a required
		// "ORDERS".
		HashSet<String> allTableNames = new HashSet<String>();

		foreach (DataRow row in schema.Rows.Cast<DataRow>())
		{
			// TABLE_TYPE is only read for its cast. A DBNull in either column throws
			// InvalidCastException.
			_ = (String)row["TABLE_TYPE"];
			String name = (String)row["TABLE_NAME"];

			allTableNames.Add(name);
		}

		// if ALL of the tables in requiredTableNames are in allTableNames, then return DatabaseTestResult.Success; else return a new DatabaseTestResult with a message.
		if (requiredTableNames.All(tn => allTableNames.Contains(tn)))
		{
			return DatabaseTestResult.Success;
		}
		else
		{
			// The message lists every required table, not only the missing ones.
			return new DatabaseTestResult(DataResources.Utility_Test_TablesDoNotExist.Fmt(LocalizationUtility.CommaList(requiredTableNames)));
		}
	}

	/// <summary>
	/// An existing file is examined by content; a missing one falls back to its extension. If the
	/// content check finds no provider, the extension is not tried. Null means no provider fits or
	/// one of the caught exceptions occurred.
	/// </summary>
	public static async Task<String?> CreateBestConnectionStringAsync(
		String accessFileName,
		String? password)
	{
		try
		{
			FileInfo fi = new FileInfo(accessFileName);
			if (fi.Exists)
			{
				String? provider = await GetBestOleDbProviderNameFromFileOrNullAsync(fi).ConfigureAwait(false);
				if (provider is not null)
				{
					return CreateConnectionString(provider, fi, password);
				}
			}
			else
			{
				String? provider = GetBestOleDbProviderNameFromExtensionOrNull(fi);
				if (provider is not null)
				{
					return CreateConnectionString(provider, fi, password);
				}
			}

			return null;
		}
		catch (ArgumentException)
		{
			return null;
		}
		catch (KeyNotFoundException)
		{
			return null;
		}
		catch (SecurityException)
		{
			return null;
		}
		catch (UnauthorizedAccessException)
		{
			return null;
		}
		catch (IOException)
		{
			return null;
		}
	}

	public static String CreateConnectionString(
		String? provider,
		FileInfo accessDatabaseFile,
		String? password)
	{
		if (accessDatabaseFile is null)
		{
			throw new ArgumentNullException(nameof(accessDatabaseFile));
		}

		if (String.IsNullOrWhiteSpace(provider))
		{
			// With no provider given, the extension decides, and JET40 is the fallback. For
			// example, a null provider with "C:\x.txt" yields JET40 because ".txt" matches neither
			// extension.
			provider = GetBestOleDbProviderNameFromExtensionOrNull(accessDatabaseFile) ?? JET40;
		}

		OleDbConnectionStringBuilder csb = new OleDbConnectionStringBuilder
		{
			Provider   = provider,
			DataSource = accessDatabaseFile.FullName,
		};

		if (!String.IsNullOrWhiteSpace(password))
		{
			// This is the key OLE-DB Access providers read for a database password. It is set only
			// when a password is given.
			csb["Jet OLEDB:Database Password"] = password;
		}

		// Keeps the password out of the ConnectionString of a connection once it has been opened.
		csb.PersistSecurityInfo = false;

		return csb.ConnectionString;
	}

	public static Boolean ValidateConnectionString(String connectionString)
	{
		try
		{
			OleDbConnectionStringBuilder sb = new OleDbConnectionStringBuilder(connectionString);
			// Parsing alone is not enough; both a Provider and a Data Source must also be set.
			return sb.Provider.IsSet() && sb.DataSource.IsSet();
		}
		catch (ArgumentException)
		{
			return false;
		}
		catch (KeyNotFoundException)
		{
			return false;
		}
	}

	/// <summary>Based on the file extension (<c>.accdb</c> or <c>.mdb</c>) returns the best installed provider for that kind of database, and <see langword="null"/> for any other extension or if no suitable provider is installed.</summary>
	private static String? GetBestOleDbProviderNameFromExtensionOrNull(FileInfo accessDatabaseFile)
	{
		if (".accdb".EqualsIns(accessDatabaseFile.Extension))
		{
			return GetBestInstalledOleProviderOrNull(AccessFormatVersion.AceUnknown);
		}
		else if (".mdb".EqualsIns(accessDatabaseFile.Extension))
		{
			return GetBestInstalledOleProviderOrNull(AccessFormatVersion.JetUnknown);
		}
		else
		{
			return null;
		}
	}

	/// <summary>Determines the database format from the file's contents and returns the best installed provider for it, or <see langword="null"/> if none is suitable.</summary>
	public static async Task<String?> GetBestOleDbProviderNameFromFileOrNullAsync(FileInfo accessDatabaseFile)
	{
		if (accessDatabaseFile is null)
		{
			throw new ArgumentNullException(nameof(accessDatabaseFile));
		}

		// The format comes from the file's contents, so the result can differ from what the
		// extension suggests.
		AccessFormatVersion kind = await AccessFileUtility.DetermineAccessDatabaseFormatAndVersionAsync(accessDatabaseFile).ConfigureAwait(false);

		return GetBestInstalledOleProviderOrNull(kind);
	}

	/// <summary>
	/// Returns the first supported provider for the given version that is installed on the machine according to <c>OleDbUtility.GetOleDbSources()</c>.<br />
	/// If no appropriate provider can be found or no provider can be used for the given <see cref="AccessFormatVersion"/> then this method returns <see langword="null"/>.
	/// </summary>
	/// <remarks>(See: https://docs.microsoft.com/en-us/office/client-developer/access/desktop-database-reference/ace-and-jet-and-windows-versions )</remarks>
	public static String? GetBestInstalledOleProviderOrNull(AccessFormatVersion fileVersion)
	{
		// NOTE: No desktop versions of Microsoft Access use any Jet database format prior to Jet 3.0, so it isn't relevant anymore.
		// We need to check what providers are installed at runtime...

		// See: https://en.wikipedia.org/wiki/Microsoft_Access#Microsoft_Access_2013

		lock (_installedProvidersLock)
		{
			// Filled once under the lock; later calls read the cached names.
			if (_installedProviders.Count == 0)
			{
				foreach (OleDbSource provider in OleDbUtility.GetOleDbSources())
				{
					_installedProviders.Add(provider.Name);
				}
			}
		}

		switch (fileVersion)
		{
			case AccessFormatVersion.JetUnknown:
				// If it's a non-ACE-era database then just assume jet40.
				// "JetUnknown" as opposed to merely "Jet" is used because determining if an MDB file has a Jet3 format is too much effort: (and also see: https://docs.microsoft.com/en-us/biztalk/technical-guides/jet-and-windows-versions )
				return GetPreferredInstalledProvider(_providersForJet40);
			case AccessFormatVersion.AceUnknown:
				// Takes the highest installed ACE provider by descending string order. For
				// example, with ACE.OLEDB.12.0 and ACE.OLEDB.16.0 installed, "16.0" sorts first.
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
				return null;
			default:
				// Any enum value without a case throws rather than returning null silently.
				throw ExhaustiveMatching.ExhaustiveMatch.Failed(fileVersion);
		}
	}

	/// <summary>
	/// Walks the list in its own order, so list order, not installation order, sets priority.
	/// </summary>
	private static String? GetPreferredInstalledProvider(IReadOnlyList<String> preferredProviders)
	{
		foreach (String pp in preferredProviders)
		{
			if (_installedProviders.Contains(pp))
			{
				return pp;
			}
		}

		return null;
	}

	public static async Task<OleDbConnection> ConnectAsync(String connectionString, CancellationToken cancellationToken)
	{
		try
		{
			OleDbConnection conn = new OleDbConnection(connectionString);

			await conn.OpenAsync(cancellationToken).ConfigureAwait(false);

			return conn;
		}
		catch (OleDbException olex)
		{
			// The full permission diagnosis runs synchronously, including touching the file's
			// write time, before the exception is rethrown.
			AccessPermissionsResult result = VerifyPermissions(connectionString);

			StringBuilder sb = new StringBuilder();
			// The connection-string is logged only after passwords are redacted. The Windows
			// identity and whether the process is interactive are included because file
			// permissions depend on the account.
			sb.AppendFormat(
				CultureInfo2.InvariantCultureWithIso8601,
				"OleDbConnection.Open failed. Connection string: \"{0}\". Permission test result: {1}. Username: {2}\\{3} (UserInteractive: {4}).",
				RedactPasswords(connectionString),
				result.Status,
				Environment.UserDomainName,
				Environment.UserName,
				Environment.UserInteractive
			);

			if (result.Message is not null)
			{
				sb.AppendFormat(CultureInfo2.InvariantCultureWithIso8601, " Message: \"{0}\".", result.Message);
			}

			sb.AppendLine();

			if (result.Exception is not null)
			{
				sb.AppendLine("Permission test exception: ");
				result.Exception.WriteTo(sb, CultureInfo2.InvariantCultureWithIso8601);
				sb.AppendLine();
			}

			// The OleDbException becomes the inner exception, and its ErrorCode is copied through
			// the internal constructor.
			throw new OleDbConnectionException(sb.ToString(), olex);
		}
	}

	private static String RedactPasswords(String connectionString)
	{
		try
		{
			OleDbConnectionStringBuilder csb = new OleDbConnectionStringBuilder(connectionString);
			// Copied to a list first because assigning through the indexer while enumerating Keys
			// would change the collection during iteration.
			foreach (String key in csb.Keys.Cast<String>().ToList())
			{
				// Catches any key that contains "Password", such as "Jet OLEDB:Database Password",
				// as well as a key that is exactly "Pwd".
				if (key.IndexOf("Password", StringComparison.OrdinalIgnoreCase) >= 0 || key.Equals("Pwd", StringComparison.OrdinalIgnoreCase))
				{
					csb[key] = "*****";
				}
			}

			return csb.ConnectionString;
		}
		catch (ArgumentException)
		{
			// A string that cannot be parsed is replaced entirely, so it is never logged raw.
			return "(unparseable connection-string)";
		}
	}
}

#endregion

/// <summary>Represents an error that occurred when an <see cref="OleDbConnection"/> fails to connect.</summary>
[Serializable]
public class OleDbConnectionException : DbException
{
	public OleDbConnectionException() { }
	public OleDbConnectionException(String message) : base(message) { }
	public OleDbConnectionException(String message, Exception inner) : base(message, inner) { }
	/// <summary>
	/// Restores the ErrorCode that GetObjectData stored under the same name.
	/// </summary>
	protected OleDbConnectionException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
		this.ErrorCode = info.GetInt32(nameof(this.ErrorCode));
	}

	internal OleDbConnectionException(String message, OleDbException ex) : base(message, ex)
	{
		if (ex is null) throw new ArgumentNullException(nameof(ex));

		this.ErrorCode = ex.ErrorCode;
	}

	/// <summary>
	/// Overrides the inherited error code with the stored one; it is 0 when one of the public
	/// constructors was used.
	/// </summary>
	public override Int32 ErrorCode { get; }

	public override void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		if (info == null)
		{
			throw new ArgumentNullException(nameof(info));
		}

		// Written before the base data so the serialization constructor can read it back by name.
		info.AddValue(nameof(this.ErrorCode), this.ErrorCode);

		base.GetObjectData(info, context);
	}
}
