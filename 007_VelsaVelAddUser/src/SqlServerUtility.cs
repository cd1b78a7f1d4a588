/*
 * Builds one list of SQL Server instances from two sources: rows reported by the network data
 * source enumerator, and instance names read from the local machine's registry. Both sources
 * produce their entries through SqlServerInstance.TryParseConnectionStringDataSource, and any
 * entry it rejects is left out. The combined list is then sorted. No duplicate check is made, so
 * an instance found by both sources appears twice.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sql;
using Microsoft.Win32;
using Sfcd.Utility;

namespace VelsaVel.AddUser
{
    /// <summary>
    /// Miscellaneous utility methods for SQL Server.
    /// </summary>
    internal static class SqlServerUtility
    {
        /// <summary>
        /// Asynchronously gets information about all available SQL Server instances.
        /// </summary>
        /// <param name="cancellationToken">
        /// An optional cancellation token used to cancel the asynchronous operation.
        /// </param>
        /// <returns>
        /// A <see cref="Task"/> object that represents the asynchronous operation.
        /// </returns>
        public static Task<IReadOnlyList<SqlServerInstance>> GetSqlServerInstancesAsync(CancellationToken cancellationToken)
        {
            // The token is given only to Task.Run. It can stop the work from starting, but it
            // cannot interrupt an enumeration that is already running.
            return Task.Run(GetSqlServerInstances, cancellationToken);
        }

        /// <summary>
        /// Gets information about all available SQL Server instances.
        /// </summary>
        public static IReadOnlyList<SqlServerInstance> GetSqlServerInstances()
        {
            List<SqlServerInstance> list = new();

            DbDataSourceEnumerator dataSourceEnumerator = SqlDataSourceEnumerator.Instance;

            System.Data.DataTable rows = dataSourceEnumerator.GetDataSources();

            foreach (System.Data.DataRow tableRow in rows.Rows)
            {
                // The comment argument records where this entry came from. A row whose server and
                // instance text does not parse becomes null and is skipped below.
                SqlServerInstanceRow rowObj = new(tableRow);
                SqlServerInstance? instance = rowObj.TryConvertToSqlServerInstance(nameof(SqlDataSourceEnumerator));

                if (instance is not null)
                {
                    list.Add(instance);
                }
            }

            // Add back in local instances, because SqlDataSourceEnumerator only reports instances broadcast by a SQL Browser server.
            // This is only obtainable reliably by reading the registry.
            list.AddRange(GetLocalSqlServerInstances());

            // The sort compares data source names ordinally and ignores case, so "(LOCAL)\A" and
            // "(local)\a" count as equal.
            list.Sort((x, y) => StringComparer.OrdinalIgnoreCase.Compare(x.DataSourceName, y.DataSourceName));

            return list;
        }

        private static List<SqlServerInstance> GetLocalSqlServerInstances()
        {
            List<SqlServerInstance> list = new();

            try
            {
                // https://msdn.microsoft.com/en-us/library/ms143547(v=sql.110).aspx
                using (RegistryKey localMachine = Registry.LocalMachine)
                using (RegistryKey? sqlServerKey = localMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server", false))
                {
                    // This reads the native registry view. The block below reads the Wow6432Node
                    // view that 32-bit installs use on 64-bit Windows. Each read has its own try
                    // block, so a failure in one still lets the other add its results.
                    ReadInstanceNames(sqlServerKey, list);
                }
            }
            catch (Exception ex) when (ex is System.Security.SecurityException or UnauthorizedAccessException or System.IO.IOException)
            {
                // Ignore
            }

            try
            {
                using (RegistryKey localMachine = Registry.LocalMachine)
                using (RegistryKey? sqlServerKey = localMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server", false))
                {
                    ReadInstanceNames(sqlServerKey, list);
                }
            }
            catch (Exception ex) when (ex is System.Security.SecurityException or UnauthorizedAccessException or System.IO.IOException)
            {
                // Ignore
            }

            return list;
        }

        private static void ReadInstanceNames(RegistryKey? sqlServerKey, List<SqlServerInstance> list)
        {
            // OpenSubKey returns null when the key is missing, which means SQL Server is not
            // installed in that view.
            if (sqlServerKey is not null)
            {
                object value = sqlServerKey.GetValue("InstalledInstances");

                // GetValueKind throws IOException when the value is absent. The callers' exception
                // filters catch it, so that view adds nothing.
                if (sqlServerKey.GetValueKind("InstalledInstances") == RegistryValueKind.MultiString)
                {
                    if (value is string[] array)
                    {
                        foreach (string textItem in array)
                        {
                            // Each name becomes a local data source; for example, SQLEXPRESS
                            // becomes "(local)\SQLEXPRESS".
                            string fakeDataSource = $@"(local)\{textItem}";
                            SqlServerInstance? instance = SqlServerInstance.TryParseConnectionStringDataSource("InstalledInstances", fakeDataSource);

                            if (instance is not null)
                            {
                                list.Add(instance);
                            }
                        }
                    }
                }
            }
        }
    }
}
