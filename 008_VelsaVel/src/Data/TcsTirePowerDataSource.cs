/*
 * Reads repair orders from a SQL Server database in which each non-void transaction counts as an
 * order and its transaction type serves as its status. GetStatusValuesAsync lists selected
 * transaction types with their counts and stores each type id as a string. GetRepairOrdersAsync
 * takes one of those statuses and parses its id back to filter transactions. The injected
 * ISqlServerUtilityService handles config discovery and the database test, and it checks the same
 * required-table list for both.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using VelsaVel.Config;
using VelsaVel.Model;
using VelsaVel.Data.SqlServer;
using Meldanor.Utility;

namespace VelsaVel.Data
{
	public class TcsTirePowerDataSource : IDataSource, IRepairOrdersDataSource
	{
		/// <summary>
		/// This is the template handed to the SQL utility during discovery. It shows invoice
		/// numbers, appointment dates and phones, hides status and estimate columns, and
		/// title-cases customer names. The connection string is left null.
		/// </summary>
		private static readonly DataSourceDefaultConfig _defaultConfig = new DataSourceDefaultConfig(
			TargetSystem.TcsTirePower,
			false,
			allNameComponents: false, autoRefreshEnabled: null, autoRefreshInterval: null, defaultStatus: null, lastNameFirst: false, phoneColumnWidth: null, phoneLinkMode: null, quickListStatuses: null, shopId: null,
			// The one date column is now one per date; the appointment date is the one this source reads.
			showActionsColumn: null, showDateAppointmentColumn: true, showEstimateColumn: false, showInvoiceColumn: true, showPhoneColumn: null, showPhoneNumbers: true, showPrimaryKeyColumn: null, showStatusColumn: false,
			themeAccent: null, themeBase: null,
			titleCaseCustomers: true, titleCaseVehicles: false,
			connectionString: null
		);
		
		/// <summary>
		/// These are the tables the orders and status queries rely on; discovery and
		/// TestDatabaseAsync both check that they exist.
		/// </summary>
		private static readonly SqlTableName[] _requiredTables = SqlTableName.CreateArray( new string[] {
			"Auto",
			"Transactions",
			"People",
			"TransType"
		} );

		#region IDataSource
		
		public String Name            => DataResources.Data_TcsTirePower;
		public string WindowTitleName => DataResources.Data_TcsTirePower;
		public DatabaseType DatabaseType => DatabaseType.SqlServer;
		public TargetSystem TargetSystem => TargetSystem.TcsTirePower;
		public String  ConnectionString { get; set; }

		/// <inheritdoc/>
		IDataSourceSignalRHttpRequestOptions IDataSource.SignalRHttpRequestOptions => null;

		private readonly ISqlServerUtilityService sqlUtility;

		/// <summary>
		/// A null utility throws ArgumentNullException. A null connection string is stored as empty
		/// and is not validated here, so a bad value only fails when a connection is opened.
		/// </summary>
		public TcsTirePowerDataSource( ISqlServerUtilityService sqlUtility, String potentiallyInvalidConnectionString )
		{
			this.sqlUtility = sqlUtility ?? throw new ArgumentNullException( nameof( sqlUtility ) );
			this.ConnectionString = potentiallyInvalidConnectionString ?? String.Empty;
		}

		/// <summary>What discovery offers and checks for this target system.</summary>
		internal static DataSourceDefaultConfig PrototypeConfig => _defaultConfig;

		internal static IReadOnlyList<SqlTableName> RequiredTables => _requiredTables;

		public IDueItemsDataSource     DueItems    => null;
		public IRepairOrdersDataSource RepairOrders => this;
		public IMultipleShopDataSource Shops        => null;

		public System.Threading.Tasks.Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync( Int64 token, Boolean networkDiscovery, System.Threading.CancellationToken cancellationToken )
		{
			return this.sqlUtility.GetSqlServerConfigDefaultsAsync(
				token            : token,
				networkDiscovery : networkDiscovery,
				defaultConfig    : _defaultConfig,
				requiredTables   : _requiredTables,
				cancellationToken: cancellationToken
			);
		}
		
		#endregion
		
		#region IRepairOrdersDataSource

		public IReadOnlyList<RepairOrder> GetCachedRepairOrders( RepairOrderStatus status )
		{
			return null;
		}

		/// <summary>
		/// Voided transactions are skipped and results are oldest first. NULLIF turns an invoice or
		/// auto id of 0 into null, and the LEFT JOIN on Auto keeps transactions that have no
		/// vehicle, whose vehicle columns then come back null.
		/// </summary>
		public async System.Threading.Tasks.Task< IReadOnlyList<RepairOrder> > GetRepairOrdersAsync( RepairOrderStatus status, System.Threading.CancellationToken cancellationToken )
		{
			using( SqlConnection conn = new SqlConnection( this.ConnectionString ) )
			using( SqlCommand    cmd  = conn.CreateCommand() )
			{
				await conn.OpenAsync( cancellationToken ).ConfigureAwait( false );
				// The numbered comments are the reader ordinals used below; keep them in step when
				// editing the SELECT list.
				cmd.CommandText = @"
SELECT
	-- Work-order:
	Transactions.TRA_TransID,     --  0 int!
	NULLIF( Transactions.TRA_CustInvoice, 0 ) AS TRA_CustInvoice, --  1 int?
	Transactions.TRA_DateAndTime, --  2 datetime!
	Transactions.TRA_TransType,   --  3 int!
	TransType   .TTY_Desc,        --  4 varchar(40)!
	Transactions.TRA_PeopleID,    --  5 int! -- CustomerId
	
	-- Customer:
	People.PEO_FirstName,         --  6 varchar(50)?
	People.PEO_LastName,          --  7 varchar(100)? -- Company-name may be in FirstName or LastName
	People.PEO_Email,             --  8 varchar(120)?
	People.PEO_Phone1,            --  9 varchar(20)?
	People.PEO_Phone2,            -- 10 varchar(20)?

	-- Vehicle:
	NULLIF( Transactions.TRA_AutoID, 0 ) AS  TRA_AutoID,      -- 11 int?
	[Auto].AUT_FMKDesc,           -- 12 varchar(35)? -- Make
	[Auto].AUT_FMDDesc,           -- 13 varchar(35)? -- Model
	[Auto].AUT_FYRDesc,           -- 14 int? -- Model-Year
	[Auto].AUT_LicenseNum,        -- 15 varchar(15)?
	[Auto].AUT_VIN_Number,        -- 16 varchar(50)?
	Transactions.TRA_MileageIN    -- 17 int?
FROM
	dbo.Transactions
	INNER JOIN      dbo.People    ON Transactions.TRA_PeopleID  = People.PEO_PeopleID -- INNER JOIN because TRA_PeopleID is non-NULL, but the relationship is weak is `TRA_PeopleId = 0` is used, hmmm
	LEFT OUTER JOIN dbo.[Auto]    ON Transactions.TRA_AutoID    = [Auto].AUT_AutoID
	INNER JOIN      dbo.TransType ON Transactions.TRA_TransType = TransType.TTY_TransTypeID
WHERE
	Transactions.TRA_TransType = @transactionType
	AND
	Transactions.TRA_VoidDateTime IS NULL

ORDER BY
	Transactions.TRA_DateAndTime
";
				
				// A non-numeric identifier throws FormatException here, before the command runs.
				Int32 status_TransType = Int32.Parse( status.DatabaseIdentifier, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture );
				cmd.Parameters.Add( "@transactionType", SqlDbType.Int ).Value = status.DatabaseIdentifier;
				
				using( SqlDataReader rdr = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait( false ) )
				{
					List<RepairOrder> results = new List<RepairOrder>();
					while( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( false ) )
					{
						String first = rdr.GetNullableString( 6 );
						String last  = rdr.GetNullableString( 7 );

						String firstName;
						String lastName;
						String businessName;
						
						// A name with only the last part filled is treated as a company. For
						// example, first "" and last "Acme Tires" gives business "Acme Tires", no
						// last name, and the blank first name passed through. Any other
						// combination keeps both as person names with no business.
						if( String.IsNullOrWhiteSpace( first ) && !String.IsNullOrWhiteSpace( last ) )
						{
							firstName = first;
							lastName  = null;
							businessName = last;
						}
						else
						{
							firstName = first;
							lastName  = last;
							businessName = null;
						}


						// The transaction id serves as both primary key and repair order number.
						// Status here is the singular type description, while GetStatusValuesAsync
						// shows the plural.
						RepairOrderTemp r = new RepairOrderTemp()
						{
							PrimaryKey             = DalrevoIdentifier.FromNumber( rdr.GetInt32( 0 ) ),
							PrimaryKeyPrefix       = "TcsTirePower/",
							RepairOrderNumber      = DalrevoIdentifier.FromNumber( rdr.GetInt32( 0 ) ),
							InvoiceNumber          = DalrevoIdentifier.FromNumber( rdr.GetNullableInt32( 1 ) ),
							AppointmentAt          = rdr.GetDateTime( 2 ),
							Status                 = rdr.GetString(4),
							CustomerId             = DalrevoIdentifier.FromNumber( rdr.GetInt32( 5 ) ),
							CustomerFirstName      = firstName,
							CustomerLastName       = lastName,
							CustomerEmail          = rdr.GetNullableString( 8 ),
							CustomerBusiness       = businessName,
							CustomerPhones         = { PhoneNumber.FromNullableString( "Phone 1", rdr.GetNullableString( 9 ) ), PhoneNumber.FromNullableString( "Phone 2", rdr.GetNullableString(10) ) },
							VehicleId              = DalrevoIdentifier.FromNumber( rdr.GetNullableInt32( 11 ) ),
							VehicleMake            = rdr.GetNullableString(12),
							VehicleModel           = rdr.GetNullableString(13),
							VehicleYear            = rdr.GetNullableInt32( 14 ),
							VehiclePlate           = rdr.GetNullableString(15),
							VehicleVin             = rdr.GetNullableString(16),
							VehicleMileage         = rdr.GetNullableInt32( 17 ),
						};
						
						// The mutable builder is turned into an immutable RepairOrder before it is
						// collected.
						results.Add( r.ToImmutable() );
					}
					
					return results;
				}
			}
		}
		
		/// <summary>
		/// A type is included when its id is 1, 4, 5 or 11, or when its description matches one of
		/// the four names. The count uses the same non-void filter and People join as
		/// GetRepairOrdersAsync, and the LEFT JOIN with ISNULL gives 0 for types that have no
		/// transactions.
		/// </summary>
		public async System.Threading.Tasks.Task< IReadOnlyList<RepairOrderStatus> > GetStatusValuesAsync( System.Threading.CancellationToken cancellationToken )
		{
			using( SqlConnection conn = new SqlConnection( this.ConnectionString ) )
			using( SqlCommand    cmd  = conn.CreateCommand() )
			{
				await conn.OpenAsync( cancellationToken ).ConfigureAwait( false );
				cmd.CommandText = @"
SELECT
	TTY_TransTypeID,   -- 0 int!
	TTY_Desc,          -- 1 varchar(40)!    Singular noun
	TTY_Descs,         -- 2 varchar(40)?    Plural noun
	TTY_TransTypeDesc, -- 3 varchar(35)?    Verbose singular noun

	ISNULL( Counts.[Count], 0 ) AS [Count] -- 4 int!
FROM
	dbo.TransType
	LEFT OUTER JOIN
	(
	    SELECT
		    TRA_TransType,
			COUNT(*) AS [Count]
		FROM
			dbo.Transactions
			INNER JOIN dbo.People ON Transactions.TRA_PeopleID = People.PEO_PeopleID
		WHERE
			TRA_VoidDateTime IS NULL
		GROUP BY
			TRA_TransType
	) AS Counts ON dbo.TransType.TTY_TransTypeID = Counts.TRA_TransType

WHERE
	TTY_TransTypeID IN ( 1, 4, 5, 11 )
	OR
	TTY_Desc IN ( 'Invoice', 'Quote', 'Order', 'Work Order' )

ORDER BY
	TTY_TransTypeID
";
				
				using( SqlDataReader rdr = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait( false ) )
				{
					List<RepairOrderStatus> results = new List<RepairOrderStatus>();
					
					while( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( false ) )
					{
						Int32 id = rdr.GetInt32( 0 );
						// The same invariant string is used as both database and config
						// identifier, and GetRepairOrdersAsync parses it back into the type
						// filter.
						String databaseIdentifier = id.ToStringInvariant();

						// The plural noun is preferred and the singular used when it is NULL; for
						// example, Desc "Invoice" with a NULL Descs yields "Invoice".
						String pluralNounObj = rdr.IsDBNull( 2 ) ? rdr.GetString( 1 ) : rdr.GetString( 2 );
						
						RepairOrderStatus stat = new RepairOrderStatus(
							databaseIdentifier : databaseIdentifier,
							description        : pluralNounObj,
							count              : rdr.GetInt32( 4 ),
							configIdentifier   : databaseIdentifier,
							isDataSourceDefault : id == 11 // 11 = "Work Order", 1 = "Invoice"
						);
						
						results.Add( stat );
					}
					
					return results;
				}
			}
		}

		/// <summary>
		/// The test is delegated to the utility with this source's connection string and required
		/// tables.
		/// </summary>
		public System.Threading.Tasks.Task< DatabaseTestResult > TestDatabaseAsync( System.Threading.CancellationToken cancellationToken )
		{
			return this.sqlUtility.TestSqlServerDatabaseAsync( this.ConnectionString, _requiredTables, cancellationToken );
		}
		
		#endregion
	}
}
