/*
 * Declares how data sources are found, built and checked: discovery returns lists of
 * DataSourceDefaultConfig, creation and testing work from a connection string that may be invalid,
 * and a DataSession is opened from an EffectiveConfig.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Config;
using VelsaVel.Services;

namespace VelsaVel.Data;

/// <summary>Discovers, creates, and tests data sources.</summary>
public interface IDataService
{
    Task<IReadOnlyList<DataSourceDefaultConfig>> AutodiscoverAsync(bool networkDiscovery, CancellationToken cancellationToken = default);

    /// <summary>
    /// Narrows discovery to one TargetSystem; networkDiscovery defaults to false here but must be
    /// given in the overload above.
    /// </summary>
    Task<IReadOnlyList<DataSourceDefaultConfig>> AutodiscoverAsync(TargetSystem targetSystem, bool networkDiscovery = false, CancellationToken cancellationToken = default);

    IDataSource CreateDataSource(TargetSystem targetSystem, string potentiallyInvalidConnectionString, string shopId, string configurationName = null);

    Task<DatabaseTestResult> TestDataSourceAsync(TargetSystem targetSystem, string potentiallyInvalidConnectionString, CancellationToken cancellationToken = default);

    /// <summary>A session named <paramref name="name"/>, reading the source that <paramref name="config"/> names.</summary>
    DataSession CreateDataSession(string name, EffectiveConfig config);
}
