/*
 * Stands in as the data source when the configured target system cannot be served. It reports a
 * no-database identity and returns itself as its own repair-order source. Fetching repair orders
 * or status values throws a user-readable error that names the unsupported system. Cached orders,
 * shops and SignalR options return null instead of throwing, and the database test reports failure
 * through a result object.
 */
using System.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;

using Meldanor.Utility;

using VelsaVel.Config;
using VelsaVel.Model;

namespace VelsaVel.Data.NoDb;

public sealed class NotSupportedDataSource : IDataSource, IRepairOrdersDataSource
{
    /// <summary>
    /// Built once in the constructor from the localized system name, so both throwing fetch methods
    /// show the same text.
    /// </summary>
    private readonly string        errorMessage;
    private readonly TargetSystem  unsupportedTargetSystem;


    public string Name
    {
        get { return DataResources.Data_NotSupported_Name; }
    }

    public string WindowTitleName
    {
        get { return DataResources.Data_NotSupported_WindowTitle; }
    }

    public DatabaseType DatabaseType
    {
        get { return DatabaseType.NoDatabase; }
    }

    public TargetSystem TargetSystem
    {
        get { return TargetSystem.NoData; }
    }

    public string ConnectionString
    {
        get { return string.Empty; }
    }

    /// <summary>
    /// Returning this lets callers reach the repair-order members through the usual RepairOrders
    /// path without a second object.
    /// </summary>
    public IRepairOrdersDataSource RepairOrders
    {
        get { return this; }
    }

    public IMultipleShopDataSource Shops
    {
        get { return null; }
    }

    public NotSupportedDataSource( TargetSystem unsupportedTargetSystem )
    {
        this.unsupportedTargetSystem = unsupportedTargetSystem;

        string systemName = unsupportedTargetSystem.GetLocalizedMessage();
        this.errorMessage = DataResources.Error_NotSupported_Fmt.Fmt( systemName );
    }

    IDataSourceSignalRHttpRequestOptions IDataSource.SignalRHttpRequestOptions => null;

    /// <summary>
    /// Returns null rather than an empty list or an exception, so callers must handle a null cache.
    /// </summary>
    public IReadOnlyList<RepairOrder> GetCachedRepairOrders( RepairOrderStatus status )
    {
        return null;
    }

    public Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync( RepairOrderStatus status, CancellationToken cancellationToken )
    {
        throw new UserReadableException( errorMessage );
    }

    public Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync( CancellationToken cancellationToken )
    {
        throw new UserReadableException( errorMessage );
    }

    /// <summary>
    /// Failure comes back as an already completed result, not an exception, so awaiting the test
    /// does not throw.
    /// </summary>
    public Task<DatabaseTestResult> TestDatabaseAsync( CancellationToken cancellationToken )
    {
        return Task.FromResult( new DatabaseTestResult( DataResources.Data_NotSupported_TestFail ) );
    }

    /// <summary>
    /// Ties the default config to TargetSystem.NoData, matching what the TargetSystem property
    /// reports.
    /// </summary>
    internal static DataSourceDefaultConfig PrototypeConfig { get; } = new DataSourceDefaultConfig
    (
        targetSystem: TargetSystem.NoData
    );

}
