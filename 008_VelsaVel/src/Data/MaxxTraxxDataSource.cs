/*
 * Reads repair orders and status filters from a MaxxTraxx SQL Server database. Each query method
 * reads ConnectionString once, opens its own connection and adds date parameters that
 * AddDateParameters turns into MaxxTraxx day numbers. GetStatusValuesAsync builds the
 * MaxxTraxxStatus values with their counts, and GetRepairOrdersAsync needs one of them to choose
 * its WHERE clauses. That query returns appointments and customer phones as two result sets, which
 * are joined in memory by customer id. Discovery defaults and the database test go to the injected
 * sqlUtility with the same required-table list.
 */
using VelsaVel.Config;
using VelsaVel.Data.SqlServer.MaxxTraxx;
using VelsaVel.Data.SqlServer;
using Meldanor.Utility;
using Meldanor.Utility.Linq.Objects; // For the AddToInnerList extension method
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Model;

namespace VelsaVel.Data
{
	/// <summary>
	/// The same object serves as the repair-order source, since RepairOrders returns this, while
	/// DueItems and Shops return null.
	/// </summary>
	public class MaxxTraxxDataSource : IDataSource, IRepairOrdersDataSource
	{
		public String Name
		{
			get { return DataResources.Data_MaxxTraxx; }
		}

		public String WindowTitleName
		{
			get { return DataResources.Data_MaxxTraxx; }
		}

		public DatabaseType DatabaseType
		{
			get { return DatabaseType.SqlServer; }
		}

		public TargetSystem TargetSystem
		{
			get { return TargetSystem.MaxxTraxx; }
		}

		public String ConnectionString
		{
			// The constructor stores this unchecked, and each query reads it once when it starts,
			// so a change made later affects only calls that begin after it.
			get; set;
		}

		/// <inheritdoc/>
		IDataSourceSignalRHttpRequestOptions IDataSource.SignalRHttpRequestOptions => null;

		private readonly ISqlServerUtilityService sqlUtility;

		public MaxxTraxxDataSource( ISqlServerUtilityService sqlUtility, String potentiallyInvalidConnectionString )
		{
			this.sqlUtility = sqlUtility ?? throw new ArgumentNullException( nameof( sqlUtility ) );
			// A null connection string is stored as empty, so ConnectionString itself is never
			// null.
			this.ConnectionString = potentiallyInvalidConnectionString ?? String.Empty;
		}

		/// <summary>What discovery offers and checks for this target system.</summary>
		internal static DataSourceDefaultConfig PrototypeConfig => _defaultConfig;

		/// <summary>
		/// This is the same array that discovery and TestDatabaseAsync are given.
		/// </summary>
		internal static IReadOnlyList<SqlTableName> RequiredTables => _requiredTables;

		public IDueItemsDataSource DueItems
		{
			get { return null; }
		}

		public IRepairOrdersDataSource RepairOrders
		{
			get { return this; }
		}

		public IMultipleShopDataSource Shops
		{
			get { return null; }
		}

		/// <summary>
		/// Only the target system is set, and GetConfigDefaultsAsync passes this as the prototype
		/// for discovery.
		/// </summary>
		private static readonly DataSourceDefaultConfig _defaultConfig = new DataSourceDefaultConfig(
			targetSystem: TargetSystem.MaxxTraxx
		);

		public Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(Int64 token, Boolean networkDiscovery, CancellationToken cancellationToken)
		{
			// Token, networkDiscovery and cancellation pass straight through, along with this
			// type's prototype config and required tables.
			return this.sqlUtility.GetSqlServerConfigDefaultsAsync(
				token,
				networkDiscovery,
				_defaultConfig,
				_requiredTables,
				cancellationToken
			);
		}

		public IReadOnlyList<RepairOrder> GetCachedRepairOrders(RepairOrderStatus status)
		{
			return null;
		}

