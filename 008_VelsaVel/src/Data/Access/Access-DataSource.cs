/*
 * Holds an MS Access connection-string whose Provider and Data Source were checked at
 * construction, and leaves the Access-specific members to subclasses. SimpleAccessDataSource fills
 * in two of them. Its database test opens the connection and checks that every required table
 * exists. Its configuration defaults come synchronously from a single prototype configuration.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Config;

namespace VelsaVel.Data.Access;

/// <summary>Common base of data-sources that connect to MS Access databases.</summary>
public abstract class AccessDataSource : IDataSource
{
	protected AccessDataSource(String connectionString)
	{
		// A string that parses but whose Provider or Data Source fails the checks in
		// ValidateConnectionString is rejected here, so every instance holds a string that passed
		// those OLE-DB checks.
		if (!OleDbAccessUtility.ValidateConnectionString(connectionString))
		{
			throw new ArgumentException("Connection-string is invalid.", nameof(connectionString));
		}

		this.ConnectionString = connectionString;
	}

	public String  ConnectionString { get; }

	public DatabaseType DatabaseType => DatabaseType.Access;

	/// <summary>
	/// Both return null here; subclasses that support multiple shops or SignalR request options
	/// override them.
	/// </summary>
	public virtual IMultipleShopDataSource?                      Shops                    => null;
	public virtual IDataSourceSignalRHttpRequestOptions?         SignalRHttpRequestOptions => null;

	/// <summary>The display name for this data-source, e.g. "MS Jet".</summary>
	public abstract String Name { get; }

	/// <summary>Should include the name, and the host name.</summary>
	public abstract String WindowTitleName { get; }

	public abstract TargetSystem TargetSystem { get; }

	/// <summary>Must not be null.</summary>
	public abstract IRepairOrdersDataSource RepairOrders { get; }
	
	public abstract Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken);

	public abstract Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(Int64 token, Boolean networkDiscovery, CancellationToken cancellationToken);
}

public abstract class SimpleAccessDataSource : AccessDataSource
{
	protected SimpleAccessDataSource(
		String                                    connectionString,
		IReadOnlyList<String>                     requiredTables,
		DataSourceDefaultConfig prototypeConfiguration
		)
		: base(connectionString)
	{
		this.RequiredTables         = requiredTables         ?? throw new ArgumentNullException(nameof(requiredTables));
		this.PrototypeConfiguration = prototypeConfiguration ?? throw new ArgumentNullException(nameof(prototypeConfiguration));
	}

	/// <summary>
	/// Sealed so every simple data-source tests the same way: the fixed RequiredTables list goes to
	/// OleDbAccessUtility, which opens the connection first. A failure to open surfaces as an
	/// exception rather than as a failed DatabaseTestResult.
	/// </summary>
	public sealed override async Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken)
	{
		IReadOnlyList<String> tables = this.RequiredTables;
		return await OleDbAccessUtility.TestDatabaseAsync(this.ConnectionString, tables, cancellationToken).ConfigureAwait(false);
	}

	protected IReadOnlyList<String> RequiredTables { get; }

	/// <summary>
	/// All three arguments are ignored. The result is built synchronously and wrapped in a
	/// completed task, so overriding GetConfigDefaults changes this asynchronous path too.
	/// </summary>
	public override Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(Int64 token, Boolean networkDiscovery, CancellationToken cancellationToken)
	{
		return Task.FromResult(this.GetConfigDefaults());
	}

	public virtual IReadOnlyList<DataSourceDefaultConfig> GetConfigDefaults() => DataSourceUtility.CreateDefaultConfigResult(this.PrototypeConfiguration);

	protected DataSourceDefaultConfig PrototypeConfiguration { get; }
}
