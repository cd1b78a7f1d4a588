/*
 * Reads open estimates from a SQL Server database for the Vast target system and exposes them as
 * repair orders grouped by date-based statuses. GetStatusValuesAsync counts estimates per status
 * in one batch and returns a RepairOrderStatus for each. GetRepairOrdersAsync takes one of those
 * statuses back and uses its DatabaseIdentifier to pick the filter for the listing query. Both
 * queries get their date values from VastStatus.AddDateParameters, which must run before execution
 * because the SQL names its parameters. Discovery and connection tests are handed to the injected
 * SQL utility together with the two tables the queries read.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Config;
using VelsaVel.Model;
using VelsaVel.Data.SqlServer;
using Sfcd.Utility;
using static VelsaVel.Extensions;

namespace VelsaVel.Data
{
	public class VastDataSource
		: IDataSource, IRepairOrdersDataSource
	{
		/// <summary>
		/// Prototype passed to SQL Server discovery; it carries only the target system and no
		/// connection string.
		/// </summary>
		private static readonly DataSourceDefaultConfig _defaultConfig = new DataSourceDefaultConfig(
				targetSystem:               TargetSystem.Vast,

				connectionString:           null
			);

		/// <summary>
		/// The two tables that the listing query reads; discovery and TestDatabaseAsync check a
		/// database against this list.
		/// </summary>
		private static readonly SqlTableName[] _requiredTables = SqlTableName.CreateArray(
				"ESTMTEHDR",
				"ESTIMATE_INVOICE_LOG"
			);

		public string Name      => DataResources.Data_Vast;
		public string WindowTitleName => DataResources.Data_Vast;

		public DatabaseType    DatabaseType => DatabaseType.SqlServer;
		public TargetSystem     TargetSystem => TargetSystem.Vast;

		/// <summary>
		/// Only repair orders are offered: RepairOrders returns this instance, while DueItems and
		/// Shops are null.
		/// </summary>
		public IDueItemsDataSource      DueItems => null;
		public IRepairOrdersDataSource  RepairOrders => this;
		public IMultipleShopDataSource  Shops => null;

		public String ConnectionString { get; set; }

		/// <inheritdoc/>
		IDataSourceSignalRHttpRequestOptions IDataSource.SignalRHttpRequestOptions => null;

		private readonly ISqlServerUtilityService sqlUtility;

		/// <summary>
		/// A null SQL utility throws at once, while a null connection string becomes empty. The
		/// string is not checked in this constructor, only when a query or TestDatabaseAsync opens
		/// a connection with it.
		/// </summary>
		public VastDataSource( ISqlServerUtilityService sqlUtility, String potentiallyInvalidConnectionString )
		{
			this.sqlUtility = sqlUtility ?? throw new ArgumentNullException( nameof( sqlUtility ) );
			this.ConnectionString = potentiallyInvalidConnectionString ?? String.Empty;
		}

		/// <summary>What discovery offers and checks for this target system.</summary>
		internal static DataSourceDefaultConfig PrototypeConfig => _defaultConfig;

		internal static IReadOnlyList<SqlTableName> RequiredTables => _requiredTables;

		public Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(long token, Boolean networkDiscovery, CancellationToken cancellationToken)
		{
			return this.sqlUtility.GetSqlServerConfigDefaultsAsync( token, networkDiscovery, _defaultConfig, _requiredTables, cancellationToken );
		}

		public Task<DatabaseTestResult> TestDatabaseAsync( CancellationToken cancellationToken )
		{
			return this.sqlUtility.TestSqlServerDatabaseAsync( this.ConnectionString, _requiredTables, cancellationToken );
		}

		/// <summary>
		/// No cache is kept, so this returns null for every status.
		/// </summary>
		public IReadOnlyList<RepairOrder> GetCachedRepairOrders(RepairOrderStatus status)
		{
			return null;
		}

		/// <summary>
		/// Opens a new connection per call and returns every matching row, newest estimate number
		/// first. Each order is tagged with the requested status's DatabaseIdentifier.
		/// </summary>
		public async Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync(RepairOrderStatus status, CancellationToken cancellationToken = default(CancellationToken))
		{
			// This filter leaves out phone and quick quotes; only AllEstimates drops it.
			String filter1 = "PHONE_QUOTE = 0 AND QUICK_QUOTE = 0";
			String filter2;
			// The identifiers match the VastStatus names that GetStatusValuesAsync gives its
			// statuses. "All" and any other value fall to the default, which keeps the quote
			// filter and adds the always-true 1=1.
			switch( status.DatabaseIdentifier )
			{
				case VastStatus.Today   : filter2 = VastStatus.TodayQuery;   break;
				case VastStatus.Tomorrow: filter2 = VastStatus.TomorrowQuery;   break;
				case VastStatus.Yesterday: filter2 = VastStatus.YesterdayQuery; break;
				case VastStatus.Week    : filter2 = VastStatus.WeekQuery;    break;
				case VastStatus.AllEstimates: filter1 = ""; filter2 = ""; break;
				default                 : filter2 = "1=1"; break;
			}

			// An empty filter also drops its AND. For Today, the WHERE becomes the STATUS and
			// Waiting_STATUS tests, then AND PHONE_QUOTE = 0 AND QUICK_QUOTE = 0, then AND (
			// [BRINGUP_DATE] = @today ). For AllEstimates only the first two tests remain. Only
			// constant text is concatenated; dates travel as parameters.
			String sql = @"
SELECT
	[ESTMTEHDR].ESTIMATE_NUMBER, --  0 int! PK,
	[DATESTAMP],                 --  1 datetime? -- while `datetime`, it only contains a date component.
	BRINGUP_DATE,                --  2 datetime? -- this is not a true 'appointment date' but I think it's the date the customer brough their vehicle in to the shop
	FIRST_NAME,                  --  3 varchar(30)?
	LAST_NAME,                   --  4 varchar(40)?
	EMAILADDRESS,                --  5 VARCHAR(75)?
	MAKE,                        --  6 varchar(25)?
	MODEL,                       --  7 varchar(35)?
	NULLIF( CAR_YEAR, 0 ),       --  8 smallint? -- smallint! originally, but has `0` a lot in actual data
	LIC_NUMBER,                  --  9 varchar(12)?
	LIC_STATE,                   -- 10 varchar(2)?
	VIN_NUMBER,                  -- 11 varchar(26)?
	NULLIF( MILEAGE_IN, 0 ),     -- 12 int? -- int! originally, but has a lot of `0` values too
	
	[Status],                    -- 13 varchar(1)?
	[Waiting_Status],            -- 14 varchar(1)?
	[Estimate_Status],           -- 15 varchar(1)?

	[DAY_AREA_CODE],             -- 16 varchar(3)?
	[DAY_THREE],                 -- 17 varchar(3)?
	[DAY_FOUR],                  -- 18 varchar(4)?
	[DAY_EXTENSION],             -- 19 varchar(5)?

	[NIGHT_AREA_CODE],           -- 20 varchar(3)?
	[NIGHT_THREE],               -- 21 varchar(3)?
	[NIGHT_FOUR],                -- 22 varchar(3)?
	[NIGHT_EXTENSION],           -- 23 varchar(3)?

	[OTHER_AREA_CODE],           -- 24 varchar(3)?
	[OTHER_THREE],               -- 25 varchar(3)?
	[OTHER_FOUR],                -- 26 varchar(3)?
	[OTHER_EXTENSION]            -- 27 varchar(3)?

FROM
	dbo.[ESTMTEHDR]
	LEFT OUTER JOIN ESTIMATE_INVOICE_LOG ON ESTMTEHDR.ESTIMATE_NUMBER = ESTIMATE_INVOICE_LOG.ESTIMATE_NUMBER
WHERE
	[STATUS] IN ( '1', '2' )
	AND
	Waiting_STATUS <> 'B'
	" + ( filter1.Length > 0 ? "AND" : "" ) + @"
	" + filter1 + @"
	" + ( filter2.Length > 0 ? "AND" : "" ) + @"
	" + filter2 + @"
ORDER BY
	[ESTMTEHDR].ESTIMATE_NUMBER DESC
";
			using( SqlConnection db = new SqlConnection( this.ConnectionString ) )
			using( SqlCommand cmd = db.CreateCommand() )
			{
				await db.OpenAsync( cancellationToken ).ConfigureAwait( false );

				// Adds all five date parameters whatever filter was chosen, so the SQL text can
				// name any of them.
				VastStatus.AddDateParameters( cmd );
				cmd.CommandText = sql;

				using( SqlDataReader rdr = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait( false ) )
				{
					List<RepairOrder> ret = new List<RepairOrder>();

					while( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( false ) )
					{
						// Rows are read by ordinal, so indexes 0 to 27 here must follow the column
						// order of the SELECT above. Each phone joins its three number parts with
						// Concat, passes the extension separately, and is labelled Day, Night or
						// Other.
						PhoneNumber dayPhone   = PhoneNumber.FromNullableString( "Day"   , PhoneNumber.Concat( rdr.GetNullableString(16), rdr.GetNullableString(17), rdr.GetNullableString(18) ), rdr.GetNullableString(19) );
						PhoneNumber nightPhone = PhoneNumber.FromNullableString( "Night" , PhoneNumber.Concat( rdr.GetNullableString(20), rdr.GetNullableString(21), rdr.GetNullableString(22) ), rdr.GetNullableString(23) );
						PhoneNumber otherPhone = PhoneNumber.FromNullableString( "Other" , PhoneNumber.Concat( rdr.GetNullableString(24), rdr.GetNullableString(25), rdr.GetNullableString(26) ), rdr.GetNullableString(27) );
						
						// The estimate number serves both as the primary key, prefixed "Vast/",
						// and as the repair order number.
						DalrevoIdentifier estimateNumber = DalrevoIdentifier.FromNumber( rdr.GetInt32(0) );
						// AppointmentAt is taken from DATESTAMP, column 1, and null text columns
						// become empty strings. The SQL NULLIF turns a stored 0 year or mileage
						// into NULL, so the nullable getters yield null instead of 0.
						RepairOrderTemp item = new RepairOrderTemp
						{
							PrimaryKeyPrefix  = "Vast/",
							PrimaryKey        = estimateNumber,
							
							RepairOrderNumber = estimateNumber,
							AppointmentAt     = rdr.GetNullableDateTime(1),

							CustomerFirstName = rdr.GetNullableString(3, ""),
							CustomerLastName  = rdr.GetNullableString(4, ""),
							CustomerEmail     = rdr.GetNullableString(5, ""),

							CustomerPhones =
							{
								dayPhone,
								nightPhone,
								otherPhone
							},

							VehicleMake  = rdr.GetNullableString(6, ""),
							VehicleModel = rdr.GetNullableString(7, ""),

							VehicleYear  = RepairOrder.GetVehicleYear( rdr.GetNullableInt16(8) ),

							VehiclePlate       = rdr.GetNullableString(9, ""),
							VehiclePlateIssuer = rdr.GetNullableString(10, ""),
							VehicleVin         = rdr.GetNullableString(11, ""),
							VehicleMileage     = rdr.GetNullableInt32(12),

							Status = status.DatabaseIdentifier,
						};

						// ToImmutable converts the mutable temp record before it is added.
						ret.Add( item.ToImmutable() );
					}

					return ret;
				}
			}
		}

		/// <summary>
		/// Returns six statuses in fixed order: Today, Tomorrow, Yesterday, Week, All, then
		/// AllEstimates. Only Today is marked as the data source default. Both SELECTs run in one
		/// batch and come back as two result sets.
		/// </summary>
		public async Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync(CancellationToken cancellationToken)
		{
			using( SqlConnection db = new SqlConnection( this.ConnectionString ) )
			using( SqlCommand cmd = db.CreateCommand() )
			{
				await db.OpenAsync( cancellationToken ).ConfigureAwait( false );

				VastStatus.AddDateParameters( cmd );
				// COUNT skips NULL, so each CASE yielding 1 or NULL counts only rows meeting its
				// condition. The conditions repeat the VastStatus filter fragments, and the WHERE
				// repeats the listing query's quote and status tests.
				cmd.CommandText = @"
SELECT
	COUNT( CASE WHEN ( [BRINGUP_DATE] = @today ) THEN 1 ELSE NULL END ) AS [CountToday],
	COUNT( CASE WHEN ( [DATESTAMP]    = @tomorrow OR [BRINGUP_DATE] = @tomorrow ) THEN 1 ELSE NULL END ) AS [CountTomorrow],
	COUNT( CASE WHEN ( [BRINGUP_DATE] = @yesterday ) THEN 1 ELSE NULL END ) AS [CountYesterday],
	COUNT( CASE WHEN ( [BRINGUP_DATE] >= @lastSunday AND [BRINGUP_DATE] < @nextSunday ) THEN 1 ELSE NULL END ) AS [CountWeek],
	COUNT( * ) AS [CountAll]
FROM
	dbo.ESTMTEHDR
WHERE
	PHONE_QUOTE = 0
	AND
	QUICK_QUOTE = 0
	AND
	[STATUS] IN ( '1', '2' )
	AND
	Waiting_STATUS <> 'B';

SELECT
	COUNT(*) AS [CountAll]
FROM
	dbo.ESTMTEHDR
WHERE
	[STATUS] IN ( '1', '2' )
	AND
	Waiting_STATUS <> 'B';
";
				using( SqlDataReader rdr = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait( false ) )
				{
					List<RepairOrderStatus> list = new List<RepairOrderStatus>();

					// Each result set must yield a row; an empty one throws
					// InvalidOperationException instead of returning a partial list.
					if( !rdr.Read() ) throw new InvalidOperationException( "No rows in Count query." );

					Int32 countToday     = rdr.GetInt32(0);
					Int32 countTomorrow  = rdr.GetInt32(1);
					Int32 countYesterday = rdr.GetInt32(2);
					Int32 countWeek      = rdr.GetInt32(3);
					Int32 countAll       = rdr.GetInt32(4);

					// Each VastStatus name is used as identifier, description and config
					// identifier alike.
					list.Add( new RepairOrderStatus( VastStatus.Today, VastStatus.Today, countToday, VastStatus.Today, isDataSourceDefault: true ) );
					list.Add( new RepairOrderStatus( VastStatus.Tomorrow, VastStatus.Tomorrow, countTomorrow, VastStatus.Tomorrow, isDataSourceDefault: false ) );
					list.Add( new RepairOrderStatus( VastStatus.Yesterday, VastStatus.Yesterday, countYesterday, VastStatus.Yesterday, isDataSourceDefault: false ) );
					list.Add( new RepairOrderStatus( VastStatus.Week, VastStatus.Week, countWeek, VastStatus.Week, isDataSourceDefault: false ) );
					list.Add( new RepairOrderStatus( VastStatus.All, VastStatus.All, countAll, VastStatus.All, isDataSourceDefault: false ) );

					// Moves to the second SELECT, which leaves out the quote filters and so counts
					// the estimates listed for AllEstimates.
					if( !rdr.NextResult() ) throw new InvalidOperationException( "No Second Count query." );
					if( !rdr.Read() ) throw new InvalidOperationException( "No rows in Second Count query." );

					Int32 countAllRO = rdr.GetInt32(0);

					list.Add( new RepairOrderStatus( VastStatus.AllEstimates, VastStatus.AllEstimates, countAllRO, VastStatus.AllEstimates, isDataSourceDefault: false ) );

					return list;
				}
			}
		}

		/// <summary>
		/// The names here double as status identifiers and display text, and the query fragments
		/// use the parameters added by AddDateParameters.
		/// </summary>
		private static class VastStatus
		{
			public const String Today        = "Today";
			public const String Tomorrow     = "Tomorrow";
			public const String Yesterday    = "Yesterday";
			public const String Week         = "Week";
			public const String All          = "All";
			public const String AllEstimates = "All Estimates";

			public const String TodayQuery     = "( [BRINGUP_DATE] = @today )";
			/// <summary>
			/// Tomorrow also matches estimates whose DATESTAMP falls on that day; the other
			/// fragments test BRINGUP_DATE only.
			/// </summary>
			public const String TomorrowQuery  = "( [DATESTAMP]    = @tomorrow OR [BRINGUP_DATE] = @tomorrow )";
			public const String YesterdayQuery = "( [BRINGUP_DATE] = @yesterday )";
			public const String WeekQuery      = "( [BRINGUP_DATE] >= @lastSunday AND [BRINGUP_DATE] < @nextSunday )";

			public const String NoEstimateFilter = "PHONE_QUOTE = 0 AND QUICK_QUOTE = 0";

			/// <param name="cmd">The <see cref="SqlCommand"/> to update with DateTime parameters.</param>
			public static void AddDateParameters(SqlCommand cmd)
			{
				// DateTime.Today is the local date at midnight, so the equality fragments match
				// only column values stored at exactly that midnight.
				DateTime today      = DateTime.Today;
				DateTime weekSunday = today.GetStartOfWeek( DayOfWeek.Sunday );

				cmd.Parameters.Add("@today"     , System.Data.SqlDbType.DateTime).Value = today;
				cmd.Parameters.Add("@yesterday" , System.Data.SqlDbType.DateTime).Value = today.AddDays(-1);
				cmd.Parameters.Add("@tomorrow"  , System.Data.SqlDbType.DateTime).Value = today.AddDays( 1);
				
				// The week filter runs from seven days before weekSunday up to seven days after
				// it, 14 days in all. For example, if weekSunday is the 14th, @lastSunday is the
				// 7th and @nextSunday is the 21st.
				cmd.Parameters.Add("@lastSunday", System.Data.SqlDbType.DateTime).Value = weekSunday.AddDays(-7);
				cmd.Parameters.Add("@nextSunday", System.Data.SqlDbType.DateTime).Value = weekSunday.AddDays( 7);
			}
		}
	}
}