		/// <summary>
		/// Builds one batch of two SELECTs that share the same status clauses, reads appointments
		/// from the first result set and phones from the second, then attaches each customer's
		/// phones to every appointment row for that customer.
		/// </summary>
		public async Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync(
			RepairOrderStatus status,
			CancellationToken cancellationToken
		)
		{
			if( status == null )
			{
				throw new ArgumentNullException( "status" );
			}

			// Only statuses built by GetStatusValuesAsync carry the StatusKey that the switches
			// below need, so any other RepairOrderStatus subtype is rejected.
			var mtStatus = status as MaxxTraxxStatus;
			if( mtStatus == null )
			{
				throw new ArgumentException( "Value must be of type {0}.".FormatWith( typeof( MaxxTraxxStatus ).Name ) );
			}

			var cs = this.ConnectionString;
			using( SqlConnection c = new SqlConnection( cs ) )
			using( SqlCommand cmd = c.CreateCommand() )
			{
				await c.OpenAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

				// Only the ByStatusOpen and ByStatusAll keys put @status into the SQL. The parameter
				// is still always added, so the command text can vary while the parameters stay
				// the same.
				cmd.Parameters.Add( "@status", SqlDbType.VarChar ).Value = status.DatabaseIdentifier;
				
				// Adds @today, @lastSunday and @nextSunday every time, although each clause below
				// uses at most one of them.
				AddDateParameters( cmd );

				String scheduleStatusWhereClause;
				// The open-only keys hide voided and closed appointments, while WeekAll,
				// ByStatusAll and any other key get no such filter; for example, WeekAll gives an
				// empty clause here.
				switch( mtStatus.StatusKey )
				{
					case MaxxTraxxStatusKey.AllTimeOpen:
					case MaxxTraxxStatusKey.ByStatusOpen:
					case MaxxTraxxStatusKey.TodayOpen:
					case MaxxTraxxStatusKey.WeekOpen:
						{
							scheduleStatusWhereClause = "AND Schedule.IsVoided = 0 AND Schedule.IsClosed = 0";
							break;
						}
					default:
						{
							scheduleStatusWhereClause = "";
							break;
						}
				}

				String statusWhereClause;
				// Adds the key-specific condition: ByStatusOpen and ByStatusAll match the status
				// text, TodayOpen takes appointments up to today's day number, and both week keys
				// take those from @lastSunday on. AllTimeOpen relies on the open filter alone.
				switch( mtStatus.StatusKey )
				{
					case MaxxTraxxStatusKey.ByStatusOpen:
					case MaxxTraxxStatusKey.ByStatusAll:
						{
							statusWhereClause = "AND Schedule.[Status] = @status";
							break;
						}
					case MaxxTraxxStatusKey.TodayOpen:
						{
							statusWhereClause = "AND Schedule.AppointmentDate <= @today";
							break;
						}
					case MaxxTraxxStatusKey.WeekOpen:
					case MaxxTraxxStatusKey.WeekAll:
						{
							statusWhereClause = "AND Schedule.AppointmentDate >= @lastSunday";
							break;
						}
					default:
						{
							statusWhereClause = "";
							break;
						}
				}

				// Both SELECTs have the same {0} and {1} placeholders, so the phone rows are
				// filtered exactly like the appointments. The second SELECT is DISTINCT, so a
				// customer with several appointments yields each phone row only once.
				var sql = String.Format( CultureInfo.InvariantCulture,
@"
SELECT
	Schedule.ID AS ScheduleId,  --  0
	Schedule.InvNum,            --  1, InvNum -> RepairOrder
	Schedule.AppointmentDate,   --  2
	Schedule.AppointmentTime,   --  3
	Schedule.Status,            --  4
	Customers.ID AS CustomerId, --  5 int!
	Customers.FirstName,        --  6 varchar(50)?
	Customers.LastName,         --  7 varchar(20)?
	Customers.CompanyName,      --  8 varchar(50)?
	Customers.Email,            --  9 varchar(50)?
	Vehicles.Make,              -- 10
	Vehicles.Model,             -- 11
	Vehicles.Year,              -- 12
	Vehicles.License,           -- 13
	Vehicles.VIN,               -- 14
	Vehicles.Mileage,           -- 15
	Vehicles.StartingMileage    -- 16, in case Mileage is zero 
FROM
	Schedule
	LEFT OUTER JOIN Vehicles  ON Vehicles.ID   = Schedule.VehID
	LEFT OUTER JOIN Customers ON Schedule.CuID = Customers.ID
WHERE
	Schedule.CuID <> 0
	{0}
	{1}
ORDER BY
	Schedule.AppointmentDate DESC,
	Schedule.AppointmentTime DESC;

-- MaxxTraxx stores phone numbers in a separate table:

SELECT
	DISTINCT

	Customers.ID,                                   -- 0 int!
	Phones.OwnerID,                                 -- 1 int?
	Phones.OwnerType,                               -- 2 tinyint?
	Phones.Phone,                                   -- 3 varchar(20)?
	Phones.Extension,                               -- 4 varchar(10)?
	Phones.PhtID,                                   -- 5 int? - PhoneTypeID - not sure why this exists as the same data is in Description and IsDefault
	Phones.Description,                             -- 6 varchar(20)?
	Phones.IsDefault,                               -- 7 tinyint?
	Phones.CppID,                                   -- 8 int?
	PhoneTypes.ID          AS PhoneTypeId,          -- 9 int!
	PhoneTypes.Description AS PhoneTypeDescription, -- 10 varchar(20)?
	PhoneTypes.IsDefault   AS PhoneTypeIsDefault,   -- 11 tinyint?
	PhoneTypes.IsSystem    AS PhoneTypesIsSystem,   -- 12 tintiny?
	CellPhoneProvider.ID   As ProviderId,           -- 13 int!
	CellPhoneProvider.Provider AS ProviderName,     -- 14 varchar(50)?
	CellPhoneProvider.SendTo   AS ProviderGateway   -- 15 varchar(50)?
FROM
	Schedule
	LEFT OUTER JOIN Customers         ON Schedule.CuID  = Customers.ID
	LEFT OUTER JOIN Phones            ON Phones.OwnerID = Customers.ID AND Phones.OwnerType = 1
	LEFT OUTER JOIN PhoneTypes        ON Phones.PhtId   = PhoneTypes.ID
	LEFT OUTER JOIN CellPhoneProvider ON Phones.CppID   = CellPhoneProvider.ID
WHERE
	Schedule.CuID <> 0
	{0}
	{1}
",               // ^- This is the status-specific clause condition
					scheduleStatusWhereClause,
					statusWhereClause
				);
				cmd.CommandText = sql;

				// The reader walks the first result set fully before NextResultAsync moves it to
				// the phone rows, so the two loops must stay in this order.
				using( SqlDataReader rdr = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false ) )
				{
					List<RepairOrderTemp> tempRows = new List<RepairOrderTemp>();

					while( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false ) )
					{
						Int32 oilChangeMileage = rdr.GetNullableInt32( ordinal: 15, defaultValue: 0 );
						Int32 startingMileage  = rdr.GetNullableInt32( ordinal: 16, defaultValue: 0 );
						// Null mileages count as 0, and the larger value wins. For example, a null
						// Mileage with a StartingMileage of 42000 gives 42000.
						Int32 mileage = Math.Max( oilChangeMileage, startingMileage );

						Int32? date = rdr.GetNullableInt32( ordinal: 2 );
						Int32? time = rdr.GetNullableInt32( ordinal: 3 );
						// A null in either the date or the time column leaves AppointmentAt null.
						DateTime? appointmentAt = GetDateTimeFromMaxxTraxxDateTime( date, time );

						// The primary key is the Schedule row id, which is never null. CustomerId
						// comes from the left-joined Customers row, so it is read as nullable.
						var t = new RepairOrderTemp()
						{
							PrimaryKeyPrefix    = "MaxxTraxx/",
							PrimaryKey          = DalrevoIdentifier.FromNumber( rdr.GetInt32( 0 ) ),
							RepairOrderNumber   = DalrevoIdentifier.FromText( rdr.GetNullableString( ordinal: 1 ) ),
							AppointmentAt       = appointmentAt,
							Status              = rdr.GetNullableString( ordinal: 4, defaultValue: "" ),

							CustomerId          = DalrevoIdentifier.FromNumber( rdr.GetNullableInt32( ordinal: 5 ) ),
							CustomerBusiness    = rdr.GetNullableString( ordinal: 8, defaultValue: "" ),
							CustomerFirstName   = rdr.GetNullableString( ordinal: 6, defaultValue: "" ),
							CustomerLastName    = rdr.GetNullableString( ordinal: 7, defaultValue: "" ),
							CustomerEmail       = rdr.GetNullableString( ordinal: 9, defaultValue: "" ),

							VehicleMake         = rdr.GetNullableString( ordinal: 10, defaultValue: "" ),
							VehicleModel        = rdr.GetNullableString( ordinal: 11, defaultValue: "" ),
							VehicleYear         = RepairOrder.GetVehicleYear( rdr.GetNullableInt32( ordinal: 12 ) ),
							VehiclePlate        = rdr.GetNullableString( ordinal: 13, defaultValue: "" ),
							VehicleVin          = rdr.GetNullableString( ordinal: 14, defaultValue: "" ),
							VehicleMileage      = mileage
						};
						tempRows.Add( t );
					}

					// Maps each customer id to the phone numbers read for that customer, so that
					// each appointment row can look up its phones after the second loop.
					var phoneNumbersByCustomers = new Dictionary<DalrevoIdentifier, List<PhoneNumber>>();

					// Second result:
					await rdr.NextResultAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
					while( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false ) )
					{
						var customerId    = DalrevoIdentifier.FromNumber( rdr.GetInt32( 0 ) );
						var digitString   = rdr.GetNullableString( ordinal: 3 );
						var extension     = rdr.GetNullableString( ordinal: 4 );
						// Prefers the PhoneTypes description and falls back to the description
						// stored on the Phones row.
						var phoneTypeDesc = rdr.GetNullableString( ordinal: 10) ?? rdr.GetNullableString( ordinal: 6 );

						// Left joins give rows with no phone for customers that have none, and
						// these are skipped here.
						if( !String.IsNullOrWhiteSpace( digitString ) )
						{
							PhoneNumber pn = PhoneNumber.FromNullableString(
								phoneTypeDesc,
								PhoneNumber.Concat( null, digitString ),
								extension
							);

							// Numbers that FromNullableString returns as null are dropped rather
							// than grouped.
							if( pn != null )
							{
								phoneNumbersByCustomers.AddToInnerList( customerId, pn );
							}
						}
					}

