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
    public class CachingShopsProxy : IMultipleShopDataSource
    {
        /// <summary>
        /// Owner whose ClearCache is called on a shop change so cached data from the old shop is
        /// not served for the new one.
        /// </summary>
        private readonly CachingDataSourceProxy dataSource;
        private readonly IMultipleShopDataSource parent;


        /// <summary>
        /// Primary constructor for the CachingDataSource
        /// </summary>
        /// <param name="dataSource">The parent DataSource - most of the caching functionality is instead delegated to that object.</param>
        /// <param name="parent">The next (internal) datasource in the linked list 
        /// (which ultimatley will be the underlying true data layer)</param>
        public CachingShopsProxy(CachingDataSourceProxy dataSource, IMultipleShopDataSource parent)
        {
            this.dataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
            this.parent = parent ?? throw new ArgumentNullException(nameof(parent));
        }

        /// <summary>
        /// Gets or sets the CurrentShopId - for multiple shops datasources, this indicates
        /// that the DataSource should answer queries based on this shopId - so for example
        /// a call to this.RetrieveRepairOrders(...) will return only the repairorders for that
        /// shopid.  A specification of null implies that the dataSource will decide which shopId to use.  
        /// <para>
        /// Note that this is only relevent for datasources implementing the IMultipleShopDataSource interface.  
        /// Setting it for other datasources will have no effect on the results retrieved by a call to 
        /// this.RetrieveMethod(...)
        /// </para>
        /// </summary>
        public DalrevoIdentifier CurrentShopId
        {
            get
            {
                return this.parent.CurrentShopId;
            }
            set
            {
                // Only a real change reaches the parent and clears caches, so setting the same
                // shop again keeps cached data; comparison uses the type's != operator.
                if (value != this.parent.CurrentShopId)
                {
                    // The parent is switched before the clear, so anything cached after the clear
                    // belongs to the new shop.
                    this.parent.CurrentShopId = value;
                    this.dataSource.ClearCache();
                }
            }
        }

        /// <summary>
        /// Performs an async query of the shops data - progressively checks it's cache, other datasources that it
        /// relies on (such as IDealerInfoProvider), and finally, the underlying data source.  If caching is not disabled
        /// it attempts to retrieve the cached values first.
        /// <para>
        /// At each stage - if the value is not found in the cache, it will delegate to the internal (parent) 
        /// data layer - and this method will be called on that (which may attempt
        /// to retrieve from its own cache) so that caching layers are delegated through to the correct service.
        /// </para>
        /// </summary>
        /// <returns>A list of shops</returns>
        public Task<IList<Shop>> GetShopsAsync(CancellationToken cancellationToken)
        {
            // The shop list itself is not cached here; each call goes to the parent, and a token
            // already cancelled stops the task before it starts.
            return Task.Run(() => this.parent.GetShopsAsync(cancellationToken), cancellationToken);
        }
    }
}
