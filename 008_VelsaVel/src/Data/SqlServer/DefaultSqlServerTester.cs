/*
 * Checks whether a SQL Server instance, or one database on it, can be reached. For the usual
 * connection and query failures it returns a result object instead of throwing. Both entry points
 * open a SqlConnection from a patched connection string and keep a stage message that is updated
 * just before each step. Each then runs one catalog query and collects its rows into the result.
 * The server check lists user databases, and the database check lists all tables and compares them
 * with a required set using SqlTableName's case-insensitive equality.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Data.SqlClient;

using DbConnection = System.Data.Common.DbConnection;
using DbDataReader = System.Data.Common.DbDataReader;
using DbCommand = System.Data.Common.DbCommand;

using static Sfcd.Utility.StringFormatExtensions;
using static Sfcd.Utility.CommonEnumerableExtensions;

namespace VelsaVel.Data.SqlServer
{
		public sealed class DefaultSqlServerTester : ISqlServerTester
		{
				/// <summary>
				/// These spans are passed to PatchConnectionString: five seconds for the
				/// server-level checks and three for the database check.
				/// </summary>
				private static readonly TimeSpan _5s = TimeSpan.FromSeconds( 5.0 );
				private static readonly TimeSpan _3s = TimeSpan.FromSeconds( 3.0 );

				/// <summary>
				/// This is the single shared instance. The private constructor keeps callers from
				/// creating others, and the type holds no per-call state.
				/// </summary>
				public static DefaultSqlServerTester Instance { get; } = new DefaultSqlServerTester();

				private DefaultSqlServerTester()
				{
				}

				#region TestSqlServerConnectionAsync

				/// <summary>
				/// Builds connection parameters for "master" from the data source plus either the
				/// SQL login or, when login is null, the default UseWindowsAuth value, then runs
				/// the shared server test.
				/// </summary>
				public async Task<SqlServerTestResult> TestSqlServerConnectionAsync( String dataSource, (String UserId, String Password)? login, CancellationToken cancellationToken )
				{
						SqlConnectionParams csb;
						if( login is not null )
						{
								csb = new( dataSource, "master", auth: login.Value, connectTimeout: _5s, additionalParameters: null );
						}
						else
						{
								csb = new( dataSource, "master", useWindowsAuth: default( UseWindowsAuth ), connectTimeout: _5s, additionalParameters: null );
						}

						return await this.TestSqlServerConnectionImplAsync( csb, cancellationToken ).ConfigureAwait( false );
				}

				public async Task<SqlServerTestResult> TestSqlServerConnectionAsync( SqlConnectionParams connectionParams, CancellationToken cancellationToken )
				{
						if( connectionParams is null ) throw new ArgumentNullException( nameof( connectionParams ) );

						return await this.TestSqlServerConnectionImplAsync( connectionParams, cancellationToken ).ConfigureAwait( false );
				}

				/// <summary>
				/// Returns a success result listing user databases, or a failure result built from
				/// the caught exception. Only SqlException, ArgumentException,
				/// InvalidOperationException and IOException are caught, so others, such as
				/// cancellation, propagate to the caller.
				/// </summary>
				private async Task<SqlServerTestResult> TestSqlServerConnectionImplAsync( SqlConnectionParams connectionParams, CancellationToken cancellationToken )
				{
						String ds = connectionParams.DataSource;
						String cs = connectionParams.ConnectionString;

						// stateMessage names the last step started, so a failure reports where it
						// stopped. For example, an error thrown by OpenAsync yields "Unable to
						// connect to MS SQL server "ds": " followed by the SqlException message.
						var stateMessage = "SqlConnection ctor failed: ";

						try
						{
								String cs2 = SqlConnectionStringBuilder2.PatchConnectionString( cs, null, null, null, null, null, _5s );
								using( SqlConnection cn = new SqlConnection( cs2 ) )
								using( SqlCommand cmd = cn.CreateCommand() )
								{
										stateMessage = "Unable to connect to MS SQL server \"{0}\": ".FmtInv( ds );

										await cn.OpenAsync( cancellationToken ).ConfigureAwait( false );

										stateMessage = "Unable to execute sys.databases query: ";

										// Excludes the four system databases and sorts by name, so
										// an instance with no user databases still succeeds, with
										// an empty list.
										cmd.CommandText = @"
SELECT
	d.[name]
FROM
	sys.databases AS d
WHERE
	d.[name] NOT IN ( N'master', N'tempdb', N'model', N'msdb' )
ORDER BY
	d.[name] ASC;";

										using( SqlDataReader rdr = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait( false ) )
										{
												List<String> databases = new List<String>();

												while( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( false ) )
												{
														databases.Add( rdr.GetString( 0 ) );
												}

												return new SqlServerTestResult( ds, cs, databaseNames: databases );
										} // using
								} // using
						}
						catch( SqlException sqlEx )
						{
								String msg = stateMessage + sqlEx.Message;
								return new SqlServerTestResult( ds, cs, msg, sqlEx );
						}
						catch( Exception ex ) when( ex is ArgumentException || ex is InvalidOperationException || ex is System.IO.IOException )
						{
								// The exception's message is not appended here: only the stage
								// text is stored, with the exception kept alongside it.
								return new SqlServerTestResult( ds, cs, stateMessage, ex );
						}
				}

				#endregion

				/// <summary>
				/// Succeeds only if every required table exists in the database, so an empty
				/// requiredTables list always passes once the query runs. A failure caused by an
				/// exception carries the tables read before the error.
				/// </summary>
				public async Task<SqlServerDbTestResult> TestSqlServerDatabaseAsync( SqlConnectionParams connectionParams, IReadOnlyList<SqlTableName> requiredTables, CancellationToken cancellationToken )
				{
						if( connectionParams is null ) throw new ArgumentNullException( nameof( connectionParams ) );
						if( requiredTables   is null ) throw new ArgumentNullException( nameof( requiredTables ) );

						String              ds               = connectionParams.DataSource;
						String              cs               = connectionParams.ConnectionString;
						String              db               = connectionParams.InitialCatalog;
						// The HashSet relies on SqlTableName's case-insensitive Equals and
						// GetHashCode, so "DBO.Users" and "dbo.users" match and duplicate rows
						// collapse.
						HashSet<SqlTableName> presentTables    = new HashSet<SqlTableName>();
						
						String stateMessage = "SqlConnection ctor failed.";
						try
						{
								String cs2 = SqlConnectionStringBuilder2.PatchConnectionString( connectionParams.ConnectionString, null, null, null, null, null, _3s );
								using( SqlConnection cn = new SqlConnection( cs2 ) )
								using( SqlCommand cmd = cn.CreateCommand() )
								{
										stateMessage = "Unable to connect to MS SQL server \"{0}\" and database \"{1}\".".FmtInv( ds, db );

										await cn.OpenAsync( cancellationToken ).ConfigureAwait( false );

										stateMessage = "Unable to execute INFORMATION_SCHEMA.TABLES query.";

										cmd.CommandText = @"
SELECT
	t.TABLE_SCHEMA,
	t.TABLE_NAME
FROM
	INFORMATION_SCHEMA.TABLES AS t;
";

										using( SqlDataReader rdr = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait( false ) )
										{
												while( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( false ) )
												{
														String scm = rdr.GetString( 0 );
														String tbl = rdr.GetString( 1 );

														presentTables.Add( new SqlTableName( scm, tbl ) );
												}
										}

										if( presentTables.Count == 0 )
										{
												// I guess this wasn't really an error... :-/
												stateMessage = "Zero tables found in INFORMATION_SCHEMA.TABLES.";
										}
								}
						}
						catch( Exception ex ) when( ex is ArgumentException || ex is InvalidOperationException || ex is SqlException || ex is System.IO.IOException )
						{
								// Holds the tables read before the failure, sorted by schema and
								// then table through SqlTableName.CompareTo.
								List<SqlTableName> actualTables = presentTables.OrderBy( t => t ).ToList();

								return SqlServerDbTestResult.FailedException( ds, db, cs, requiredTables, actualTables, stateMessage, ex );
						}

						{
								// If the fetching of db names succeeds, the following shouldn't throw an exception.

								List<SqlTableName> actualTables   = presentTables.OrderBy( t => t ).ToList();
								Boolean            allFound       = requiredTables.All( t => presentTables.Contains( t ) );
								if( allFound )
								{
										return SqlServerDbTestResult.Success( ds, db, cs, requiredTables, actualTables );
								}

								// Except uses the same case-insensitive equality and drops
								// duplicate entries in requiredTables. The result is sorted so the
								// failure message lists tables in a stable order.
								List<SqlTableName> missingTables = requiredTables.Except( actualTables ).OrderBy( t => t ).ToList();

								return SqlServerDbTestResult.FailedMissingTables( ds, db, cs, requiredTables, actualTables, missingTables );
						}
				}
		}
}
