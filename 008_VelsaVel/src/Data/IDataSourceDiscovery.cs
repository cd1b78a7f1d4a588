/*
 * Each implementation serves the TargetSystem named by ForTargetSystem and returns candidate
 * default configurations for it.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Config;

namespace VelsaVel.Data;

/// <summary>Discovers default configurations for one target system.</summary>
public interface IDataSourceDiscovery
{
    TargetSystem ForTargetSystem { get; }

    /// <summary>
    /// token is a long, separate from cancellationToken.
    /// </summary>
    Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(long token, bool networkDiscovery, CancellationToken cancellationToken = default);
}
