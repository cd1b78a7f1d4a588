using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Data.SqlClient;

using VelsaVel.Config;

namespace VelsaVel.Data.SqlServer
{
	/// <summary>
	/// Opens connections and discovers SQL Server databases through the registered
	/// <see cref="ISqlServerEnumerator"/> (which servers there are) and <see cref="ISqlServerTester"/>
	/// (which databases a server has, and whether one holds the required tables).
	/// </summary>
	public sealed class DefaultSqlServerUtilityService : ISqlServerUtilityService
	{
		private readonly ISqlServerTester     tester;
		private readonly ISqlServerEnumerator enumerator;

		public DefaultSqlServerUtilityService( ISqlServerTester tester, ISqlServerEnumerator enumerator )
		{
			this.tester     = tester     ?? throw new ArgumentNullException( nameof( tester ) );
			this.enumerator = enumerator ?? throw new ArgumentNullException( nameof( enumerator ) );
		}

		/// <summary>The connection string must name a data source, a database and a login (see <see cref="SqlConnectionParams.Parse"/>).</summary>
		public async Task<SqlConnection> OpenNewConnectionAsync( String connectionString, CancellationToken cancellationToken )
		{
			SqlConnectionParams p = SqlConnectionParams.Parse( connectionString );

			SqlConnection c = new SqlConnection( p.ConnectionString );
			try
			{
				await c.OpenAsync( cancellationToken ).ConfigureAwait( false );
				return c;
			}
			catch
			{
				c.Dispose();
				throw;
			}
		}

		public Task<IReadOnlyList<String>> AutodiscoverSqlServersAsync( Int64 token, Boolean networkDiscovery, CancellationToken cancellationToken )
		{
			return this.enumerator.GetDataSourcesAsync( token, networkDiscovery, cancellationToken );
		}

		/// <summary>
		/// A null login means Windows authentication. Every server is asked for its databases, then
		/// every database is tested for the required tables, all at once; only databases that pass
		/// are returned.
		/// </summary>
		public async Task<IReadOnlyList<SqlConnectionStringBuilder>> AutodiscoverSqlServersAsync( Int64 token, Boolean networkDiscovery, (String UserId, String Password)? login, IReadOnlyList<SqlTableName> tableNames, CancellationToken cancellationToken )
		{
			IReadOnlyList<String> dataSources = await this.AutodiscoverSqlServersAsync( token, networkDiscovery, cancellationToken ).ConfigureAwait( false );

			SqlServerTestResult[] servers = await Task.WhenAll( dataSources.Select( ds => this.tester.TestSqlServerConnectionAsync( ds, login, cancellationToken ) ) ).ConfigureAwait( false );

			OneOf<UseWindowsAuth, (String UserID, String Password)> auth = login is { } l ? l : default( UseWindowsAuth );

			SqlServerDbTestResult[] databases = await Task.WhenAll( servers
				.Where( s => s.IsSuccess )
				.SelectMany( s => s.DatabaseNames.Select( db => new SqlConnectionParams( s.DataSource, db, auth ) ) )
				.Select( p => this.tester.TestSqlServerDatabaseAsync( p, tableNames, cancellationToken ) )
			).ConfigureAwait( false );

			return databases
				.Where( d => d.IsSuccess )
				.Select( d => new SqlConnectionStringBuilder( d.ConnectionString ) )
				.ToList();
		}

		public async Task<DatabaseTestResult> TestSqlServerDatabaseAsync( String connectionString, IReadOnlyList<SqlTableName> requiredTables, CancellationToken cancellationToken )
		{
			if( !SqlConnectionParams.TryCreateFromConnectionString( connectionString, out SqlConnectionParams? p ) )
			{
				return new DatabaseTestResult( "The SQL Server connection string must set 'Data Source' and 'Initial Catalog', and either 'Integrated Security=true' or 'User ID'." );
			}

			SqlServerDbTestResult result = await this.tester.TestSqlServerDatabaseAsync( p, requiredTables, cancellationToken ).ConfigureAwait( false );
			return result.ToDatabaseTestResult();
		}

		/// <summary>
		/// Windows authentication is tried, as the discovered connection strings carry it. When no
		/// database qualifies, the prototype's own default result is returned.
		/// </summary>
		public async Task<IReadOnlyList<DataSourceDefaultConfig>> GetSqlServerConfigDefaultsAsync( Int64 token, Boolean networkDiscovery, DataSourceDefaultConfig defaultConfig, IReadOnlyList<SqlTableName> requiredTables, CancellationToken cancellationToken )
		{
			if( defaultConfig is null ) throw new ArgumentNullException( nameof( defaultConfig ) );

			IReadOnlyList<SqlConnectionStringBuilder> found = await this.AutodiscoverSqlServersAsync( token, networkDiscovery, login: null, requiredTables, cancellationToken ).ConfigureAwait( false );
			if( found.Count == 0 )
			{
				return DataSourceUtility.CreateDefaultConfigResult( defaultConfig );
			}

			return found
				.Select( csb => new DataSourceDefaultConfig( defaultConfig, true, csb.ConnectionString ) )
				.ToList();
		}
	}
}
