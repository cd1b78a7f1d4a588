using VelsaVel.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelsaVel.Data
{
    /// <summary>
    /// Provides an ICachingDataSource interface that does not continue to query the underlying datasource within
    /// a period of this.CachingDataSourceProxy.MaximumCachingDuration since the last call - instead it returns local cached data.
    /// </summary>
    public class CachingDueItemsProxy : IDueItemsDataSource
    {
        #region Private class - CachedDueItems
        /// <summary>
        /// One fetched date range for one operation; it can satisfy any later request whose range
        /// lies inside it.
        /// </summary>
        private class CachedDueItems
        {
            /// <summary>
            /// Gets the start of the DueItems range that is contained within this instance.
            /// </summary>
            public DateTime RangeStart { get; }

            /// <summary>
            /// Gets the end of the DueItems range that is contained within this instance.
            /// </summary>
            public DateTime RangeEnd { get; }

            /// <summary>
            /// Gets the operation for which this list is specific.
            /// </summary>
            public string Operation { get; }

            /// <summary>
            /// Gets the list of DueItems which is cached in this instance - starting at RangeStart and ending at RangeEnd for the given operation.
            /// </summary>
            public IList<DueItem> DueItems { get; }

            /// <summary>
            /// Gets the UTC time at which this instance was created.
            /// </summary>
            public DateTime TimestampUtc { get; }

            /// <summary>
            /// Constructs a new CachedDueItems instance, starting at start and ending at end, with the given operation and contianing the given list of DueItems
            /// </summary>
            public CachedDueItems(DateTime start, DateTime end, string operation, IList<DueItem> dueItems)
            {
                this.RangeStart = start;
                this.RangeEnd = end;
                this.Operation = operation;
                this.DueItems = dueItems;
                // The timestamp is taken when the entry is built, after the parent call returns,
                // so the age counts from when the data arrived.
                this.TimestampUtc = DateTime.UtcNow;
            }
        }
        #endregion

        private readonly CachingDataSourceProxy dataSource;
        private readonly IDueItemsDataSource parent;
        /// <summary>
        /// Keyed by operation; each list may hold several ranges for the same operation, one per
        /// exact start and end pair.
        /// </summary>
        private readonly Dictionary<string, List<CachedDueItems>> dueItemsCache = new Dictionary<string, List<CachedDueItems>>();

        /// <summary>
        /// Primary constructor for the CachingDataSource
        /// </summary>
        /// <param name="dataSource">The parent DataSource - most of the caching functionality is instead delegated to that object.</param>
        /// <param name="parent">The next (internal) datasource in the linked list 
        /// (which ultimatley will be the underlying true data layer)</param>
        public CachingDueItemsProxy(CachingDataSourceProxy dataSource, IDueItemsDataSource parent)
        {
            this.dataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
            this.parent = parent ?? throw new ArgumentNullException(nameof(parent));
        }

        /// <summary>
        /// Attempts to retrieve due items from the cache, based on operation, datestart and dateend.  Returns null if there is no item cached
        /// that satisfies the given parameters - otherwise return the cached range.
        /// </summary>
        /// <param name="dateTimeStart">Start timeperiod for dueitem retrieval</param>
        /// <param name="dateTimeEnd">End timeperiod for due item retrieval</param>
        /// <param name="operation">The operation for which items are needed</param>
        /// <returns>Returns the found cached range of due items, or null if there isn't one.</returns>
        private CachedDueItems GetCachedDueItemsFromCache(DateTime dateTimeStart, DateTime dateTimeEnd, string operation)
        {
            // Both lookup and expiry removal run under the same lock as AddToCache and ClearCache,
            // so the list is never changed mid-query.
            lock (this.dueItemsCache)
            {
                // See if that parameter set is already cached
                if (!this.dueItemsCache.TryGetValue(operation, out List<CachedDueItems> cachedList))
                {
                    // No such operation cached - no results
                    return null;
                }

                // Get the last due items for the current operation
                var lastDueItems = (from cl in cachedList
                                    orderby cl.TimestampUtc descending
                                    where cl.RangeStart <= dateTimeStart && cl.RangeEnd >= dateTimeEnd
                                    select cl).FirstOrDefault();

                // No caching in this range - return
                if (null == lastDueItems)
                {
                    // The result means nothing covers the range and the caller must go to the data
                    // source.
                    return null;
                }

                // Check caching is still valid - if so, return it, else clear it
                if (DateTime.UtcNow - lastDueItems.TimestampUtc < this.dataSource.MaximumCacheItemAge)
                {
                    // Returns the entry itself; callers receive its DueItems list, not a copy.
                    return lastDueItems;
                }

                // Expired - remove and continue
                cachedList.Remove(lastDueItems);
            }
            return null;
        }

        /// <summary>
        /// Keeps at most one entry per exact start, end and operation: a repeat fetch of the same
        /// range replaces the old entry in place instead of adding another.
        /// </summary>
        private void AddToCache(DateTime dateTimeStart, DateTime dateTimeEnd, string operation, IList<DueItem> dueItems)
        {
            lock (this.dueItemsCache)
            {
                // Check we have an item for the current operation
                if (!this.dueItemsCache.TryGetValue(operation, out List<CachedDueItems> cachedList))
                {
                    // Add one if not
                    this.dueItemsCache[operation] = cachedList = new List<CachedDueItems>();
                }

                // Get the last due items for the current operation
                var lastDueItems = (from cl in cachedList
                                    orderby cl.TimestampUtc descending
                                    where cl.RangeStart == dateTimeStart && cl.RangeEnd == dateTimeEnd
                                    select cl).FirstOrDefault();

                // Null results from the parent are stored as well, and a later lookup then returns
                // null, which reads the same as a cache miss.
                var cacheItem = new CachedDueItems(dateTimeStart, dateTimeEnd, operation, dueItems);

                if (null != lastDueItems)
                {
                    // Replace the last item
                    var index = cachedList.IndexOf(lastDueItems);
                    // Replacing at the same index keeps the list order; lookups sort by timestamp,
                    // so position does not affect which entry is chosen.
                    cachedList[index] = cacheItem;
                }
                else
                {
                    // Add the new item
                    cachedList.Add(cacheItem);
                }
            }
        }

        /// <summary>
        /// Attempts to retrieve due items within a given daterange from the cache, based on operation, datestart and dateend.  
        /// Returns null if there is no item cached that satisfies the given range and operation parameters.
        /// </summary>
        /// <param name="dateTimeStart">First date in the range to retrieve data for.</param>
        /// <param name="dateTimeEnd">Last date in the range to retrieve data for.</param>
        /// <param name="operation">The operation which due items should be retrieved for.</param>
        /// <returns>Returns the found List of due items, or null if there aren't any.</returns>
        public IList<DueItem> GetCachedDueItems(DateTime dateTimeStart, DateTime dateTimeEnd, string operation)
        {
            // Returns null either when no covering entry exists or when the newest one has
            // expired.
            var range = this.GetCachedDueItemsFromCache(dateTimeStart, dateTimeEnd, operation);
            return range?.DueItems;
        }

        /// <summary>
        /// Performs an async query of the due items data - progressively checks it's cache, other datasources that it
        /// relies on (such as IDealerInfoProvider), and finally, the underlying data source.  If caching is not disabled
        /// it attempts to retrieve the cached values first.
        /// <para>
        /// At each stage - if the value is not found in the cache, it will delegate to the internal (parent) 
        /// data layer - and this method will be called on that (which may attempt
        /// to retrieve from its own cache) so that caching layers are delegated through to the correct service.
        /// </para>
        /// </summary>
        /// <param name="dateTimeStart">First date in the range to retrieve data for.</param>
        /// <param name="dateTimeEnd">Last date in the range to retrieve data for.</param>
        /// <param name="operation">The operation which due items should be retrieved for.</param>
        public async Task<IList<DueItem>> GetDueItemsAsync(DateTime dateTimeStart, DateTime dateTimeEnd, string operation)
        {
            // First defer to the parent - if data is cached - it will take over cache obj initialisation
            var items = await Task.Run(() => this.parent.GetDueItemsAsync(dateTimeStart, dateTimeEnd, operation)).ConfigureAwait(continueOnCapturedContext: false);

            // Cache the items
            this.AddToCache(dateTimeStart, dateTimeEnd, operation, items);
            // Items are cached unconditionally after every fetch, unlike the repair orders proxy,
            // which stops once the parent caches.
            return items;
        }

        /// <summary>
        /// Pass-through implementation for GetDueItemsOperationsAsync.  
        /// </summary>
        public Task<IList<string>> GetDueItemsOperationsAsync()
        {
            // Operation names are not cached; every call reaches the parent.
            return Task.Run(() => this.parent.GetDueItemsOperationsAsync());
        }

        /// <summary>
        /// Clears the data source cache.
        /// </summary>
        internal void ClearCache()
        {
            lock (this.dueItemsCache)
            {
                this.dueItemsCache.Clear();
            }
        }
    }
}
