using VelsaVel.Data;
using VelsaVel.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data
{
    /// <summary>
    /// Provides an ICachingDataSource interface that does not continue to query the underlying datasource within
    /// a period of this.CachingDataSourceProxy.MaximumCachingDuration since the last call - instead it returns local cached data.
    /// </summary>
    public class CachingRepairOrdersProxy : IRepairOrdersDataSource
    {
        /// <summary>
        /// Owning proxy; supplies MaximumCacheItemAge, and its ClearCache is what a shop change
        /// triggers.
        /// </summary>
        private readonly CachingDataSourceProxy dataSource;
        private readonly IRepairOrdersDataSource parent;
        /// <summary>
        /// Once set true it is never reset here, so from then on this layer stops storing results
        /// and relies on the parent's cache.
        /// </summary>
        private bool hasOwnCache = false;
        /// <summary>
        /// Keyed by the status ConfigIdentifier; each entry holds one result list and the time it
        /// was stored.
        /// </summary>
        private readonly Dictionary<string, CacheList<RepairOrder>> repairOrderCache = new Dictionary<string, CacheList<RepairOrder>>();


        /// <summary>
        /// Primary constructor for the CachingDataSource
        /// </summary>
        /// <param name="dataSource">The parent DataSource - most of the caching functionality is instead delegated to that object.</param>
        /// <param name="parent">The next (internal) datasource in the linked list 
        /// (which ultimatley will be the underlying true data layer)</param>
        public CachingRepairOrdersProxy(CachingDataSourceProxy dataSource, IRepairOrdersDataSource parent)
        {
            this.dataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
            this.parent = parent ?? throw new ArgumentNullException(nameof(parent));
        }

        /// <summary>
        /// Attempts to retrieve repair orders from the cache, based on status.  Returns null if there is no item cached
        /// that satisfies the given parameters - otherwise return a range of repairorders.
        /// </summary>
        /// <param name="status">The status of repair orders being retrieved (from  <see cref="RepairOrderStatus"/>)</param>
        /// <returns>Returns the found List of repair orders, or null if there aren't any.</returns>
        public IList<RepairOrder> GetCachedRepairOrders(RepairOrderStatus status)
        {
            if (null == status)
            {
                throw new ArgumentNullException(nameof(status));
            }

            // The parent is asked first so that an inner cache, when it holds data, wins over this
            // layer's copy.
            var repairOrders = this.parent.GetCachedRepairOrders(status);
            if (repairOrders != null)
            {
                // Yes - so just return it, and clear any cached repairorders here
                if (!this.hasOwnCache)
                {
                    // The parent has shown it caches, so the local copies are dropped rather than
                    // kept alongside, and this happens only once because of the flag below.
                    lock (this.repairOrderCache)
                    {
                        this.repairOrderCache.Clear();
                    }
                    this.hasOwnCache = true;
                }

                return repairOrders;
            }

            // This read and the Remove below run without the lock that ClearCache and
            // GetRepairOrdersAsync take around the same dictionary.
            if (this.repairOrderCache.TryGetValue(status.ConfigIdentifier, out CacheList<RepairOrder> val))
            {
                // An entry is served only while younger than MaximumCacheItemAge; for example,
                // with a 5 minute age, an entry stored 4 minutes ago is returned and one stored 6
                // minutes ago is dropped.
                if (DateTime.UtcNow - val.TimestampUtc < this.dataSource.MaximumCacheItemAge)
                {
                    // The cached list is returned as it is, so a caller that changes it also
                    // changes what later callers receive.
                    return val;
                }

                // Expired - remove and continue
                this.repairOrderCache.Remove(status.ConfigIdentifier);
            }

            // No - actually query the data
            return null;
        }

        /// <summary>
        /// Performs an async query of the repair orders data - progressively checks it's cache, other datasources that it
        /// relies on (such as IDealerInfoProvider), and finally, the underlying data source.  If caching is not disabled
        /// it attempts to retrieve the cached values first.
        /// <para>
        /// At each stage - if the value is not found in the cache, it will delegate to the internal (parent) 
        /// data layer - and this method will be called on that (which may attempt
        /// to retrieve from its own cache) so that caching layers are delegated through to the correct service.
        /// </para>
        /// </summary>
        /// <returns>Returns a list of repair orders found.</returns>
        public async Task<IList<RepairOrder>> GetRepairOrdersAsync(RepairOrderStatus status, CancellationToken cancellationToken)
        {
            // First defer to the parent - if data is cached - it will take over cache obj initialisation
            var repairOrders = await Task.Run(() => this.parent.GetRepairOrdersAsync(status, cancellationToken)).ConfigureAwait(continueOnCapturedContext: false);

            // Stores only while this layer still owns the cache; the entry for a status is
            // overwritten each time, so the newest result wins.
            if (!this.hasOwnCache)
            {
                lock (this.repairOrderCache)
                {
                    this.repairOrderCache[status.ConfigIdentifier] = new CacheList<RepairOrder>(repairOrders);
                }
            }

            return repairOrders;
        }

        /// <summary>
        /// Forwarding function for <see cref="IRepairOrdersDataSource.GetStatusValuesAsync(CancellationToken)"/> - caching for this is delegated 
        /// to the IDealerInfoProvider.
        /// </summary>
        public Task<IList<RepairOrderStatus>> GetStatusValuesAsync(CancellationToken cancellationToken)
        {
            // Status values are never cached in this layer; every call goes to the parent.
            return Task.Run(() => this.parent.GetStatusValuesAsync(cancellationToken), cancellationToken);
        }

        /// <summary>
        /// Clears the data source cache.
        /// </summary>
        internal void ClearCache()
        {
            lock (this.repairOrderCache)
            {
                this.repairOrderCache.Clear();
            }
        }
    }
}