					// Appointments whose customer has no grouped numbers keep whatever
					// CustomerPhones they started with.
					foreach( var t in tempRows )
					{
						if( phoneNumbersByCustomers.TryGetValue( t.CustomerId, out List<PhoneNumber> phoneNumbers ) )
						{
							t.CustomerPhones.AddRange( phoneNumbers );
						}
					}

					// The list keeps the SQL ordering, with the newest appointment date and time
					// first.
					return tempRows.Select( t => t.ToImmutable() ).ToList();
				}
			}
		}

		/// <summary>
		/// Returns one MaxxTraxxStatus per row of a single UNION query, each with its count, in
		/// StatusKey order and then in value order.
		/// </summary>
		public async Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync( CancellationToken cancellationToken )
		{
			var cs = this.ConnectionString;
			using( SqlConnection c = new SqlConnection( cs ) )
			using( SqlCommand cmd = c.CreateCommand() )
			{
				await c.OpenAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

				// Each UNION branch carries a StatusKey that _statusKeysBySqlKey maps to a
				// MaxxTraxxStatusKey when read. Keys 0 to 3 are the fixed filters, and key 4 is
				// one row per status value. The rows at key 4 list every value found in Schedule
				// or in the Status table, with a count of 0 where no open appointment uses it.
				cmd.CommandText = @"
SELECT
	0        AS StatusKey,
	'Open'   AS StatusValue,
	COUNT(*) AS [Count]
FROM
	Schedule
WHERE
	CuID <> 0
	AND
	IsVoided = 0
	AND
	IsClosed = 0

UNION ALL --------------------

SELECT
	1              AS StatusKey,
	'Today (Open)' AS StatusValue,
	COUNT(*)       AS [Count]
FROM
	Schedule
WHERE
	CuID <> 0
	AND
	IsVoided = 0
	AND
	IsClosed = 0
	AND
	AppointmentDate <= @today

UNION ALL --------------------

SELECT
	2                  AS StatusKey,
	'This Week (Open)' AS StatusValue,
	COUNT(*)           AS [Count]
FROM
	Schedule
WHERE
	CuID <> 0
	AND
	IsVoided = 0
	AND
	IsClosed = 0
	AND
	AppointmentDate >= @lastSunday

UNION ALL --------------------

SELECT
	3                 AS StatusKey,
	'This Week (All)' AS StatusValue,
	COUNT(*)          AS [Count]
FROM
	Schedule
WHERE
	CuID <> 0
	AND
	AppointmentDate >= @lastSunday

UNION ALL --------------------

SELECT
	4 AS StatusKey,
	COALESCE( [StatusInUse].[StatusValueInUse], [StatusValues].[StatusValue] ) AS StatusValue,
	COALESCE( [StatusInUse].[Count], 0 ) AS [Count]
FROM
	(
		SELECT
			[Status] AS [StatusValueInUse],
			COUNT(*) AS [Count]
		FROM
			Schedule
		WHERE
			CuID <> 0
			AND
			IsVoided = 0
			AND
			IsClosed = 0
		GROUP BY
			[Status]
	) AS [StatusInUse]

	FULL OUTER JOIN 

	(
		SELECT
			DISTINCT
			[Status] AS [StatusValue]
		FROM
			Schedule

		UNION -- while this UNION renders a DISTINCT in each subquery moot, I want to keep it to reduce the performance hit, assuming it has an effect.

		SELECT
			DISTINCT
			[Description] AS [StatusValue]
		FROM
			[Status]

	) AS [StatusValues] ON [StatusValues].StatusValue = [StatusInUse].[StatusValueInUse]

ORDER BY -- this ORDER BY is applied after all UNIONs
	[StatusKey] ASC,
	[StatusValue] ASC;";
				// Parameters only need to exist before ExecuteReaderAsync, so adding them after
				// CommandText is set works. @nextSunday is unused by this query.
				AddDateParameters( cmd );

				using( SqlDataReader rdr = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false ) )
				{
					List<RepairOrderStatus> statusList = new List<RepairOrderStatus>();

					while( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false ) )
					{
						// The integer in column 0 indexes _statusKeysBySqlKey directly. For
						// example, 4 becomes ByStatusOpen, and a number outside 0 to 4 would throw
						// IndexOutOfRangeException.
						var key    = _statusKeysBySqlKey[ rdr.GetInt32( 0 ) ];
						var name   = rdr.GetString( 1 );
						var count  = rdr.GetInt32( 2 );
						var status = MaxxTraxxStatus.Create( key, name, count );
						statusList.Add( status );
					}
				
					// The list is checked by RepairOrderStatus.AssertDefault before it is
					// returned.
					RepairOrderStatus.AssertDefault( statusList );

					return statusList;
				}
			}
		}

		/// <summary>The StatusKey numbers the status query gives (0 to 4, in its UNION order), as MaxxTraxxStatusKey members.</summary>
		private static readonly MaxxTraxxStatusKey[] _statusKeysBySqlKey = { MaxxTraxxStatusKey.AllTimeOpen, MaxxTraxxStatusKey.TodayOpen, MaxxTraxxStatusKey.WeekOpen, MaxxTraxxStatusKey.WeekAll, MaxxTraxxStatusKey.ByStatusOpen };

		/// <summary>Date is the number of days since the MaxxTraxx epoch. Time is one plus the number of hundredths of a second since midnight, hence the magic number /100 to get the number of seconds since midnight.</summary>
		private static DateTime? GetDateTimeFromMaxxTraxxDateTime( Int32? date, Int32? time )
		{
			// If either part is missing, there is no usable timestamp.
			if( date == null || time == null )
			{
				return null;
			}
			// Integer division drops the leftover hundredths. For example, a time of 3600001 gives
			// 3600000 / 100 = 36000 seconds, which is 10:00:00, and a date of 1 then lands on
			// 1800-12-29.
			Int32 timeSeconds = ( time.Value - 1 ) / 100;
			return _maxxTraxxDateEpoch.AddDays( date.Value ).AddSeconds( timeSeconds );
		}

		private static Int32 GetMaxxTraxxDate( DateTime value )
		{
			// Only whole days are counted, which is exact for midnight values such as
			// DateTime.Today. For example, 1801-01-01 gives 4.
			return value.Subtract( _maxxTraxxDateEpoch ).Days;
		}

		/// <summary>
		/// Uses Local kind, like DateTime.Today, so both operands of the subtraction in
		/// GetMaxxTraxxDate are of the same kind.
		/// </summary>
		private static readonly DateTime _maxxTraxxDateEpoch = new DateTime( year: 1800, month: 12, day: 28, hour: 0, minute: 0, second: 0, kind: DateTimeKind.Local );

		private static void AddDateParameters( SqlCommand cmd )
		{
			DateTime today = DateTime.Today;
			// The week filters use lastSunday, which is seven days before the Sunday that
			// GetStartOfWeek returns, so they reach into the week before that Sunday.
			var thisSunday = today.GetStartOfWeek( DayOfWeek.Sunday );
			var lastSunday = thisSunday.AddDays( -7 );
			var nextSunday = thisSunday.AddDays( +7 );

			// All three are sent as integer day numbers, so they compare directly with
			// Schedule.AppointmentDate.
			cmd.Parameters.Add( "@today",      SqlDbType.Int ).Value = GetMaxxTraxxDate( today );
			cmd.Parameters.Add( "@lastSunday", SqlDbType.Int ).Value = GetMaxxTraxxDate( lastSunday );
			cmd.Parameters.Add( "@nextSunday", SqlDbType.Int ).Value = GetMaxxTraxxDate( nextSunday );
		}

		/// <summary>
		/// Discovery and TestDatabaseAsync check for these tables by name.
		/// </summary>
		private static readonly SqlTableName[] _requiredTables = SqlTableName.CreateArray(
			"Customers",
			"Schedule",
			"Status",
			"Vehicles"
		);

		public Task<DatabaseTestResult> TestDatabaseAsync( CancellationToken cancellationToken )
		{
			// The stored connection string is tested as it is, against the same required tables
			// that discovery uses.
			return this.sqlUtility.TestSqlServerDatabaseAsync( this.ConnectionString, _requiredTables, cancellationToken );
		}
	}
}
