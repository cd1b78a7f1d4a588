/*
 * Reads repair orders and their status values from a Mitchell SQL Server database, opening a fresh
 * connection from ConnectionString on each call. GetRepairOrdersAsync runs one batch whose first
 * result set holds repair orders and whose second holds customer phones, then attaches the phones
 * to each order by customer id. RequiredTables and PrototypeConfig are shared by the database
 * test, the config-defaults lookup and MitchellSqlDiscovery. The source exposes no shop list and
 * returns no cached orders.
 */
using Microsoft.Data.SqlClient;
using VelsaVel.Config;
using VelsaVel.Model;
using Meldanor.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data.SqlServer.Mitchell
{
	/// <summary>
	/// A data source which interacts with a Mitchell database stored in a SQL Server database.
	/// </summary>
	public sealed class MitchellSqlDataSource : IDataSource, IRepairOrdersDataSource
	{
		private readonly ISqlServerUtilityService sqlUtility;
		
		public string      Name { get { return DataResources.Data_MitchellSql       ; } }
		public string WindowTitleName { get { return DataResources.Data_Mitchell_Title; } }

		public DatabaseType DatabaseType { get { return VelsaVel.DatabaseType.SqlServer; } }
		public TargetSystem TargetSystem { get { return VelsaVel.TargetSystem.MitchellSql; } }
		
		public string ConnectionString { get; }
		
		public IRepairOrdersDataSource RepairOrders { get { return this; } }
		/// <summary>
		/// Null, so this source offers no multiple-shop view; its queries also bind no shop id.
		/// </summary>
		public IMultipleShopDataSource        Shops { get { return null; } }
			
		public MitchellSqlDataSource( ISqlServerUtilityService sqlUtility, SqlConnectionParams sqlParams )
		{
			this.sqlUtility = sqlUtility ?? throw new ArgumentNullException( nameof(sqlUtility) );
			if( sqlParams == null ) throw new ArgumentNullException( nameof(sqlParams) );
			
			this.ConnectionString = sqlParams.ConnectionString;
		}
		
		/// <summary>
		/// Accepts any string, even one that may not connect; null becomes an empty string, so this
		/// constructor never leaves ConnectionString null.
		/// </summary>
		public MitchellSqlDataSource( ISqlServerUtilityService sqlUtility, String potentiallyInvalidConnectionString )
		{
			this.sqlUtility = sqlUtility ?? throw new ArgumentNullException( nameof(sqlUtility) );
			this.ConnectionString = potentiallyInvalidConnectionString ?? String.Empty;
		}

		/// <summary>
		/// Positional defaults handed to GetSqlServerConfigDefaultsAsync together with
		/// RequiredTables, and returned as-is by MitchellSqlDiscovery.
		/// </summary>
		internal static DataSourceDefaultConfig PrototypeConfig { get; } = new DataSourceDefaultConfig(
			TargetSystem.MitchellSql,
			false,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			true,
			true,
			false,
			false,
			false,
			true,
			true,
			true,
			false,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null
		);
		public System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(
			long token,
			bool networkDiscovery,
			CancellationToken cancellationToken
		)
		{
			return sqlUtility.GetSqlServerConfigDefaultsAsync( token, networkDiscovery, PrototypeConfig, RequiredTables, cancellationToken );
		}

		IDataSourceSignalRHttpRequestOptions IDataSource.SignalRHttpRequestOptions { get { return null; } }

		public IReadOnlyList<RepairOrder> GetCachedRepairOrders( RepairOrderStatus status )
		{
			// Returns null for every status, so no cached orders are offered and a caller has to
			// handle null.
			return null;
		}
		
		public async Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync( RepairOrderStatus status, CancellationToken cancellationToken )
		{
			if( status == null ) throw new ArgumentNullException( nameof(status) );

			using( SqlConnection conn = await this.sqlUtility.OpenNewConnectionAsync( this.ConnectionString, cancellationToken ).ConfigureAwait(false) )
			using( SqlCommand cmd = conn.CreateCommand() )
			{
				cmd.CommandText = RepairOrdersQuery.GetRepairOrdersSql();
				// Only @status is bound here; no shop id is sent with the batch.
				cmd.Parameters.Add( "@status", System.Data.SqlDbType.VarChar ).Value = status.DatabaseIdentifier;

				using( SqlDataReader rdr = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait(false) )
				{
					// Result sets are read in order, repair orders first and then customer phones;
					// the reader cannot go back, so this order must match the SQL batch.
					List<RepairOrderRow> repairOrders = await rdr.ReadListAsync( RepairOrdersQuery.ReadRepairOrderRowByColumnName, cancellationToken ).ConfigureAwait(false);
					
					// A batch that yields only one result set fails here with
					// InvalidOperationException rather than returning orders without phones.
					if( !await rdr.NextResultAsync( cancellationToken ).ConfigureAwait(false) ) throw new InvalidOperationException( "Couldn't read second result-set." );

					List<CustomerPhonesRow> customerPhones = await rdr.ReadListAsync( RepairOrdersQuery.ReadCustomerPhonesRowByColumnName, cancellationToken ).ConfigureAwait(false);

					// Rows whose phone converts to null are dropped before grouping, so a customer
					// with no usable phone gets no key at all. For example, rows (7, A), (7,
					// unusable) and (9, B) give {7: [A], 9: [B]}.
					IReadOnlyDictionary<Int32, IReadOnlyList<PhoneNumber>> phonesByCustomerId = customerPhones
						.Select( r => (CustId: r.CustId, PhoneNumber: r.ToPhoneNumberOrNull()) )
						.Where(  t => t.PhoneNumber != null )
						.GroupBy(
							keySelector    : t => t.CustId,
							elementSelector: t => t.PhoneNumber
						)
						.ToDictionary(
							keySelector     : grp => grp.Key,
							elementSelector : grp => (IReadOnlyList<PhoneNumber>)grp.ToList()
						);

					return repairOrders
						.Select( r => r.ToRepairOrder( phonesByCustomerId ) )
						.ToList();
				}
			}
		}

		public async Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync( CancellationToken cancellationToken )
		{
			using( SqlConnection conn = await this.sqlUtility.OpenNewConnectionAsync( this.ConnectionString, cancellationToken ).ConfigureAwait(false) )
			using( SqlCommand cmd = conn.CreateCommand() )
			{
				cmd.CommandText = StatusValuesQuery.GetStatusValuesSql();

				// Rows failing Phase.IsSet() are dropped and yield no status; each remaining row
				// carries its Count into the status built below.
				IReadOnlyList<StatusValuesRow> rows = (await cmd.ReadListAsync( StatusValuesQuery.ReadStatusValuesRowByColumnName, cancellationToken ).ConfigureAwait(false))
					.Where( r => r.Phase.IsSet() )
					.ToList();
				
				// Only the status text "RO" is the default status.
				return rows
					.Select( r => RepairOrderStatus.FromHumanReadableDatabaseText( r.Phase, r.Count, isDefault: r.Phase == "RO" ) )
					.ToList();
			}
		}
		
		/// <summary>
		/// Eight schema-qualified tables handed to the database test and to the config-defaults
		/// lookup.
		/// </summary>
		internal static IReadOnlyList<SqlTableName> RequiredTables { get; } = SqlTableName.CreateArray(
			"DMV.Make",
			"DMV.Model",
			"DMV.SubModel",
			"SM.Customers",
			"SM.RecordNumber",
			"SM.RepairOrder",
			"SM.RepairOrderPhase",
			"SM.Vehicle"
		);
		
		public Task<DatabaseTestResult> TestDatabaseAsync( CancellationToken cancellationToken )
		{
			return this.sqlUtility.TestSqlServerDatabaseAsync( this.ConnectionString, RequiredTables, cancellationToken );
		}
	}
}
