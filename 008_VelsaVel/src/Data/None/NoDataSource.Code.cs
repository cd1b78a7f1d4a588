/*
 * Stands in as the data source when no database is configured. It reports a no-data target and
 * database type, and serves itself as its own repair-orders source. It answers each repair-order
 * or status-value request by throwing a UserReadableException that carries a resource error
 * message, while its database test returns a result built from a failure text instead of throwing.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Config;
using VelsaVel.Model;
using Sfcd.Utility;

namespace VelsaVel.Data.NoDb
{
    public class NoDataSource : IDataSource, IRepairOrdersDataSource
    {
        public string Name => DataResources.Data_None_Name;
        public string WindowTitleName => DataResources.Data_None_WindowTitle;

        internal static DataSourceDefaultConfig PrototypeConfig { get; } = new DataSourceDefaultConfig(
            TargetSystem.NoData,
            false
        );

        public DatabaseType DatabaseType { get; } = DatabaseType.NoDatabase;

        public
        TargetSystem TargetSystem {
            get;
        } = TargetSystem.NoData;

        public string ConnectionString => string.Empty;

        /// <summary>
        /// Returns itself, so callers going through RepairOrders reach the throwing methods below.
        /// </summary>
        public IRepairOrdersDataSource RepairOrders => this;

        public IMultipleShopDataSource Shops => null;

        IDataSourceSignalRHttpRequestOptions IDataSource.SignalRHttpRequestOptions => null;

        private readonly string errorMessage = DataResources.Error_NoData;

        public NoDataSource()
        {
        }

        /// <summary>
        /// Returns null rather than an empty list, so callers must handle a missing cache.
        /// </summary>
        public IReadOnlyList<RepairOrder> GetCachedRepairOrders(RepairOrderStatus status) => null;

        public Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync(RepairOrderStatus status, CancellationToken cancellationToken)
        {
            // The method is not async, so the exception is thrown at call time, before any task is
            // returned, rather than surfacing through a faulted task.
            throw new UserReadableException(errorMessage);
        }
        public Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync(CancellationToken cancellationToken)
        {
            throw new UserReadableException(errorMessage);
        }
        public Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken)
        {
            DatabaseTestResult result = new DatabaseTestResult(DataResources.Data_None_TestFail);
            return Task.FromResult(result);
        }
    }
}
