/*
 * Describes one configured source: identity and type properties, sub-objects for repair orders,
 * shops and SignalR request options, and a self-test.
 */
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data;

/// <summary>A configured data source of a target system.</summary>
public interface IDataSource
{
    string Name { get; }

    string WindowTitleName { get; }

    DatabaseType DatabaseType { get; }

    TargetSystem TargetSystem { get; }

    string ConnectionString { get; }

    IRepairOrdersDataSource RepairOrders { get; }

    IMultipleShopDataSource Shops { get; }

    IDataSourceSignalRHttpRequestOptions SignalRHttpRequestOptions { get; }

    /// <summary>
    /// Takes no connection string, so the test runs against this source's own configuration.
    /// </summary>
    Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken = default);
}
