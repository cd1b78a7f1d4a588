/*
 * Lets SimpleSqlServerDiscovery offer SQL Server defaults for this target system, reusing the data
 * source's required tables and prototype config so the two cannot drift apart.
 */
using VelsaVel.Config;
using System.Collections.Generic;

namespace VelsaVel.Data.SqlServer.MimeRixEnterprise
{
    public class MimeRixEnterpriseSqlDiscovery : SimpleSqlServerDiscovery
    {
        public MimeRixEnterpriseSqlDiscovery(ISqlServerUtilityService sqlUtility) : base(sqlUtility)
        {
        }

        public override TargetSystem ForTargetSystem => TargetSystem.MimeRixEnterpriseSql;
        public override IReadOnlyList<SqlTableName> RequiredTables => MimeRixEnterpriseSqlDataSource.RequiredTables;
        public override DataSourceDefaultConfig PrototypeConfig => MimeRixEnterpriseSqlDataSource.PrototypeConfig;
    }
}
