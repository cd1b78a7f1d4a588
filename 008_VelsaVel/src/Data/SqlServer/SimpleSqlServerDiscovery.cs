/*
 * Discovers SQL Server data source defaults by passing the subclass's prototype config and
 * required tables to the utility service. When the prototype uses a SQL login, it then narrows the
 * results. Subclasses supply only those two properties, and the sealed discovery method does the
 * rest.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using VelsaVel.Config;
using Meldanor.Utility;

namespace VelsaVel.Data.SqlServer;

public abstract class SimpleSqlServerDiscovery(ISqlServerUtilityService sqlUtility) : SqlServerDiscovery
{
    public abstract IReadOnlyList<SqlTableName> RequiredTables { get; }

    public abstract DataSourceDefaultConfig PrototypeConfig { get; }

    protected ISqlServerUtilityService SqlUtility { get; } = sqlUtility;

    /// <summary>
    /// Returns the discovered list, or only the entries with a user ID when the prototype has a
    /// user ID and no integrated security. For example, three discovered configs of which one sets
    /// User ID yields just that one.
    /// </summary>
    public sealed override async Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(long token, bool networkDiscovery, CancellationToken cancellationToken)
    {
        var discoveredConfigs = await SqlUtility.GetSqlServerConfigDefaultsAsync(
                token, networkDiscovery, PrototypeConfig, RequiredTables, cancellationToken)
            .ConfigureAwait(false);

        // A prototype that is unset, fails to parse or uses integrated security skips the
        // filtering, so everything discovered is returned.
        if (PrototypeConfig.ConnectionString.IsSet()
            && SqlConnectionStringBuilder2.TryParseConnectionString(PrototypeConfig.ConnectionString, out var prototypeBuilder)
            && !prototypeBuilder.IntegratedSecurity
            && prototypeBuilder.UserID.IsSet())
        {
            // Discovered connection strings will have had "IntegratedSecurity=True" added
            // If prototype has appropriate credentials then remove those strings.

            var intSecIndeces = discoveredConfigs
                .Select(c =>
                {
                    var success = SqlConnectionStringBuilder2.TryParseConnectionString(c.ConnectionString, out var discoveredBuilder);
                    return (c, success ? discoveredBuilder : null);
                })
                .Where(t => (t.Item2 is not null) && t.Item2.UserID.IsSet())
                .Select(t => (t.Item1, t.Item2))
                .ToList();

            // When no discovered entry has a user ID, the unfiltered list is returned instead of
            // an empty one.
            if (intSecIndeces.Count > 0)
            {
                return intSecIndeces
                    .Select(t => t.Item1)
                    .ToList();
            }
        }

        return discoveredConfigs;
    }
}
