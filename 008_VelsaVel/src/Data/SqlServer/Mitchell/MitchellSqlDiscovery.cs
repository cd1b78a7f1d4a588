/*
 * Plugs the Mitchell SQL target into the shared SimpleSqlServerDiscovery logic by reporting its
 * target system and reusing MitchellSqlDataSource's required tables and prototype config, so
 * discovery and the data source work from the same values.
 */
using VelsaVel.Config;
using VelsaVel.Model;
using Meldanor.Utility;
using System.Collections.Generic;
using System.Net.Http;
using Microsoft.Data.SqlClient;

namespace VelsaVel.Data.SqlServer.Mitchell
{
	public class MitchellSqlDiscovery : SimpleSqlServerDiscovery
	{
		public MitchellSqlDiscovery( ISqlServerUtilityService sqlUtility ) : base( sqlUtility )
		{
		}

		public override TargetSystem ForTargetSystem => TargetSystem.MitchellSql;
		
		public override IReadOnlyList<SqlTableName> RequiredTables => MitchellSqlDataSource.RequiredTables;
        public override DataSourceDefaultConfig PrototypeConfig => MitchellSqlDataSource.PrototypeConfig;

    }
}
