/*
 * Immutable outcome of probing a SQL Server: the connection string that was tried, plus either the
 * database names found or an error message.
 */
using System.Collections.Generic;

namespace VelsaVel.Services
{
    public class SqlServerTestResult
    {
        public SqlServerTestResult(string connectionString, string errorMessage)
        {
            ConnectionString = connectionString;
            ErrorMessage = errorMessage;
        }

        public SqlServerTestResult(string connectionString, IReadOnlyList<string> databaseNames)
        {
            ConnectionString = connectionString;
            DatabaseNames = databaseNames;
        }

        public string ConnectionString { get; }
        public IReadOnlyList<string> DatabaseNames { get; }
        public string ErrorMessage { get; }
        /// <summary>
        /// Success is defined only by ErrorMessage being null. The database-list constructor leaves
        /// it null, so such a result succeeds even when the list is empty.
        /// </summary>
        public bool IsSuccess => ErrorMessage == null;
    }
}
