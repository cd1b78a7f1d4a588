using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data.SqlServer;

/// <summary>Contract for enumerating SQL Server and Express Server instances.</summary>
/// <seealso cref="ISqlServerUtilityService"/>
/// <seealso cref="ISqlServerTester"/>
public interface ISqlServerEnumerator
{
    /// <summary>Get a list of SQL Server data source names.</summary>
    Task<IReadOnlyList<string>> GetDataSourcesAsync(long token, bool networkDiscovery, CancellationToken cancellationToken);
}
