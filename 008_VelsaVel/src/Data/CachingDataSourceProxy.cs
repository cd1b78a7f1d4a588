/*
 * Wraps another data source so repair orders, due items and shops are reached through caching
 * proxies, while name, type, target and test calls pass straight to the parent. Each proxy
 * receives this wrapper as well as the parent's own source. Changing the connection string to a
 * different value clears the repair-order and due-item proxies.
 */
namespace VelsaVel.Data
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using VelsaVel.Config;

    public class CachingDataSourceProxy : IDataSource
    {
        private readonly IDataSource parent;
        private readonly CachingRepairOrdersProxy repairOrders;
        private readonly CachingDueItemsProxy dueItems;

        /// <summary>
        /// Throws on a null parent; a sub-source the parent leaves null stays null here too.
        /// </summary>
        public CachingDataSourceProxy(IDataSource parent)
        {
            this.parent = parent ?? throw new ArgumentNullException(nameof(parent));

            // Proxy all data sources as they are implemented.
            if (parent.RepairOrders != null)
            {
                this.RepairOrders = this.repairOrders = new CachingRepairOrdersProxy(this, parent.RepairOrders);
            }

            if (parent.DueItems != null)
            {
                this.DueItems = this.dueItems = new CachingDueItemsProxy(this, parent.DueItems);
            }

            if (parent.Shops != null)
            {
                this.Shops = new CachingShopsProxy(this, parent.Shops);
            }
        }

        public string Name => this.parent.Name;

        public string WindowTitleName => this.parent.WindowTitleName;

        public DatabaseType DatabaseType => this.parent.DatabaseType;

        public TargetSystem TargetSystem => this.parent.TargetSystem;

        public string ConnectionString
        {
            get => this.parent.ConnectionString;
            // Assigning the same string again does nothing, so the caches survive.
            set
            {
                if (value != this.parent.ConnectionString)
                {
                    this.parent.ConnectionString = value;
                    // Cleared after the parent holds the new string, so the proxies start fresh
                    // against it.
                    this.ClearCache();
                }
            }
        }

        public IRepairOrdersDataSource RepairOrders { get; }

        public IDueItemsDataSource DueItems { get; }

        public IMultipleShopDataSource Shops { get; }

        public Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(long token, bool networkDiscovery, CancellationToken cancellationToken)
        {
            // Runs the parent call on the thread pool; a token already cancelled yields a
            // cancelled task without calling the parent.
            return Task.Run(
                function: () => this.parent.GetConfigDefaultsAsync(token, networkDiscovery, cancellationToken),
                cancellationToken: cancellationToken);
        }

        public Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken)
        {
            return Task.Run(
                function: () => this.parent.TestDatabaseAsync(cancellationToken),
                cancellationToken: cancellationToken);
        }

        /// <summary>
        /// The shops proxy is not kept in a field, so it is not cleared here.
        /// </summary>
        internal void ClearCache()
        {
            this.repairOrders?.ClearCache();
            this.dueItems?.ClearCache();
        }

        /// <summary>
        /// Zero until assigned.
        /// </summary>
        public TimeSpan MaximumCacheItemAge { get; set; }
    }
}
