using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data.SqlServer;

/// <summary>Contract for testing login and database states for SQL Server and Express Server instances.
/// <para></para>
/// Although supported by the same <see cref="DalrevoServiceUtilitySqlServerDbOperations"/> implementation as
/// <see cref="ISqlServerEnumerator"/>, test operations are better encapsulated in a separate interface.</summary>
/// <seealso cref="ISqlServerUtilityService"/>
/// <seealso cref="ISqlServerEnumerator"/>
public interface ISqlServerTester
{
    /// <summary>Test a ADO.Net Sql Server login strings in a central location to ease implementation
    /// changes (disable tooltip in UI and eliminate <see cref="ConnectionVersionNotSupportedException"/>).</summary>
    Task<SqlServerTestResult> TestSqlServerConnectionAsync(
        string dataSource, (string UserId, string Password)? login, CancellationToken cancellationToken);

    /// <summary>Test a ADO.Net Sql Server login strings in a central location to ease implementation
    /// changes (disable tooltip in UI and eliminate <see cref="ConnectionVersionNotSupportedException"/>).</summary>
    /// <remarks><param name="connectionParams">The data source to connect to. Either this or
    /// <see cref="ConnectionParams"/> must
    /// be set and cannot both be set nor both not set to define the instance to connect to.</param>
    /// <param name="requiredTables">The tables that should exist in the named database, namely tables or views
    /// that the system is reading from or writing to that will cause a failure if missing.</param>
    /// <param name="cancellationToken"></param>
    /// <returns><see cref="SqlServerDbTestResult"/>.</returns></remarks>
    Task<SqlServerDbTestResult> TestSqlServerDatabaseAsync(
        SqlConnectionParams connectionParams,
        IReadOnlyList<SqlTableName> requiredTables,
        CancellationToken cancellationToken);
}
