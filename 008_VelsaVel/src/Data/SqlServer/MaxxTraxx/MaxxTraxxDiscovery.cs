/*
 * Adapts the shared SQL Server discovery to MaxxTraxx by naming its target system and passing on
 * the required tables and prototype configuration that MaxxTraxxDataSource defines.
 */
using VelsaVel.Config;
using System.Collections.Generic;

namespace VelsaVel.Data.SqlServer.MaxxTraxx;

public class MaxxTraxxDiscovery : SimpleSqlServerDiscovery
{
	public MaxxTraxxDiscovery(ISqlServerUtilityService sqlUtility) : base(sqlUtility)
	{
	}

	public override TargetSystem ForTargetSystem => TargetSystem.MaxxTraxx;

	public override IReadOnlyList<SqlTableName> RequiredTables => MaxxTraxxDataSource.RequiredTables;

	public override DataSourceDefaultConfig PrototypeConfig => MaxxTraxxDataSource.PrototypeConfig;
}
