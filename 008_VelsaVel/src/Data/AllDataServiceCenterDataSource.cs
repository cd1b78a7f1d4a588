/*
 * Reads repair orders and their status counts from an AllData Service Center SQL Server database.
 * Current rows in dbo.ERC and archived rows in dbo.ERCHistory are merged. Discovery and connection
 * testing go to the injected SQL utility service, which receives the static default config and
 * required-table list. GetStatusValuesAsync yields statuses whose DatabaseIdentifier can be passed
 * back to GetRepairOrdersAsync to filter rows. Each query opens and disposes its own connection,
 * so the only state shared between calls is the ConnectionString.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Config;
using VelsaVel.Model;
using VelsaVel.Data.SqlServer;
using Meldanor.Utility;

namespace VelsaVel.Data
{
	public class AllDataServiceCenterDataSource : IDataSource, IRepairOrdersDataSource
	{
		/// <inheritdoc/>
		public string Name => DataResources.Data_AllDataServiceCenter;
		/// <inheritdoc/>
		public string WindowTitleName => DataResources.Data_AllDataServiceCenter;
		/// <inheritdoc/>
		public DatabaseType DatabaseType => DatabaseType.SqlServer;
		/// <inheritdoc/>
		public TargetSystem TargetSystem => TargetSystem.AllDataServiceCenter;
		/// <inheritdoc/>
		public string ConnectionString { get; set; }

		/// <inheritdoc/>
		IDataSourceSignalRHttpRequestOptions IDataSource.SignalRHttpRequestOptions => null;

		/// <summary>
		/// Handles discovery and database testing, so this class runs only its two repair-order
		/// queries directly.
		/// </summary>
		private readonly ISqlServerUtilityService sqlUtility;

		public AllDataServiceCenterDataSource( ISqlServerUtilityService sqlUtility, String potentiallyInvalidConnectionString )
		{
			this.sqlUtility = sqlUtility ?? throw new ArgumentNullException( nameof( sqlUtility ) );
			// A null connection string becomes empty rather than throwing; whether it works is
			// only found out when TestDatabaseAsync or a query runs.
			this.ConnectionString = potentiallyInvalidConnectionString ?? String.Empty;
		}

		/// <summary>What discovery offers and checks for this target system.</summary>
		internal static DataSourceDefaultConfig PrototypeConfig => _defaultConfig;

		/// <summary>
		/// These five tables are the ones the queries read; the same array is passed to both config
		/// discovery and TestDatabaseAsync.
		/// </summary>
		internal static IReadOnlyList<SqlTableName> RequiredTables => _requiredTables;
		/// <inheritdoc/>
		public IDueItemsDataSource DueItems => null;
		/// <inheritdoc/>
		public IRepairOrdersDataSource RepairOrders => this;
		/// <inheritdoc/>
		public IMultipleShopDataSource Shops => null;
		/// <inheritdoc/>
		public Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync( long token, bool networkDiscovery, CancellationToken cancellationToken ) => this.sqlUtility.GetSqlServerConfigDefaultsAsync( token, networkDiscovery, _defaultConfig, _requiredTables, cancellationToken );

		/// <inheritdoc/>
		public Task<DatabaseTestResult> TestDatabaseAsync( CancellationToken cancellationToken ) => this.sqlUtility.TestSqlServerDatabaseAsync( this.ConnectionString, _requiredTables, cancellationToken );

		/// <inheritdoc/>
		public IReadOnlyList<RepairOrder> GetCachedRepairOrders( RepairOrderStatus status ) => null;

		/// <inheritdoc/>
		public async Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync( RepairOrderStatus status, CancellationToken cancellationToken )
		{
			// A connection is created per call and disposed when the method ends, even if it fails
			// or is cancelled.
			using( var c = new System.Data.SqlClient.SqlConnection( this.ConnectionString ) )
			using( var cmd = c.CreateCommand() )
			{
				await c.OpenAsync( cancellationToken ).ConfigureAwait( false );

				// The union includes archived ERCHistory rows as well as current ERC rows. The
				// left joins keep a row even if its customer, vehicle or appointment is missing.
				// [Date] uses CreateDate when there is no appointment date. The numbered SQL
				// comments must match the reader ordinals used below.
				cmd.CommandText = @"
SELECT
	[ercAll].ERCID,         --  0 int
	[ercAll].RONumber,      --  1 int -- can be null

--	[app].AppointmentId,    --
	
	COALESCE(
		[app].AppointmentDate,
		[ercAll].CreateDate
	) AS [Date],            --  2 date -- Appointments are often NULL
	
	[ercAll].ERCStatus,     --  3 varchar(50)
	
--	[ercAll].CustomerId,    --  
	[cus].BusName,          --  4 varchar(100)?
	[cus].NameFirst,        --  5 varchar(20)?
	[cus].NameLast,         --  6 varchar(20)?
	[cus].Email,            --  7 varchar(50)?
	
	[cus].Phone,            --  8 varchar(20)?
	[cus].BusPhone,         --  9 varchar(20)?
	[cus].Cell,             -- 10 varchar(20)?
	[cus].Pager,            -- 11 varchar(20)?

--	[ercAll].VehicleId,     --
	[veh].Make,             -- 12 varchar(20)
	[veh].Model,            -- 13 varchar(50)
	[veh].[Year],           -- 14 char(4)
	[veh].License,          -- 15 varchar(10)
	[veh].VIN,              -- 16 varchar(20)
	[veh].CurrentMileage    -- 17 int
	
FROM
	(
		SELECT
			ERCID,
			CustomerId,
			VehicleId,
			ERCStatus,
			RONumber,
			CreateDate
		FROM
			dbo.ERC

		UNION ALL

		SELECT
			ERCID,
			CustomerId,
			VehicleId,
			ERCStatus,
			RONumber,
			CreateDate
		FROM
			dbo.ERCHistory

	) AS [ercAll]

	LEFT OUTER JOIN dbo.Appointment AS [app] ON [app].ERCID = [ercAll].ERCID
	LEFT OUTER JOIN dbo.Customer    AS [cus] ON [cus].CustomerID = [ercAll].CustomerID
	LEFT OUTER JOIN dbo.Vehicle     AS [veh] ON [veh].VehicleID = [ercAll].VehicleID

WHERE
	ERCStatus = @status

ORDER BY
	[Date] DESC
";
				
				// The filter is an exact match on the raw ERCStatus text, so the
				// DatabaseIdentifier must hold that column value.
				cmd.Parameters.Add( "@status", SqlDbType.VarChar ).Value = status.DatabaseIdentifier;

				using( var rdr = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait( false ) )
				{
					var ret = new List<RepairOrder>();
					while( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( false ) )
					{
						var erc = DalrevoIdentifier.FromNumber( rdr.GetInt32( 0 ) );
						// RONumber can be NULL, so the nullable overload is used here, unlike the
						// ERC id in column 0.
						var ro = DalrevoIdentifier.FromNumber( rdr.GetNullableInt32( 1 ) );
						var app = rdr.GetNullableDateTime( 2 );
						// Text fields shown to the user fall back to "", while phones and year
						// stay null so they can be told apart from blanks.
						var statusStr = rdr.GetNullableString( 3, "" );
						var bus = rdr.GetNullableString( 4, "" );
						var first = rdr.GetNullableString( 5, "" );
						var last = rdr.GetNullableString( 6, "" );
						var email = rdr.GetNullableString( 7, "" );
						var phone1 = rdr.GetNullableString( 8 );
						var phone2 = rdr.GetNullableString( 9 );
						var cell = rdr.GetNullableString( 10 );
						var pager = rdr.GetNullableString( 11 );
						var vm = rdr.GetNullableString( 12, "" );
						var vre = rdr.GetNullableString( 13, "" );
						// Year is char(4) text; RepairOrder.GetVehicleYear turns it into the
						// VehicleYear value.
						var vyy = rdr.GetNullableString( 14 );
						var vli = rdr.GetNullableString( 15, "" );
						var vvi = rdr.GetNullableString( 16, "" );
						var vmi = rdr.GetNullableInt32( 17 );

						// The mutable builder allows the initializer syntax and the CustomerPhones
						// collection initializer; the "AllData/" prefix is paired with the ERC id
						// in PrimaryKey.
						var item = new RepairOrderTemp()
						{
							PrimaryKeyPrefix = "AllData/",
							PrimaryKey = erc,
							RepairOrderNumber = ro,
							AppointmentAt = app,
							Status = statusStr,

							CustomerBusiness = bus,
							CustomerFirstName = first,
							CustomerLastName = last,
							CustomerEmail = email,

							CustomerPhones =
							{
								PhoneNumber.FromNullableString( "Phone", phone1 ),
								PhoneNumber.FromNullableString( "Business", phone2 ),
								PhoneNumber.FromNullableString( "Cell", cell ),
								PhoneNumber.FromNullableString( "Pager", pager ),
							},

							VehicleMake = vm,
							VehicleModel = vre,
							VehicleYear = RepairOrder.GetVehicleYear( vyy ),
							VehiclePlate = vli,
							VehicleVin = vvi,
							VehicleMileage = vmi,
						};
						ret.Add( item.ToImmutable() );
					}

					// If no ERC rows have the status, the result is an empty list, not null.
					return ret;
				}
			}
		}

		/// <inheritdoc/>
		public async Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync( CancellationToken cancellationToken )
		{
			using( var c = new System.Data.SqlClient.SqlConnection( this.ConnectionString ) )
			using( var cmd = c.CreateCommand() )
			{
				await c.OpenAsync( cancellationToken ).ConfigureAwait( false );

				// Statuses are counted across both tables; NULL statuses are grouped under the
				// literal 'None', so column 0 is never NULL and GetString is safe.
				cmd.CommandText = @"
SELECT
	COALESCE( ercstatus, 'None' ) AS ErcStatus,
	COUNT(*) AS [Count]
FROM
	(
		SELECT
			ERCStatus
		FROM
			dbo.ERC

		UNION ALL

		SELECT
			ERCStatus
		FROM
			dbo.ERCHistory

	) AS [allErc]
GROUP BY
	ErcStatus;";

				using( var rdr = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait( false ) )
				{
					var ret = new List<RepairOrderStatus>();
					while( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( false ) )
					{
						var raw = rdr.GetString( 0 );
						var count = rdr.GetInt32( 1 );

						// Whitespace-only statuses are dropped, and only the exact text "Open" is
						// marked as the default, so "open" is not.
						if( !string.IsNullOrWhiteSpace( raw ) )
							ret.Add( RepairOrderStatus.FromHumanReadableDatabaseText( raw, count, raw == "Open" ) );
					}
					// Runs after all rows are read, so EnsureDefault sees the complete list,
					// including when the tables are empty.
					RepairOrderStatus.EnsureDefault( ret, "Open" );
					return ret;
				}
			}
		}

		private static readonly DataSourceDefaultConfig _defaultConfig =
			new DataSourceDefaultConfig( TargetSystem.AllDataServiceCenter, false );
		private static readonly SqlTableName[] _requiredTables = SqlTableName.CreateArray( "Appointment", "Customer", "ERC", "ERCHistory", "Vehicle" );
	}
}
