/*
 * Plugs the TcsTirePower source into the shared SQL Server discovery base by naming its target
 * system and handing back that data source's required tables and prototype configuration.
 */
using System.Collections.Generic;

namespace VelsaVel.Data.SqlServer.TcsTirePower;

public class TcsTirePowerDiscovery : SimpleSqlServerDiscovery
{
	public TcsTirePowerDiscovery( ISqlServerUtilityService sqlUtility ) : base( sqlUtility ) { }

	public override TargetSystem                  ForTargetSystem { get { return TargetSystem.TcsTirePower; } }
	public override IReadOnlyList<SqlTableName>   RequiredTables  { get { return TcsTirePowerDataSource.RequiredTables; } }
	public override Config.DataSourceDefaultConfig PrototypeConfig { get { return TcsTirePowerDataSource.PrototypeConfig; } }
}
