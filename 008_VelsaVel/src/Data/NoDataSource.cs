/*
 * Stands in as the data source while no database is selected. It reports the NoDatabase type and
 * the NoData target, and its cache lookups return null. Every fetch method throws a
 * UserReadableException with the no-data message, while TestDatabaseAsync returns a failed result.
 */
using VelsaVel.Config;
using VelsaVel.Model;
using Meldanor.Utility;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data
    {
    /// <summary>
    /// A data source for when users have not selected a database yet.
    /// </summary>
    public class NoDataSource : IDataSource, IRepairOrdersDataSource, IDueItemsDataSource
        {
        /// <summary>
        /// Loaded once in the constructor and shared by every method that throws.
        /// </summary>
        private readonly string errorMessage;

        /// <inheritdoc />
        public string Name => DataResources.Data_None_Name;

        /// <inheritdoc />
        public string WindowTitleName => DataResources.Data_None_WindowTitle;

        /// <inheritdoc />
        public DatabaseType DatabaseType => DatabaseType.NoDatabase;

        /// <inheritdoc />
        public TargetSystem TargetSystem => TargetSystem.NoData;

        /// <inheritdoc />
        public string ConnectionString { get; set; }

        /// <inheritdoc />
        public IDueItemsDataSource DueItems => null;

        /// <inheritdoc />
        public IRepairOrdersDataSource RepairOrders => this;

        /// <inheritdoc />
        public IMultipleShopDataSource Shops => null;

        /// <summary>
        /// Initializes a new instance of the NoDataSource class.
        /// </summary>
        public NoDataSource()
            {
            this.errorMessage = DataResources.Error_NoData;
            }

        /// <inheritdoc />
        public Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(long token,
            bool networkDiscovery, CancellationToken cancellationToken)
            {
            // Token, discovery flag and cancellation are ignored; the shared helper supplies the
            // result.
            return DataSourceUtility.CreateDefaultConfigResult();
            }

        #region Implement IRepairOrdersDataSource

        /// <inheritdoc />
        public IList<RepairOrder> GetCachedRepairOrders(RepairOrderStatus status)
            {
            // Null means nothing is cached, and the uncached fetch below always throws, so this
            // source never yields repair orders.
            return null;
            }

        /// <inheritdoc />
        public Task<IList<RepairOrder>> GetRepairOrdersAsync(RepairOrderStatus status,
            CancellationToken cancellationToken)
            {
            // The method is not async, so the exception is thrown at call time, not stored in a
            // faulted Task that surfaces on await.
            throw new UserReadableException(this.errorMessage);
            }

        /// <inheritdoc />
        public Task<IList<RepairOrderStatus>> GetStatusValuesAsync(
            CancellationToken cancellationToken)
            {
            throw new UserReadableException(this.errorMessage);
            }
        #endregion
        #region Implement IDueItemsDataSource
        /// <inheritdoc />
        public IList<DueItem> GetCachedDueItems(DateTime dateTimeStart, DateTime dateTimeEnd, string operation)
            {
            // Like the repair-order cache, this reports nothing cached for any range or operation.
            return null;
            }
        /// <inheritdoc />
        public Task<IList<DueItem>> GetDueItemsAsync(DateTime dateTimeStart, DateTime dateTimeEnd, string operation)
            {
            // The date range and operation are never checked; the call throws for any input.
            throw new UserReadableException(this.errorMessage);
            }
        /// <inheritdoc />
        public Task<IList<string>> GetDueItemsOperationsAsync()
            {
            throw new UserReadableException(this.errorMessage);
            }
        #endregion

        /// <inheritdoc />
        public Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken)
            {
            // No database is contacted; the result is built straight from the fixed failure
            // message.
            return Task.FromResult(new DatabaseTestResult(DataResources.Data_None_TestFail));
            }
        }
    }
