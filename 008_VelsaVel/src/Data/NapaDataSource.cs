/*
 * Reads repair orders, their status values and a table check from a Firebird database through one
 * connection string. Each public async method opens its own connection, runs one SQL command, maps
 * the reader into model objects and disposes everything before returning. A status from
 * GetStatusValuesAsync carries the text that GetRepairOrdersAsync then binds as its filter
 * parameter. Each order row is built in a mutable RepairOrderTemp and frozen with ToImmutable. The
 * only state the class holds is ConnectionString.
 */
using FirebirdSql.Data.FirebirdClient;
using VelsaVel.Model;
using Meldanor.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace VelsaVel.Data
{
	/// <summary>
	/// RepairOrders returns this instance, while DueItems and Shops return null, so callers must
	/// check those two before use.
	/// </summary>
	public class NapaDataSource : IDataSource, IRepairOrdersDataSource
	{
		public string Name => DataResources.Data_MimeRix;
		public string WindowTitleName => DataResources.Data_MimeRix;
		public DatabaseType DatabaseType => DatabaseType.Firebird;
		public TargetSystem TargetSystem => TargetSystem.MimeRix;

		public string ConnectionString { get; set; }

		public IDueItemsDataSource DueItems { get => null; }
		public IRepairOrdersDataSource RepairOrders { get => this; }
		public IMultipleShopDataSource Shops { get => null; }

		public static string MimeRixUserName { get; } = "tracs";
		public static string MimeRixPassword { get; } = "<password>";

		#region IRepairOrdersDataSource

		/// <summary>
		/// Returns the orders whose status text equals the given status, with the highest ROID
		/// first. A null status throws before any connection is opened.
		/// </summary>
		public async Task<IList<RepairOrder>> GetRepairOrdersAsync( bool forceRefresh, RepairOrderStatus status )
		{
			if( status == null ) throw new ArgumentNullException( nameof(status) );

			// The connection and command are disposed when the using blocks exit, including when a
			// query or read throws.
			using( var c = new FbConnection( this.GetConnectionString() ) )
			using( var cmd = c.CreateCommand() )
			{
				await c.OpenAsync().ConfigureAwait( false );

				cmd.CommandText = @"
SELECT
	ROH.ROID,			   --  0 integer NOT NULL - all other columns are nullable
	ROH.ROSTATUS,		   --  1 varchar(12)
	CUSTOMER.CUSTNAME,	   --  2 varchar(110) - concatenation of '{lastName}, {firstName}' or repeat of {company}, but sometimes contains values absent in lastName/firstName/company, e.g. 'Cash customer'. No NULL values are observed.
	CUSTOMER.FIRSTNAME,	   --  3 varchar(30)
	CUSTOMER.LASTNAME,	   --  4 varchar(30)
	CUSTOMER.COMPANY,	   --  5 varchar(50) - no need to use this as it appears in CustName anyway
	CUSTOMER.EMAIL,		   --  6 varchar(100)
	VEH.MAKE,			   --  7 varchar(50)
	VEH.MODEL,			   --  8 varchar(75)
	VEH.MODELYEAR,		   --  9 smallint
	ROH.ODOMETERIN,		   -- 10 integer
	VEH.LICENSENUM,		   -- 11 varchar(10)
	VEH.VIN,               -- 12 varchar(18),
	ROH.PROMISEDDATE,      -- 13 timestamp - is NULLable, but no NULL values have been observed.

	-- Phone numbers:
	CUSTOMER.CONTACTNAME,  -- 14 varchar(30)
	CUSTOMER.CONTACTPHONE, -- 15 varchar(14)
	CUSTOMER.DAYNUM,	   -- 16 varchar(25)
	CUSTOMER.EVENINGNUM,   -- 17 varchar(25)
	CUSTOMER.FAXNUM,	   -- 18 varchar(25)
	CUSTOMER.CELLNUM,	   -- 19 varchar(25)
	CUSTOMER.ALTPHONE1,	   -- 20 varchar(25)
	CUSTOMER.ALTPHONE2,    -- 21 varchar(25)
	ROH.CONTACTNAME,       -- 22 varchar(30),
	ROH.CONTACTPHONE       -- 23 varchar(14)
FROM
	ROH
	INNER JOIN CUSTOMER ON ROH.CUSTID = CUSTOMER.CUSTID
	LEFT JOIN VEH ON ROH.VEHID = VEH.VEHID AND ROH.CUSTID = VEH.CUSTID
WHERE
	ROH.ROSTATUS = @status
ORDER BY
	ROH.ROID DESC
";
				// The status is bound as a varchar parameter and compared against ROSTATUS.
				cmd.Parameters.Add( "@status", FbDbType.VarChar ).Value = status.DatabaseIdentifier;

				using( FbDataReader rdr = (FbDataReader)await cmd.ExecuteReaderAsync().ConfigureAwait(false) )
				{
					List<RepairOrder> ret = new List<RepairOrder>();

					while( await rdr.ReadAsync().ConfigureAwait( false ) )
					{
						// Columns are read by ordinal, matching the numbers in the SQL comments,
						// so changing the SELECT list means changing every index below.
						String customerName      = rdr.GetNullableString(  2 );
						String customerFirstName = rdr.GetNullableString(  3 );
						String customerLastName  = rdr.GetNullableString(  4 );
						String customerCompany   = rdr.GetNullableString(  5 );

						// When the first name is null, the full customer name takes its place, so
						// a row holding only 'Cash customer' shows that text as the first name
						// while the last name stays null.
						if( customerFirstName == null ) customerFirstName = customerName;

						DalrevoIdentifier dalrevoId = new DalrevoIdentifier( rdr.GetInt32( 0 ) );

						// The same identifier serves as both primary key and repair order number.
						RepairOrderTemp dt = new RepairOrderTemp()
						{
							PrimaryKeyPrefix     = "NAPA/",
							PrimaryKey           = dalrevoId,
							RepairOrderNumber    = dalrevoId,
							AppointmentAt        = rdr.GetNullableDateTime( 13 ),
						};
						// Text columns are coalesced to empty strings, but the customer name
						// fields and business may stay null.
						dt.Status					= rdr.GetNullableString(  1 ) ?? "";
						dt.CustomerFirstName		= customerFirstName;
						dt.CustomerLastName			= customerLastName;
						dt.CustomerBusiness			= customerCompany;
													
						dt.CustomerEmail			= rdr.GetNullableString(  6 ) ?? "";
													
						dt.VehicleMake				= rdr.GetNullableString(  7 ) ?? "";
						dt.VehicleModel				= rdr.GetNullableString(  8 ) ?? "";
						Int16? vehicleYear          = rdr.GetNullableInt16(   9 );
						// The smallint year is widened to int? so that a null year stays null when
						// passed to GetVehicleYear.
						dt.VehicleYear				= RepairOrder.GetVehicleYear( vehicleYear == null ? (int?)null : (int?)vehicleYear.Value );
						dt.VehicleMileage           = rdr.GetNullableInt32(  10 );
						dt.VehiclePlate				= rdr.GetNullableString( 11 ) ?? "";
						dt.VehicleVin				= rdr.GetNullableString( 12 ) ?? "";

						// A blank contact name is labelled "Customer", while the number is passed
						// on even when it is null.
						var cpName = rdr.GetNullableString( 14 );
						var cpNum  = rdr.GetNullableString( 15 );
						if( String.IsNullOrWhiteSpace( cpName ) ) cpName = "Customer";

						// Eight phone entries are added per row in a fixed order, whatever each
						// number holds.
						dt.CustomerPhones.Add( PhoneNumber.FromNullableString( cpName, cpNum               ) );
						dt.CustomerPhones.Add( PhoneNumber.FromNullableString( "Day"  , rdr.GetNullableString( 16 ) ) );
						dt.CustomerPhones.Add( PhoneNumber.FromNullableString( "Evening" , rdr.GetNullableString( 17 ) ) );
						dt.CustomerPhones.Add( PhoneNumber.FromNullableString( "Fax"  , rdr.GetNullableString( 18 ) ) );
						dt.CustomerPhones.Add( PhoneNumber.FromNullableString( "Cell" , rdr.GetNullableString( 19 ) ) );
						dt.CustomerPhones.Add( PhoneNumber.FromNullableString( "Alt 1", rdr.GetNullableString( 20 ) ) );
						dt.CustomerPhones.Add( PhoneNumber.FromNullableString( "Alt 2", rdr.GetNullableString( 21 ) ) );
						
						// These columns come from the order rather than the customer, and a blank
						// name is labelled "Contact".
						var conName = rdr.GetNullableString( 22 );
						var conNum  = rdr.GetNullableString( 23 );
						if( String.IsNullOrWhiteSpace( conName ) ) conName = "Contact";

						dt.CustomerPhones.Add( PhoneNumber.FromNullableString( conName, conNum ) );

						ret.Add( dt.ToImmutable() );
					}

					return ret;
				}
			}
		}

		#endregion

		/// <summary>
		/// Groups ROH rows by status, so each distinct status comes back once with its row count,
		/// in alphabetical order.
		/// </summary>
		public async Task<IList<RepairOrderStatus>> GetStatusValuesAsync()
		{
			using( var c = new FbConnection( this.GetConnectionString() ) )
			using( var cmd = c.CreateCommand() )
			{
				await c.OpenAsync().ConfigureAwait( false );

				cmd.CommandText = @"
SELECT
	ROH.ROSTATUS,
	COUNT(*)
FROM
	ROH
GROUP BY
	ROH.ROSTATUS
ORDER BY
	ROH.ROSTATUS
";

				using( FbDataReader rdr = (FbDataReader)await cmd.ExecuteReaderAsync().ConfigureAwait( false ) )
				{
					var ret = new List<RepairOrderStatus>();
					while( await rdr.ReadAsync().ConfigureAwait( false ) )
					{
						String ss    = rdr.GetString( 0 );
						Int32 count  = rdr.GetInt32(  1 );

						// Blank or whitespace statuses are dropped. The flag is true only when the
						// text is exactly "Repair Order".
						if( !String.IsNullOrWhiteSpace( ss ) )
						{
							ret.Add( RepairOrderStatus.FromHumanReadableDatabaseText( ss, count, ss =="Repair Order" ) );
						}
					}

					// Runs after every row has been read, using the same "Repair Order" text as
					// the flag above.
					RepairOrderStatus.EnsureDefault( ret, "Repair Order" );

					return ret;
				}
			}
		}

		/// <summary>
		/// These names only fill the test messages, while the query lists the same three names
		/// literally, so both must be kept in step.
		/// </summary>
		private static readonly String[] _requiredTables = new String[]
		{
			"CUSTOMER",
			"ROH",
			"VEH"
		};

		/// <summary>
		/// Counts the non-system tables named ROH, VEH and CUSTOMER. Exactly 3 gives success, while
		/// a database holding only ROH and CUSTOMER gives 2 and the missing-tables message.
		/// </summary>
		public async Task<DatabaseTestResult> TestDatabaseAsync()
		{
			using( var c = new FbConnection( this.GetConnectionString() ) )
			using( var cmd = c.CreateCommand() )
			{
				await c.OpenAsync().ConfigureAwait( false );

				cmd.CommandText = @"
SELECT
	COUNT(*)
FROM
	rdb$relations
WHERE
	(
		rdb$system_flag IS NULL
		OR
		rdb$system_flag = 0
	)
	AND
	rdb$relation_name IN ( 'ROH', 'VEH', 'CUSTOMER' )
";


				Int32 cnt = (Int32)await cmd.ExecuteScalarAsync().ConfigureAwait( false );
				if( cnt < 3 )
				{
					return new DatabaseTestResult( DataResources.Utility_Test_TablesDoNotExist.FormatCurrent( LocalizationUtility.CommaList( _requiredTables ) ) );
				}
				else if( cnt > 3 )
				{
					return new DatabaseTestResult( DataResources.Utility_Test_TooManyTablesExist.FormatCurrent( LocalizationUtility.CommaList( _requiredTables ) ) );
				}
				else
				{
					return DatabaseTestResult.Success;
				}
			}
		}
	}
}
