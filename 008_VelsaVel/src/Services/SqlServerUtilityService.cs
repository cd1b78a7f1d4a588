/*
 * Singleton adapter that exposes three of SqlServerUtility's static methods through
 * ISqlServerUtilityService, passing every argument straight through so callers can depend on the
 * interface.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Services
{
    public sealed class SqlServerUtilityService : ISqlServerUtilityService
    {
        /// <summary>
        /// The single shared instance. The private constructor keeps any other instance from being
        /// created.
        /// </summary>
        public static SqlServerUtilityService Instance { get; } = new SqlServerUtilityService();

        public static ISqlServerUtilityService GetInstance()
        {
            return Instance;
        }

        public string GetConnectionString(string dataSource, string databaseName, bool integratedSecurity, string loginName, string loginPassword, int connectTimeoutInSeconds)
        {
            return SqlServerUtility.GetConnectionString( dataSource,  databaseName,  integratedSecurity,
                 loginName,  loginPassword,  connectTimeoutInSeconds);
        }

        /// <summary>
        /// Token behavior carries over unchanged: callers passing the same token share one cached
        /// discovery task.
        /// </summary>
        public Task<IReadOnlyList<string>> GetDataSourcesAsync(long token,  bool networkDiscovery, CancellationToken cancellationToken)
        {
            return SqlServerUtility.GetDataSourcesAsync( token,  networkDiscovery,  cancellationToken);
        }

        public Task<SqlServerTestResult> TestServerConnectionAndGetDatabaseNamesAsync(string connectionString, CancellationToken cancellationToken)
        {
            return SqlServerUtility.TestServerConnectionAndGetDatabaseNamesAsync( connectionString,  cancellationToken);
        }

        private SqlServerUtilityService() { }
    }
}
