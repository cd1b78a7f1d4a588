/*
 * Maps each target system to its data source and to the configuration it starts from, through two
 * switches. SQL Server sources share one utility service, web-service sources share the HTTP
 * client factory, and the others take only the connection string. The discovery list is built once
 * in the constructor from the same utility service, so discovery and data sources reach servers
 * through one object. The switches cover different sets: Create handles three target systems that
 * GetDefaultConfig sends to its default arm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

using VelsaVel.Config;
using VelsaVel.Data.Access.Mitchell;
using VelsaVel.Data.Access.ROWriter;
using VelsaVel.Data.Access.WinWorksAutoShop;
using VelsaVel.Data.Advantage.FreedomsoftTraction;
using VelsaVel.Data.NoDb;
using VelsaVel.Data.SqlServer;
using VelsaVel.Data.SqlServer.AllDataServiceCenter;
using VelsaVel.Data.SqlServer.MaxxTraxx;
using VelsaVel.Data.SqlServer.MimeRixEnterprise;
using VelsaVel.Data.SqlServer.Mitchell;
using VelsaVel.Data.SqlServer.ROWriter;
using VelsaVel.Data.SqlServer.TcsTirePower;
using VelsaVel.Data.SqlServer.VastOffice;
using VelsaVel.Data.WebServices;
using VelsaVel.Data.WebServices.Omnique;
using VelsaVel.Data.WebServices.ShopMonkey;
using VelsaVel.Data.WebServices.ShopWare;
using VelsaVel.Data.WebServices.TekMetric;
using VelsaVel.Data.XBase.FreedomsoftTraction;

namespace VelsaVel.Data;

/// <summary>
/// Creates the data source of each target system, and lists the discovery services. A target
/// system whose data source is not part of this build gets a <see cref="NotSupportedDataSource"/>.
/// </summary>
public sealed class DataSourceFactory : IDataSourceFactory
{
    /// <summary>
    /// Passed only to the web-service sources.
    /// </summary>
    private readonly IHttpClientFactory hcf;
    /// <summary>
    /// Shared by every SQL Server source and every SQL discovery, so a utility service passed to
    /// the constructor governs both.
    /// </summary>
    private readonly ISqlServerUtilityService sqlUtility;

    /// <summary>Without <paramref name="sqlUtility"/>, SQL Server sources use the default tester and enumerator.</summary>
    public DataSourceFactory(IHttpClientFactory hcf, ISqlServerUtilityService? sqlUtility = null)
    {
        this.hcf = hcf ?? throw new ArgumentNullException(nameof(hcf));
        // With none given, the default combines the shared tester and enumerator instances.
        this.sqlUtility = sqlUtility ?? new DefaultSqlServerUtilityService(DefaultSqlServerTester.Instance, SqlDataSourceEnumerator2.Instance);

        // Ten discoveries: seven take the SQL utility service and three take nothing. A target
        // system that no entry's ForTargetSystem names gets an empty sequence from
        // GetDiscoveryServicesForTargetSystem.
        Discovery = new IDataSourceDiscovery[]
        {
            new MitchellSqlDiscovery(this.sqlUtility),
            new MimeRixEnterpriseSqlDiscovery(this.sqlUtility),
            new AllDataServiceCenterDiscovery(this.sqlUtility),
            new MaxxTraxxDiscovery(this.sqlUtility),
            new TcsTirePowerDiscovery(this.sqlUtility),
            new VastDiscovery(this.sqlUtility),
            new ROWriterSqlDiscovery(this.sqlUtility),
            new TractionDiscovery(),
            new TractionAdvantageDiscovery(),
            new ROWriterAccessDiscovery(),
        };
    }

    public IReadOnlyList<IDataSourceDiscovery> Discovery { get; }

    public IDataSource Create(TargetSystem type, string potentiallyInvalidConnectionString, string configurationName = null)
    {
        // The connection string is handed on as given. Whether it is checked during construction
        // depends on each source's constructor.
        switch (type)
        {
            case TargetSystem.NoData:
                // The no-data source is built without the connection string.
                return new NoDataSource();

            case TargetSystem.MitchellSql:
                // SQL Server sources get the shared utility service along with the string.
                return new MitchellSqlDataSource(sqlUtility, potentiallyInvalidConnectionString);

            case TargetSystem.MimeRixEnterpriseSql:
                return new MimeRixEnterpriseSqlDataSource(sqlUtility, potentiallyInvalidConnectionString);

            case TargetSystem.AllDataServiceCenter:
                return new AllDataServiceCenterDataSource(sqlUtility, potentiallyInvalidConnectionString);

            case TargetSystem.MaxxTraxx:
                return new MaxxTraxxDataSource(sqlUtility, potentiallyInvalidConnectionString);

            case TargetSystem.TcsTirePower:
                return new TcsTirePowerDataSource(sqlUtility, potentiallyInvalidConnectionString);

            case TargetSystem.Vast:
                return new VastDataSource(sqlUtility, potentiallyInvalidConnectionString);

            case TargetSystem.ROWriterSql:
                return new ROWriterSqlDataSource(sqlUtility, potentiallyInvalidConnectionString);

            case TargetSystem.Omnique:
                // Web-service sources get the HTTP client factory along with the string.
                return new OmniqueDataSource(hcf, potentiallyInvalidConnectionString);

            case TargetSystem.ShopWare:
                return new ShopWareDataSource(hcf, potentiallyInvalidConnectionString);

            case TargetSystem.TekMetric:
                return new TekMetricDataSource(hcf, potentiallyInvalidConnectionString);

            case TargetSystem.ShopMonkey:
                return new ShopMonkeyDataSource(hcf, potentiallyInvalidConnectionString);

            case TargetSystem.Protractor:
                // This source receives the connection string through a property set after
                // construction, not through its constructor.
                return new ProtractorDataSource { ConnectionString = potentiallyInvalidConnectionString };

            case TargetSystem.MimeRixEnterpriseOData:
                // From here through the file-based sources, only the connection string is passed.
                return new MimeRixEnterpriseODataDataSource(potentiallyInvalidConnectionString);

            case TargetSystem.MitchellAccess:
                return new MitchellAccessDataSource(potentiallyInvalidConnectionString);

            case TargetSystem.ROWriterAccess:
                return new ROWriterAccessDataSource(potentiallyInvalidConnectionString);

            case TargetSystem.WinworksAutoShop:
                return new WinworksAutoShopDataSource(potentiallyInvalidConnectionString);

            case TargetSystem.MimeRix:
                return new MimeRixDataSource { ConnectionString = potentiallyInvalidConnectionString };

            case TargetSystem.JancoStockTrac:
                return new JancoStockTracDataSource { ConnectionString = potentiallyInvalidConnectionString };

            case TargetSystem.GenesisFourServiceShop:
                return new GenesisFourServiceShopDataSource { ConnectionString = potentiallyInvalidConnectionString };

            case TargetSystem.Traction:
                // Only these two arms turn a null connection string into an empty one before
                // passing it on.
                return new TractionDataSource(potentiallyInvalidConnectionString ?? string.Empty);

            case TargetSystem.TractionAdvantage:
                return new TractionAdvantageDataSource(potentiallyInvalidConnectionString ?? string.Empty);

            default:
                // A target system with no arm gets a NotSupportedDataSource naming it rather than
                // an exception. Every arm returns a new object, so Create never returns null.
                return new NotSupportedDataSource(type);
        }
    }

    public IDataSource CreateStrict(TargetSystem type, string validConnectionString, string configurationName = null)
    {
        // Only production target systems require a string; a null, empty or whitespace-only string
        // throws for them, and other target systems pass through unchecked.
        if (type.IsProductionTargetSystem() && string.IsNullOrWhiteSpace(validConnectionString))
            throw new ArgumentException("Value must be a connection string.", nameof(validConnectionString));

        return Create(type, validConnectionString, configurationName);
    }

    /// <summary>
    /// Filters the constructor's list lazily: the filter runs again on each enumeration, and
    /// results keep list order.
    /// </summary>
    public IEnumerable<IDataSourceDiscovery> GetDiscoveryServicesForTargetSystem(TargetSystem targetSystem)
        => Discovery.Where(d => d.ForTargetSystem == targetSystem);

    /// <summary>
    /// The settings a data source of the target system starts with when discovery finds nothing.
    /// </summary>
    public static DataSourceDefaultConfig GetDefaultConfig(TargetSystem targetSystem)
    {
        // Each arm reads a static member of the source type; no data source is constructed.
        switch (targetSystem)
        {
            case TargetSystem.NoData:
                return NoDataSource.PrototypeConfig;

            case TargetSystem.MitchellSql:
                return MitchellSqlDataSource.PrototypeConfig;

            case TargetSystem.MimeRixEnterpriseSql:
                return MimeRixEnterpriseSqlDataSource.PrototypeConfig;

            case TargetSystem.AllDataServiceCenter:
                return AllDataServiceCenterDataSource.PrototypeConfig;

            case TargetSystem.MaxxTraxx:
                return MaxxTraxxDataSource.PrototypeConfig;

            case TargetSystem.TcsTirePower:
                return TcsTirePowerDataSource.PrototypeConfig;

            case TargetSystem.Vast:
                return VastDataSource.PrototypeConfig;

            case TargetSystem.ROWriterSql:
                return ROWriterSqlDataSource.PrototypeConfig;

            case TargetSystem.Omnique:
                return OmniqueDataSource.PrototypeConfig;

            case TargetSystem.ShopWare:
                return ShopWareDataSource.PrototypeConfig;

            case TargetSystem.TekMetric:
                return TekMetricDataSource.PrototypeConfig;

            case TargetSystem.ShopMonkey:
                return ShopMonkeyDataSource.PrototypeConfig;

            case TargetSystem.Protractor:
                // This source exposes its configuration as _defaultConfig, not PrototypeConfig.
                return ProtractorDataSource._defaultConfig;

            case TargetSystem.MimeRixEnterpriseOData:
                return MimeRixEnterpriseODataDataSource.PrototypeConfig;

            case TargetSystem.MitchellAccess:
                return MitchellAccessDataSource.PrototypeConfig;

            case TargetSystem.ROWriterAccess:
                return ROWriterAccessDataSource.PrototypeConfig;

            case TargetSystem.WinworksAutoShop:
                return WinworksAutoShopDataSource.PrototypeConfig;

            case TargetSystem.Traction:
                return TractionDataSource.PrototypeConfig;

            case TargetSystem.TractionAdvantage:
                return TractionAdvantageDataSource.PrototypeConfig;

            default:
                // Target systems with no arm get a new configuration built from the target system
                // alone.
                return new DataSourceDefaultConfig(targetSystem);
        }
    }
}
