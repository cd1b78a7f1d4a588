/*
 * Holds per-source state shared across calls: two one-hour task caches, one for phone fields and
 * one for repair-order statuses, and the last accepted work-order graph used to skip repeats. All
 * of it is guarded by one lock object, so the three methods and Clear never see each other's
 * half-done updates. The caches store the task itself, so callers within the hour share one fetch.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

using VelsaVel.Model;

namespace VelsaVel.Data
{
    public sealed class WelnerexDataSourceState
    {
        static readonly TimeSpan _maxCacheAge = TimeSpan.FromHours(1); // For both RO Statuses and Phone Fields.
        
        readonly Object lockObj = new Object();
        DateTime cachedPhoneFieldsAt;
        Task? cachedPhoneFieldsTask;
        
        const string EMPTY_GRAPH = "{}";

        long previousGraphQpc;
        DateTime previousGraphAt; // UTC
        /// <summary>The serialized JSON of the previous work-order graph, compared by <see cref="IsWorkOrdersGraphNewerAndDifferentComparedToPrevious"/>.</summary>
        string? previousGraphJson;

        /// <summary>Clears the cached graph JSON and the cached RO statuses. Thread-safe.</summary>
        public void Clear()
        {
            lock( this.lockObj )
            {
                previousGraphAt = default;
                previousGraphJson = EMPTY_GRAPH;

                cachedStatusesAt = default;
                cachedStatusesTask = default;
            }
        }

        public Task<TData> TryGetCachedPhoneFieldsAsync<TData, TArg>( Func<TArg, CancellationToken, Task<TData>> factory, IProgress<String>? progress, TArg factoryArg, CancellationToken cancellationToken )
        {
            if( factory is null ) throw new ArgumentNullException( nameof( factory ) );

            lock( this.lockObj )
            {
                // cachedPhoneFieldsAt starts as DateTime.MinValue, so the first call sees an
                // expired cache. The limit is strict: fetched at 10:00 UTC, a call at 11:00 reuses
                // the task and one at 11:00:01 fetches again.
                TimeSpan lastFetchAge = DateTime.UtcNow - cachedPhoneFieldsAt;
                Boolean cacheExpired = lastFetchAge > _maxCacheAge;

                if( this.cachedPhoneFieldsTask is null || cacheExpired )
                {
                    progress?.Report( "Getting Phone Fields from factory and updating cache..." );
                    // The task is cached whatever its outcome, so a faulted or cancelled fetch,
                    // made with the first caller's argument and token, is what later callers get
                    // until the hour passes.
                    this.cachedPhoneFieldsTask = factory( factoryArg, cancellationToken );
                    cachedPhoneFieldsAt = DateTime.UtcNow;
                    // The cache is typed as plain Task, so callers must keep to one TData; a
                    // cached task of another type makes this cast throw InvalidCastException.
                    return (Task<TData>)this.cachedPhoneFieldsTask;
                }
                else
                {
                    progress?.Report( "Getting Phone Fields values from cache..." );
                    return (Task<TData>)this.cachedPhoneFieldsTask;
                }
            }
        }

        public Boolean IsWorkOrdersGraphNewerAndDifferentComparedToPrevious( WorkOrderGraph g, [NotNullWhen(returnValue: false)] out Int64? previousQpc )
        {
            if( g is null ) throw new ArgumentNullException( nameof( g ) );

            // This function has side-effects, so it shouldn't be used where there's a possibility of operation-cancelation.
            String thisGraphJson = JsonConvert.SerializeObject( g.Inner, Formatting.None );

            lock( this.lockObj )
            {
                // Both tests must pass: a newer token and different JSON. With a stored token of
                // 500, a graph stamped 500 is rejected even if its content changed, and a graph
                // stamped 600 with identical JSON is rejected too. previousGraphJson starts null,
                // which never equals a serialized graph.
                if( g.QpcToken > this.previousGraphQpc && !StringComparer.Ordinal.Equals( this.previousGraphJson, thisGraphJson ) )
                {
                    this.previousGraphQpc  = g.QpcToken;
                    this.previousGraphAt   = DateTime.UtcNow;
                    this.previousGraphJson = thisGraphJson;
                    previousQpc = null;
                    return true;
                }
                else
                {
                    previousQpc = this.previousGraphQpc;
                    return false;
                }
            }
        }

        DateTime cachedStatusesAt;
        Task<IReadOnlyList<RepairOrderStatus>>? cachedStatusesTask;

        public Task<IReadOnlyList<RepairOrderStatus>> TryGetCachedROStatusesAsync( IDataSource dataSource, IProgress<String>? progress, CancellationToken cancellationToken )
        {
            if( dataSource is null ) throw new ArgumentNullException( nameof( dataSource ) );

            lock( this.lockObj )
            {
                TimeSpan lastFetchAge = DateTime.UtcNow - cachedStatusesAt;
                Boolean cacheExpired = lastFetchAge > _maxCacheAge;

                // Follows the same expiry rule as the phone-field cache; Clear resets this cache
                // so the next call fetches afresh.
                if( this.cachedStatusesTask is null || cacheExpired )
                {
                    progress?.Report( "Getting status values from IDataSource and updating cache..." );
                    this.cachedStatusesTask = dataSource.RepairOrders.GetStatusValuesAsync( cancellationToken );
                    cachedStatusesAt = DateTime.UtcNow;
                    return this.cachedStatusesTask;
                }
                else
                {
                    progress?.Report( "Getting status values from cache..." );
                    return this.cachedStatusesTask;
                }
            }
        }
    }
}
