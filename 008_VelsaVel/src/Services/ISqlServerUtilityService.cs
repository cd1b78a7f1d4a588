/*
 * Contract for SQL Server helpers: build a connection string from its parts (the result may be
 * null), list data sources for a request token with optional network discovery, and test a
 * connection while fetching database names.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Services
{
    public interface ISqlServerUtilityService
    {
        string? GetConnectionString(string? dataSource, string? databaseName, bool integratedSecurity, string? loginName, string? loginPassword, int connectTimeoutInSeconds);
        Task<IReadOnlyList<string>> GetDataSourcesAsync(long token, bool networkDiscovery = false, CancellationToken cancellationToken = default);
        Task<SqlServerTestResult> TestServerConnectionAndGetDatabaseNamesAsync(string connectionString, CancellationToken cancellationToken = default);
    }
}
