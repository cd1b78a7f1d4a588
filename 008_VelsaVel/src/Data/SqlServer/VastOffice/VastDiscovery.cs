/*
 * Binds the shared SQL Server discovery to the Vast target system, taking its required tables and
 * prototype config from VastDataSource.
 */
using System.Collections.Generic;
using VelsaVel.Config;

namespace VelsaVel.Data.SqlServer.VastOffice;

public class VastDiscovery(ISqlServerUtilityService sqlUtility) : SimpleSqlServerDiscovery(sqlUtility)
{
    public override TargetSystem ForTargetSystem => TargetSystem.Vast;

    public override IReadOnlyList<SqlTableName> RequiredTables => VastDataSource.RequiredTables;

    public override DataSourceDefaultConfig PrototypeConfig => VastDataSource.PrototypeConfig;
}
