using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

using VelsaVel.Config;
using VelsaVel.Data.NoDb;
using VelsaVel.Data.SqlServer;
using VelsaVel.Data.SqlServer.MimeRixEnterprise;
using VelsaVel.Data.SqlServer.Mitchell;

namespace VelsaVel.Data;

/// <summary>
/// Creates the data source of each target system, and lists the discovery services. A target
/// system whose data source is not part of this build gets a <see cref="NotSupportedDataSource"/>.
/// </summary>
public sealed class DataSourceFactory : IDataSourceFactory
{
    private readonly IHttpClientFactory hcf;
    private readonly ISqlServerUtilityService sqlUtility;

    /// <summary>Without <paramref name="sqlUtility"/>, SQL Server sources use the default tester and enumerator.</summary>
    public DataSourceFactory(IHttpClientFactory hcf, ISqlServerUtilityService? sqlUtility = null)
    {
        this.hcf = hcf ?? throw new ArgumentNullException(nameof(hcf));
        this.sqlUtility = sqlUtility ?? new DefaultSqlServerUtilityService(DefaultSqlServerTester.Instance, SqlDataSourceEnumerator2.Instance);

        Discovery = new IDataSourceDiscovery[]
        {
            new MitchellSqlDiscovery(this.sqlUtility),
            new MimeRixEnterpriseSqlDiscovery(this.sqlUtility),
        };
    }

    public IReadOnlyList<IDataSourceDiscovery> Discovery { get; }

    public IDataSource Create(TargetSystem type, string potentiallyInvalidConnectionString, string configurationName = null)
    {
        switch (type)
        {
            case TargetSystem.NoData:
                return new NoDataSource();

            case TargetSystem.MitchellSql:
                return new MitchellSqlDataSource(sqlUtility, potentiallyInvalidConnectionString);

            case TargetSystem.MimeRixEnterpriseSql:
                return new MimeRixEnterpriseSqlDataSource(sqlUtility, potentiallyInvalidConnectionString);

            default:
                return new NotSupportedDataSource(type);
        }
    }

    public IDataSource CreateStrict(TargetSystem type, string validConnectionString, string configurationName = null)
    {
        if (type.IsProductionTargetSystem() && string.IsNullOrWhiteSpace(validConnectionString))
            throw new ArgumentException("Value must be a connection string.", nameof(validConnectionString));

        return Create(type, validConnectionString, configurationName);
    }

    public IEnumerable<IDataSourceDiscovery> GetDiscoveryServicesForTargetSystem(TargetSystem targetSystem)
        => Discovery.Where(d => d.ForTargetSystem == targetSystem);

    /// <summary>
    /// The settings a data source of the target system starts with when discovery finds nothing.
    /// </summary>
    public static DataSourceDefaultConfig GetDefaultConfig(TargetSystem targetSystem)
    {
        switch (targetSystem)
        {
            case TargetSystem.NoData:
                return NoDataSource.PrototypeConfig;

            case TargetSystem.MitchellSql:
                return MitchellSqlDataSource.PrototypeConfig;

            case TargetSystem.MimeRixEnterpriseSql:
                return MimeRixEnterpriseSqlDataSource.PrototypeConfig;

            default:
                return new DataSourceDefaultConfig(targetSystem);
        }
    }
}
