/*
 * Adapts the generic SQL Server discovery to the AllData service center. It reports the target
 * system and takes the prototype configuration and required table list from
 * AllDataServiceCenterDataSource, so both stay defined in one place.
 */
using System.Collections.Generic;

namespace VelsaVel.Data.SqlServer.AllDataServiceCenter
{
    public class AllDataServiceCenterDiscovery : SimpleSqlServerDiscovery
    {
        public AllDataServiceCenterDiscovery( ISqlServerUtilityService sqlUtility )
            : base( sqlUtility )
        {
        }

        public override TargetSystem ForTargetSystem => TargetSystem.AllDataServiceCenter;

        public override Config.DataSourceDefaultConfig PrototypeConfig => AllDataServiceCenterDataSource.PrototypeConfig;

        public override IReadOnlyList<SqlTableName> RequiredTables => AllDataServiceCenterDataSource.RequiredTables;
    }
}
