using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.SqlClient;
using VelsaVel.Config;

namespace VelsaVel.Data.SqlServer;

// This interaction needs a way to test candidates and return those successful
// or to return a list of those found that can be selected from and used.

/// <summary>Contract for connecting to discovered machines.</summary>
/// <remarks>Can be implemented lazily as required.</remarks>
/// <seealso cref="ISqlServerEnumerator"/>
/// <seealso cref="ISqlServerTester"/>
public interface ISqlServerUtilityService
{
    /// <summary>Open a connection derived from and verified with SqlConnectionStringBuilder from a
    /// generic connection string but using necessary Sql connection classes. Verification can result in a
    /// <see cref="SqlDatabaseNotFoundException" />.</summary>
    Task<SqlConnection> OpenNewConnectionAsync(string connectionString, CancellationToken cancellationToken);

    /// <summary>See <see cref="AutodiscoverSqlServersAsync(long, bool, (string, string)?, IReadOnlyList{SqlTableName}, CancellationToken)"/>.</summary>
    /// <param name="token">Integer set by caller to cancel tasks.</param>
    /// <param name="networkDiscovery">Whether to scan the network for SQL servers outside this machine.</param>
    /// <returns>List of data sources discovered.</returns>
    Task<IReadOnlyList<string>> AutodiscoverSqlServersAsync(long token, bool networkDiscovery, CancellationToken cancellationToken);

    /// <summary>Find SQL Servers on the local net and return their "discovery server name".
    /// (./.. notation)
    ///
    /// **NOTE** This is the "best choice" as against (ServerName|Address)[\InstanceName],
    /// because it will yield servers across a Local Area Network (LAN) and not just
    /// SQL server instances on the local machine. Note that the support office may block requests
    /// of this form effectively making the application supported from the local machine.
    ///
    /// See also https://docs.microsoft.com/en-us/sql/sql-server/install/use-the-monitor-for-a-local-or-remote-instance-of-sql-server?view=sql-server-2017 </summary>
    Task<IReadOnlyList<SqlConnectionStringBuilder>> AutodiscoverSqlServersAsync(
        long token, bool networkDiscovery,
        (string UserId, string Password)? login,
        IReadOnlyList<SqlTableName> tableNames,
        CancellationToken cancellationToken);

    /// <inheritdoc cref="ISqlServerTester.TestSqlServerDatabaseAsync(SqlConnectionParams, IReadOnlyList{SqlTableName}, CancellationToken)"/>
    Task<DatabaseTestResult> TestSqlServerDatabaseAsync(
        string connectionString,
        IReadOnlyList<SqlTableName> requiredTables,
        CancellationToken cancellationToken);

    /// <summary>Attempt to discover SQL Server data sources and databases, update the specified
    /// <paramref name="defaultConfig"/> with discovered values, and produce an updated list of
    /// configuration values.</summary>
    /// <param name="token">Integer set by caller to cancel tasks.</param>
    /// <param name="networkDiscovery">
    /// <para>True to search for SQL servers over the network;</para>
    /// <para>False to only search for SQL servers on the local machine.</para>
    /// </param>
    /// <param name="defaultConfig">A default configuration with <see cref="DataSource"/> and <see cref="Database"/>
    /// as default strings. One configuration is returned for each data source or database discovered.</param>
    /// <param name="cancellationToken"></param>
    /// <returns>One <seealso cref="ConnectionStringBuilder"/> per data source discovered.</returns>
    /// <exception cref="ConnectionVersionNotSupportedException">
    /// If discovery found SQL servers but all of them are outside the version range supported by this application. 
    /// For future, change catch to display the versions expected and found.</exception>
    Task<IReadOnlyList<DataSourceDefaultConfig>> GetSqlServerConfigDefaultsAsync(
        long token, bool networkDiscovery,
        DataSourceDefaultConfig defaultConfig,
        IReadOnlyList<SqlTableName> requiredTables,
        CancellationToken cancellationToken);
}
