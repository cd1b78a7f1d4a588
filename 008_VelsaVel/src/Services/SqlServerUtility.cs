/*
 * Finds SQL Server instances, keeps those reachable, and returns connection strings for their
 * databases that contain a required set of tables. Instance names come from GetDataSourcesImpl,
 * which merges optional network enumeration with the local registry. That slow step is shared
 * through GetDataSourcesAsync, which caches one task per caller-supplied token under a lock. Each
 * instance is then probed against master to list user databases, and each database is checked for
 * its tables. Both probe phases run concurrently. GetConnectionString builds fresh strings, and
 * SetConnectionString overrides chosen parts of an existing one, which is how the probes get their
 * 5-second timeout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Config;
using VelsaVel.Data;
using Sfcd.Utility;

namespace VelsaVel.Services
{
    public static class SqlServerUtility
    {
        #region Public Methods

        #region Auto-Discovery

        public static async Task<IReadOnlyList<DataSourceDefaultConfig>> GetSqlServerConfigDefaultsAsync(
            long token, bool networkDiscovery, DataSourceDefaultConfig defaultConfig, SqlTableName[] requiredTables,
            CancellationToken cancellationToken)
        {
            // Passing a null credential makes every candidate string use integrated security.
            var sqlServers = await AutodiscoverSqlServersAsync(token, networkDiscovery, null, requiredTables,
                cancellationToken)
                .ConfigureAwait(false);

            if (sqlServers.Count == 0)
            {
                return DataSourceUtility.CreateDefaultConfigResult(defaultConfig);
            }

            // Each discovered connection string yields a copy of the default config built from it.
            // If none was found, the fallback above is returned instead.
            var defaultConfigs = sqlServers
                .Select(cs => new DataSourceDefaultConfig(defaultConfig, true, cs))
                .ToList();

            if (defaultConfigs.Count == 0)
            {
                defaultConfigs.Add(defaultConfig);
            }

            return defaultConfigs;
        }

        public static async Task<IReadOnlyList<string>> AutodiscoverSqlServersAsync(
            long token, bool networkDiscovery, NetworkCredential credential, SqlTableName[] tableNames,
            CancellationToken cancellationToken)
        {
            // Each instance gets a probe string on the master catalog with a 1-second connect
            // timeout. The probe itself raises that to 5 seconds through SetConnectionString.
            var sqlServers = (await GetDataSourcesAsync( token, networkDiscovery, cancellationToken)
                .ConfigureAwait(false))
                .Select(
                    sqlServer => new
                    {
                        SqlServer = sqlServer,
                        SqlServerTestConnectionString = SqlServerUtility.GetConnectionString(sqlServer, "master", credential == null,
                            credential?.UserName,
                            credential?.Password, 1)
                    })
                .Select(async t =>
                {
                    var sqlServer = t.SqlServer;
                    var serverTestResult = await SqlServerUtility
                        .TestServerConnectionAndGetDatabaseNamesAsync(t.SqlServerTestConnectionString, cancellationToken)
                        .ConfigureAwait(false);
                    return new { SqlServer = sqlServer, SqlServerTestResult = serverTestResult };
                })
                .ToList();
            // All server probes run at once. Awaiting WhenAll before reading Result keeps Result
            // from blocking, and an exception not turned into a failed result by the probe makes
            // the whole discovery throw here.
            await Task.WhenAll(sqlServers).ConfigureAwait(false);
            // Unreachable servers are dropped, and every database listed by a reachable server
            // becomes a candidate string. The returned strings keep the 1-second timeout; only the
            // probes ran with 5 seconds.
            var connectionStrings = sqlServers.Select(t => t.Result)
                .Where(testResult => testResult.SqlServerTestResult.IsSuccess)
                .SelectMany(testResult => testResult.SqlServerTestResult.DatabaseNames
                    .Select(dbName => GetConnectionString(testResult.SqlServer, dbName,
                        credential == null, credential?.UserName, credential?.Password, 1)))
                .ToList()
                .Select(async cs =>
                {
                    var testResult = await SqlServerUtility.TestDatabaseAsync(cs, tableNames, cancellationToken)
                        .ConfigureAwait(false);
                    return new { ConnectionString = cs, DBTestResult = testResult };
                })
                .ToList();
            // The second concurrent phase. For example, with two servers, one unreachable and the
            // other holding databases A and B where only A has every required table, the result is
            // the single string for A.
            await Task.WhenAll(connectionStrings).ConfigureAwait(false);
            var result = connectionStrings
                .Where(pair => pair.Result.DBTestResult.IsSuccess)
                .Select(pair => pair.Result.ConnectionString)
                .ToList();
            return result;
        }

        /// <summary>
        /// GetDataSourcesAsync is very slow, so let's cache the value
        /// so we only calculate it the first time.  Note that this is
        /// is used with a token so that the callers of this method 
        /// don't need to know about each other.
        /// </summary>
        static Task<IReadOnlyList<string>> _currentDiscoveryTask;
        /// <summary>
        /// Guards the token and task together, so two callers arriving at once cannot both start an
        /// enumeration.
        /// </summary>
        static readonly object _currentDiscoveryLock = new object();
        /// <summary>
        /// Token of the discovery held in _currentDiscoveryTask. A call with a different token
        /// replaces both.
        /// </summary>
        static long _currentDiscoveryTaskToken = 0;
        /// <summary>
        /// A call with the same token returns the cached task as is. That task was built from the
        /// first caller's networkDiscovery and cancellationToken, so later arguments are ignored,
        /// and a faulted or cancelled task stays cached for that token.
        /// </summary>
        public static Task<IReadOnlyList<string>> GetDataSourcesAsync(long token, bool networkDiscovery, CancellationToken cancellationToken)
        {
            lock (_currentDiscoveryLock)
            {
                if (token != _currentDiscoveryTaskToken)
                {
                    _currentDiscoveryTaskToken = token;
                    // Task.Run moves the blocking enumeration off the calling thread.
                    _currentDiscoveryTask = Task.Run(() => GetDataSourcesImpl(networkDiscovery, cancellationToken), cancellationToken)
                        .WithWaitCancellation(cancellationToken);
                    return _currentDiscoveryTask;
                }
                return _currentDiscoveryTask;
            }
        }

        #endregion Auto-Discovery

        /// <summary>
        /// Reads every schema and table pair in the database and compares it with the required
        /// list. The lookup uses SqlTableName equality, which is ordinal and case-sensitive, so a
        /// requirement of DBO.Orders does not match dbo.Orders.
        /// </summary>
        public static async Task<DatabaseTestResult> TestDatabaseAsync(string connectionString, IEnumerable<SqlTableName> requiredTables, CancellationToken cancellationToken)
        {
            var presentTables = new HashSet<SqlTableName>();

            try
            {
                // Forces a 5-second connect timeout whatever the incoming string specifies.
                var connStrBldr = SetConnectionString(connectionString,
                    connectTimeoutInSeconds: 5);
                using (var cn = new SqlConnection(connStrBldr))
                using (var cmd = cn.CreateCommand())
                {

                    await cn.OpenAsync(cancellationToken).ConfigureAwait(false);

                    cmd.CommandText =
                            @"
SELECT
	TABLE_SCHEMA,
	TABLE_NAME
FROM
	INFORMATION_SCHEMA.TABLES
ORDER BY
	TABLE_SCHEMA,
	TABLE_NAME
";
                    using (var rdr = await cmd.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
                    {
                        while (await rdr.ReadAsync(cancellationToken).ConfigureAwait(false))
                        {
                            var schemaName = rdr.GetString(0);
                            var tableName = rdr.GetString(1);
                            presentTables.Add(new SqlTableName(schemaName, tableName));
                        }
                    }
                }
            }
            catch (SqlException ex)
            {
                // Only SqlException becomes a failed result, keeping the exception. Other
                // exceptions propagate to the caller.
                return new DatabaseTestResult(
                    "Could not enumerate tables in database.",
                    ex);
            }

            // Names are collected as schema.table. For example, with dbo.A and dbo.B required and
            // only dbo.A present, the message lists dbo.B. An empty required list succeeds once
            // enumeration works.
            var missingTables = new List<string>();
            foreach (var tableName in requiredTables)
            {
                if (!presentTables.Contains(tableName))
                {
                    missingTables.Add(tableName.ToString());
                }
            }

            if (missingTables.Count > 0)
            {
                return new DatabaseTestResult(
                    DataResources.Utility_Test_TablesDoNotExist.FormatCurrent(LocalizationUtility.CommaList(missingTables))
                    );
            }
            else
            {
                return DatabaseTestResult.Success;
            }
        }

        /// <summary>
        /// Returns the caller's original string in the result, not the 5-second variant used to
        /// connect. InvalidOperationException and SqlException both become error results carrying
        /// the exception message.
        /// </summary>
        public static async Task<SqlServerTestResult> TestServerConnectionAndGetDatabaseNamesAsync(string connectionString, CancellationToken cancellationToken)
        {
            try
            {
                var connStrBldr = SetConnectionString(connectionString,
                    connectTimeoutInSeconds: 5);
                using (var cn = new SqlConnection(connStrBldr))
                using (var cmd = cn.CreateCommand())
                {
                    // The four system databases are excluded, so only user databases become
                    // candidates, in name order.
                    cmd.CommandText =
                            @"
SELECT
	[name]
FROM
	sys.databases
WHERE
	[name] NOT IN ('master', 'tempdb', 'model', 'msdb')
ORDER BY
	[name] ASC;";

                    await cn.OpenAsync(cancellationToken).ConfigureAwait(false);
                    using (var rdr = await cmd.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
                    {
                        var databases = new List<string>();
                        while (await rdr.ReadAsync(cancellationToken).ConfigureAwait(false))
                        {
                            databases.Add(rdr.GetString(0));
                        }
                        return new SqlServerTestResult(connectionString, databases);
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                return new SqlServerTestResult(connectionString,
                    ex.Message);
            }
            catch (SqlException ex)
            {
                return new SqlServerTestResult(connectionString,
                    ex.Message);
            }
        }

        #endregion Methods

        #region Private Methods

        /// <summary>
        /// A null data source or database name becomes empty. A timeout of zero or less leaves the
        /// builder's default in place.
        /// </summary>
        public static string GetConnectionString(
            string dataSource, string databaseName,
            bool integratedSecurity,
            string loginName, string loginPassword,
            int connectTimeoutInSeconds)
        {
            var connStrBldr = new SqlConnectionStringBuilder();
            connStrBldr.DataSource = dataSource ?? "";
            if (connectTimeoutInSeconds > 0)
            {
                connStrBldr.ConnectTimeout = connectTimeoutInSeconds;
            }
            connStrBldr.InitialCatalog = databaseName ?? "";
            // The assignment sets IntegratedSecurity and the branch tests its new value. A user
            // name and password are written only when integrated security is off, and each null
            // becomes an empty string.
            if (!(connStrBldr.IntegratedSecurity = integratedSecurity))
            {
                connStrBldr.UserID = loginName ?? "";
                connStrBldr.Password = loginPassword ?? "";
            }
            return connStrBldr.ToString();
        }

        /// <summary>
        /// Parses an existing string and overrides only the arguments that are non-null or have a
        /// value. Anything passed as null keeps the value already in the string.
        /// </summary>
        public static string SetConnectionString(string connectionString,
            string dataSource = null, string databaseName = null,
            bool? integratedSecurity = null, string loginName = null,
            string loginPassword = null, int? connectTimeoutInSeconds = null)
        {
            var connStrBldr = new SqlConnectionStringBuilder(connectionString);

            if (dataSource != null) connStrBldr.DataSource = dataSource;
            if (databaseName != null) connStrBldr.InitialCatalog = databaseName;
            if (integratedSecurity.HasValue) connStrBldr.IntegratedSecurity = integratedSecurity.Value;
            if (loginName != null) connStrBldr.UserID = loginName;
            if (loginPassword != null) connStrBldr.Password = loginPassword;
            if (connectTimeoutInSeconds.HasValue) connStrBldr.ConnectTimeout = connectTimeoutInSeconds.Value;

            return connStrBldr.ToString();
        }

        /// <summary>
        /// The set ignores case, so the same instance reported by the network and by the registry
        /// is kept once. The final list is sorted.
        /// </summary>
        private static IReadOnlyList<string> GetDataSourcesImpl(
            bool networkDiscovery,
            CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var instanceNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            if (networkDiscovery)
            {
                // Blocking network enumeration. Cancellation is checked only before and after it,
                // not during.
                var table = SqlDataSourceEnumerator.Instance.GetDataSources();
                cancellationToken.ThrowIfCancellationRequested();

                foreach (DataRow row in table.Rows)
                {
                    var server = row.IsNull("ServerName") ? null : (string)row["ServerName"];
                    var instance = row.IsNull("InstanceName") ? null : (string)row["InstanceName"];
                    // The name is the server alone when there is no instance name, otherwise
                    // server\instance. For example, HOST and SQLEXPRESS give HOST\SQLEXPRESS.
                    var instanceName = server + (instance != null ? @"\" + instance : null);
                    instanceNames.Add(instanceName);
                }
            }

            // 32-bit and 64-bit installations register under separate registry views, so both are
            // read on a 64-bit OS.
            GetLocalSqlServerInstanceNames(Microsoft.Win32.RegistryView.Registry32, instanceNames);
            if (Environment.Is64BitOperatingSystem)
            {
                GetLocalSqlServerInstanceNames(Microsoft.Win32.RegistryView.Registry64, instanceNames);
            }

            return instanceNames
                .OrderBy(s => s)
                .ToList();
        }

        private static void GetLocalSqlServerInstanceNames(
            Microsoft.Win32.RegistryView view,
            HashSet<string> list)
        {
            // A SecurityException while reading the registry adds nothing and ends the lookup
            // quietly.
            try
            {
                using (var baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(
                    Microsoft.Win32.RegistryHive.LocalMachine,
                    view))
                using (var instanceKey = baseKey.OpenSubKey(
                    @"SOFTWARE\Microsoft\Microsoft SQL Server"))
                {
                    // No SQL Server key means no local instances in this view.
                    if (instanceKey == null) return;
                    var value = instanceKey.GetValue("InstalledInstances");
                    // Only a multi-string value is cast to string[]. Any other kind is ignored.
                    if ((value != null) &&
                        (instanceKey.GetValueKind("InstalledInstances") == Microsoft.Win32.RegistryValueKind.MultiString))
                    {
                        foreach (string instanceName in (string[])value)
                        {
                            // The default instance MSSQLSERVER is addressed as (local), while a
                            // named instance such as SQLEXPRESS becomes (local)\SQLEXPRESS.
                            if (String.Equals("MSSQLSERVER", instanceName, StringComparison.OrdinalIgnoreCase))
                            {
                                list.Add(@"(local)");
                            }
                            else
                            {
                                list.Add(@"(local)\" + instanceName);
                            }
                        }
                    }
                }
            }
            catch (SecurityException)
            {
            }
        }

        #endregion Private Methods
    }
}
