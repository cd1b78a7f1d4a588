/*
 * Sits between callers and the data source factory. Discovery runs every chosen discovery service
 * at once and flattens their results. Creation applies the configured shop, and testing turns
 * construction errors of known kinds into a failed result before running the source's own test. A
 * new session is told at once which source to use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using VelsaVel.Config;
using VelsaVel.Model;
using VelsaVel.Services;

namespace VelsaVel.Data;

/// <summary>
/// Discovers, creates and tests data sources through the <see cref="IDataSourceFactory"/>.
/// </summary>
public sealed class DefaultDataService : IDataService
{
    private readonly IDataSourceFactory factory;

    /// <summary>Each discovery run gets its own token, so discoveries of one run can share their work.</summary>
    private long discoveryToken;

    public DefaultDataService(IDataSourceFactory factory)
    {
        this.factory = factory ?? throw new ArgumentNullException(nameof(factory));
    }

    public Task<IReadOnlyList<DataSourceDefaultConfig>> AutodiscoverAsync(bool networkDiscovery, CancellationToken cancellationToken = default)
        => DiscoverAsync(factory.Discovery, networkDiscovery, cancellationToken);

    public Task<IReadOnlyList<DataSourceDefaultConfig>> AutodiscoverAsync(TargetSystem targetSystem, bool networkDiscovery = false, CancellationToken cancellationToken = default)
        => DiscoverAsync(factory.GetDiscoveryServicesForTargetSystem(targetSystem), networkDiscovery, cancellationToken);

    private async Task<IReadOnlyList<DataSourceDefaultConfig>> DiscoverAsync(IEnumerable<IDataSourceDiscovery> discoveries, bool networkDiscovery, CancellationToken cancellationToken)
    {
        // Interlocked keeps the token unique when runs start on several threads; the first run
        // gets 1.
        long token = Interlocked.Increment(ref discoveryToken);

        // Every service starts before any is awaited. If one throws, the await rethrows and no
        // results are returned.
        var results = await Task
            .WhenAll(discoveries.Select(d => d.GetConfigDefaultsAsync(token, networkDiscovery, cancellationToken)))
            .ConfigureAwait(false);

        // Results are concatenated in discovery-list order, not completion order.
        return results.SelectMany(r => r).ToList();
    }

    public IDataSource CreateDataSource(TargetSystem targetSystem, string potentiallyInvalidConnectionString, string shopId, string configurationName = null)
    {
        // Goes through Create, not CreateStrict, so a blank string is not rejected here.
        var dataSource = factory.Create(targetSystem, potentiallyInvalidConnectionString, configurationName);

        // A source that holds several shops reads the configured one.
        if (dataSource.Shops != null && !string.IsNullOrWhiteSpace(shopId))
            dataSource.Shops.CurrentShopId = DalrevoIdentifier.FromText(shopId);

        return dataSource;
    }

    public async Task<DatabaseTestResult> TestDataSourceAsync(TargetSystem targetSystem, string potentiallyInvalidConnectionString, CancellationToken cancellationToken = default)
    {
        IDataSource dataSource;
        try
        {
            // Only construction is guarded: argument, format and user-readable exceptions become a
            // failed result carrying the exception's message, and any other exception propagates.
            dataSource = factory.Create(targetSystem, potentiallyInvalidConnectionString);
        }
        catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is UserReadableException)
        {
            return new DatabaseTestResult(ex.Message, ex);
        }

        // Failures during the test itself are left to the data source's TestDatabaseAsync.
        return await dataSource.TestDatabaseAsync(cancellationToken).ConfigureAwait(false);
    }

    public DataSession CreateDataSession(string name, EffectiveConfig config)
    {
        if (config is null) throw new ArgumentNullException(nameof(config));

        var session = new DataSession(this, name);
        // The source is chosen right after creation, so the returned session already uses the
        // configured target system, connection string and shop.
        session.UseDataSource(config.TargetSystem, config.ConnectionString!, config.ShopId);
        return session;
    }
}
