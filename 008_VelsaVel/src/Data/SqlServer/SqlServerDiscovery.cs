/*
 * Abstract base for SQL Server data-source discovery: subclasses name the target system they serve
 * and asynchronously return default configurations, optionally using network discovery.
 */
using VelsaVel.Config;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data.SqlServer
{
    public abstract class SqlServerDiscovery : IDataSourceDiscovery
    {
        public abstract TargetSystem ForTargetSystem { get; }

        public abstract Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(Int64 token, Boolean networkDiscovery, CancellationToken cancellationToken);
    }
}
