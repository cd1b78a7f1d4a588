/*
 * Gives the SQL Server discovery base this data source's target system, and takes its required
 * tables and prototype configuration from ROWriterSqlDataSource.
 */
using VelsaVel.Config;
using System.Collections.Generic;

namespace VelsaVel.Data.SqlServer.ROWriter;

public class ROWriterSqlDiscovery : SimpleSqlServerDiscovery
{
    public ROWriterSqlDiscovery(ISqlServerUtilityService sqlUtility) : base(sqlUtility)
    {
    }

    public override TargetSystem ForTargetSystem => TargetSystem.ROWriterSql;

    public override IReadOnlyList<SqlTableName> RequiredTables => ROWriterSqlDataSource.RequiredTables;

    public override DataSourceDefaultConfig PrototypeConfig => ROWriterSqlDataSource.PrototypeConfig;
}
