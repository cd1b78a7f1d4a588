/*
 * Builds IDataSource instances per TargetSystem and exposes discovery services, either all of them
 * or those for one system.
 */
using System.Collections.Generic;

namespace VelsaVel.Data;

/// <summary>Creates data sources and provides discovery services.</summary>
public interface IDataSourceFactory
{
    IReadOnlyList<IDataSourceDiscovery> Discovery { get; }

    IDataSource Create(TargetSystem type, string potentiallyInvalidConnectionString, string configurationName = null);

    /// <summary>
    /// Unlike Create, its parameter is named for a connection string that is already valid.
    /// </summary>
    IDataSource CreateStrict(TargetSystem type, string validConnectionString, string configurationName = null);

    IEnumerable<IDataSourceDiscovery> GetDiscoveryServicesForTargetSystem(TargetSystem targetSystem);
}
