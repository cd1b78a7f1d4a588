/*
 * Gathers SQL Server instance names from two sources. The first, used only when asked, is a
 * network broadcast through SqlDataSourceEnumerator. The second is the InstalledInstances registry
 * value under the local machine hive, read in the 32-bit view and, on a 64-bit OS, the 64-bit view
 * as well. Callers share one static scan per token: a call with the latest token gets that same
 * task, running or finished, and any other token starts a new scan that replaces it.
 */
using Microsoft.Win32;
using Meldanor.Utility;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Sql;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data.SqlServer
{
    public sealed class SqlDataSourceEnumerator2 : ISqlServerEnumerator
    {
        private SqlDataSourceEnumerator2()
        {
        }

        #region ISqlServerEnumerator implementation.
        public static SqlDataSourceEnumerator2 Instance { get; } = new SqlDataSourceEnumerator2();

        #pragma warning disable MA0004 // Use Task.ConfigureAwait
        /// <summary>
        /// A repeated token returns the stored task unchanged, so that call's networkDiscovery and
        /// cancellationToken are ignored and the result follows the arguments of the call that
        /// started the scan.
        /// </summary>
        public Task<IReadOnlyList<string>> GetDataSourcesAsync( long token, bool networkDiscovery, CancellationToken cancellationToken )
        {
            if ( token < 1 )
            {
                throw new ArgumentOutOfRangeException( nameof( token ), token, "Value cannot be less than 1." );
            }

            // The lock makes comparing and replacing the token and task one step, so two threads
            // passing the same new token share one scan instead of starting two.
            lock( _currentDiscoveryLock )
            {
                // The token field starts at 0, below any valid token, so the first call always
                // starts a scan.
                if ( token != _currentDiscoveryTaskToken )
                {
                    _currentDiscoveryTaskToken = token;
                    // An already cancelled token gives a cancelled task without running the scan,
                    // and later calls with the same token receive that cancelled task.
                    _currentDiscoveryTask = Task.Run( () => GetDataSourcesImpl( networkDiscovery, cancellationToken ), cancellationToken );
                    return _currentDiscoveryTask;
                }
                else
                {
                    if ( _currentDiscoveryTask == null )
                    {
                        throw new InvalidOperationException( "Encountered _currentDiscoveryTask == null." );
                    }
                    return _currentDiscoveryTask;
                }
            }
        }
        #pragma warning restore MA0004 // Use Task.ConfigureAwait


        private static IReadOnlyList<string> GetDataSourcesImpl( bool networkDiscovery, CancellationToken cancellationToken )
        {
            cancellationToken.ThrowIfCancellationRequested();
            HashSet<string> r = new HashSet<string>( StringComparer.OrdinalIgnoreCase );

            if ( networkDiscovery )
            {
                // The broadcast call blocks until it finishes and takes no cancellation token, so
                // cancellation is only noticed after it returns.
                using ( System.Data.DataTable networkInstances = System.Data.Sql.SqlDataSourceEnumerator.Instance.GetDataSources() )
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    foreach ( System.Data.DataRow row in networkInstances.Rows.Cast<System.Data.DataRow>() )
                    {
                        string serverName = row.IsNull( "ServerName" ) ? null : (string)row[ "ServerName" ];
                        string instanceName = row.IsNull( "InstanceName" ) ? null : (string)row[ "InstanceName" ];
                        // For example, DB1 and SQLEXPRESS give DB1\SQLEXPRESS, while a null
                        // InstanceName adds nothing because concatenating null yields an empty
                        // string, giving just DB1.
                        string serverInstance = serverName + ( instanceName != null ? @"\" + instanceName : null );
                        r.Add( serverInstance );
                    }
                }
            }

            GetLocalSqlServerInstanceNames( r );
            return r.OrderBy( s => s ).ToList();
        }

        private static void GetLocalSqlServerInstanceNames( System.Collections.Generic.ICollection<string> instances )
        {
            if ( instances == null ) throw new ArgumentNullException( nameof( instances ) );

            GetLocalSqlServerInstanceNames( RegistryView.Registry32, instances );
            if ( Environment.Is64BitOperatingSystem )
            {
                GetLocalSqlServerInstanceNames( RegistryView.Registry64, instances );
            }
        }

        private static void GetLocalSqlServerInstanceNames( RegistryView view, ICollection<string> instances )
        {
            if ( instances == null ) throw new ArgumentNullException( nameof( instances ) );

            // Registry access denials are swallowed, so an unreadable view adds no names instead
            // of failing the whole scan; other exceptions still propagate.
            try
            {
                using ( RegistryKey baseKey = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, view ) )
                using ( RegistryKey subKey = baseKey.OpenSubKey( @"SOFTWARE\Microsoft\Microsoft SQL Server", writable: false ) )
                {
                    string[] instanceNames;
                    if ( subKey != null && subKey.TryGetMultiStringValue( "InstalledInstances", out instanceNames ) )
                    {
                        foreach ( string instanceName in instanceNames )
                        {
                            // The default instance is addressed as (local), and a named instance
                            // such as SQLEXPRESS becomes (local)\SQLEXPRESS.
                            if ( @"MSSQLSERVER".EqualsIns( instanceName ) )
                            {
                                instances.Add( "(local)" );
                            }
                            else
                            {
                                instances.Add( @"(local)\" + instanceName );
                            }
                        }
                    }
                }
            }
            catch ( UnauthorizedAccessException )
            {
            }
            catch ( System.Security.SecurityException )
            {
            }
        }
        #endregion

        private static readonly object _currentDiscoveryLock = new object();
        /// <summary>
        /// Holds the token of the most recent scan, paired with _currentDiscoveryTask; both are
        /// read and written only under _currentDiscoveryLock.
        /// </summary>
        private static long _currentDiscoveryTaskToken = 0;
        private static Task<IReadOnlyList<string>> _currentDiscoveryTask;
    }
}
