/*
 * Reads repair orders and their status list from a Mitchell SQL Server database and describes that
 * source to the rest of the application. GetRepairOrdersAsync sends one batch with two result
 * sets: one row per repair order for the requested status, then that status's customer phone
 * numbers. It buffers the orders as mutable temporaries, attaches phones by customer id, and then
 * converts each temporary to its final form. Each query opens and disposes its own connection from
 * the configured connection string, so calls share no open state. Only the two static tables are
 * shared, used for default discovery and database testing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Sfcd.Utility;
using Sfcd.Utility.Linq.Objects;

using VelsaVel.Config;
using VelsaVel.Model;
using VelsaVel.Services;

namespace VelsaVel.Data
{
	public class MitchellSqlDataSource : IDataSource, IRepairOrdersDataSource
	{
		/// <summary>
		/// Discovery defaults for this source: the target system, false, and null for every other
		/// setting.
		/// </summary>
		private static readonly DataSourceDefaultConfig _defaultConfig = new DataSourceDefaultConfig(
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

		/// <summary>
		/// Tables the database must have; both config discovery and TestDatabaseAsync check for
		/// them.
		/// </summary>
		private static readonly SqlTableName[] _requiredTables = SqlTableName.CreateArray(
			"DMV.Make",
			"DMV.Model",
			"DMV.SubModel",
			"SM.Customers",
			"SM.RecordNumber",
			"SM.RepairOrder",
			"SM.RepairOrderPhase",
			"SM.Vehicle"
		);

		public String Name { get { return DataResources.Data_MitchellSql; } }
		public String WindowTitleName { get { return DataResources.Data_Mitchell_Title; } }

		public DatabaseType DatabaseType { get { return DatabaseType.SqlServer; } }
		public TargetSystem TargetSystem { get { return TargetSystem.MitchellSql; } }
		public String ConnectionString { get; set; }

		/// <summary>
		/// This source offers no due-items or multi-shop data, so those accessors return null,
		/// while RepairOrders returns this same object.
		/// </summary>
		public IDueItemsDataSource DueItems { get { return null; } }
		public IRepairOrdersDataSource RepairOrders { get { return this; } }
		public IMultipleShopDataSource Shops { get { return null; } }

		public Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(Int64 token, Boolean networkDiscovery, CancellationToken cancellationToken)
		{
			return SqlServerUtility.GetSqlServerConfigDefaultsAsync( token, networkDiscovery, _defaultConfig, _requiredTables, cancellationToken );
		}

		public IList<RepairOrder> GetCachedRepairOrders(RepairOrderStatus status)
		{
			// No cache is kept, so this always returns null and callers must use
			// GetRepairOrdersAsync.
			return null;
		}

		public async Task<IList<RepairOrder>> GetRepairOrdersAsync(RepairOrderStatus status, CancellationToken cancellationToken)
		{
			// Connection and command are created per call and disposed when the method returns or
			// throws.
			using( SqlConnection c = new SqlConnection( this.GetConnectionString() ) )
			using( SqlCommand cmd = c.CreateCommand() )
			{
				// Continuations run without the captured synchronization context, which every
				// await here follows.
				await c.OpenAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

				// Both SELECTs filter on the same @status, so the phone set covers exactly the
				// customers of the returned orders. The first set is ordered by PromiseDate
				// descending, and the C# reads its columns by the ordinal noted beside each one.
				cmd.CommandText = @"
SELECT
	SM.RepairOrder.RepairOrderId,   --  0, int           NOT NULL -- This is the table primary key and the 'fallback' for the number displayed in the Mitchell desktop software for the 'RO' column.
	SM.RecordNumber.RecordNumberId, --  1, int               NULL -- This is the Invoice number, but it's optional. If this is non-NULL then this is displayed in the 'RO' column, otherwise RepairOrderId is displayed.
	SM.Estimate.EstimateId,         --  2, int               NULL, OUTER JOIN -- I'm including this for completeness, in case any cusotmers want it.

	SM.RepairOrder.TimeIn,          --  3, datetime          NULL
	
	SM.Customers.CustId,            --  4, int           NOT NULL, OUTER JOIN
	SM.Customers.FirstName,         --  5, nvarchar(20)  NOT NULL, OUTER JOIN
	SM.Customers.LastName,          --  6, nvarchar(50)  NOT NULL, OUTER JOIN
	SM.Customers.EmailAddress,      --  7, nvarchar(max) NOT NULL, OUTER JOIN
	SM.Addresses.Company,           --  8, nvarchar(32)  NOT NULL, OUTER JOIN
	
	DMV.Make.[Name] AS Make,        --  9, nvarchar(50)  NOT NULL, OUTER JOIN
	DMV.Model.[Name] AS Model,      -- 10, nvarchar(50)  NOT NULL, OUTER JOIN
--	DMV.SubModel.[Name] AS SubModel,
	SM.Vehicle.[Year],              -- 11, int           NOT NULL, OUTER JOIN
	SM.Vehicle.Vin,                 -- 12, nvarchar(30)  NOT NULL, OUTER JOIN
	SM.Vehicle.License,             -- 13, nvarchar(10)  NOT NULL, OUTER JOIN
	
	SM.RepairOrderPhase.Phase,      -- 14, nvarchar(21)  NOT NULL
	SM.RepairOrder.OdometerIn       -- 15, int               NULL

FROM
	SM.RepairOrder
	LEFT OUTER JOIN SM.RecordNumber     ON SM.RepairOrder.RepairOrderId      = SM.RecordNumber.RepairOrderId
	INNER      JOIN SM.RepairOrderPhase ON SM.RepairOrder.RepairOrderPhaseId = SM.RepairOrderPhase.RepairOrderPhaseId
	
	LEFT OUTER JOIN SM.Estimate          ON SM.RepairOrder.RepairOrderId = SM.Estimate.RepairOrderId

	LEFT OUTER JOIN SM.Customers         ON SM.RepairOrder.CustId          = SM .Customers.CustId
	LEFT OUTER JOIN SM.CustomerAddresses ON SM.Customers.CustId            = SM.CustomerAddresses.CustID
	LEFT OUTER JOIN SM.Addresses         ON SM.CustomerAddresses.AddressId = SM.Addresses.AddressId

	LEFT OUTER JOIN SM.Vehicle   ON SM.RepairOrder.VehicleId = SM .Vehicle.VehicleId
	LEFT OUTER JOIN DMV.SubModel ON SM.Vehicle.SubModelId    = DMV.SubModel.SubModelId
	LEFT OUTER JOIN DMV.Model    ON DMV.SubModel.ModelID     = DMV.Model.ModelId
	LEFT OUTER JOIN DMV.Make     ON SM.Vehicle.MakeId        = DMV.Make.MakeId

WHERE
	SM.RepairOrderPhase.Phase = @status
ORDER BY
	SM.RepairOrder.PromiseDate DESC;

-- Mitchell stores phone numbers separately from Customers:

SELECT
	DISTINCT
	SM.Customers.CustId,       -- 0 int!
	SM.CustomerPhones.CustId,  -- 1 int!
	SM.CustomerPhones.PhoneId, -- 2 int!
	SM.PhoneNum.PhoneId,       -- 3 int!
	SM.PhoneNum.PhoneDescId,   -- 4 int!
	SM.PhoneNum.PhoneNum,      -- 5 nvarchar(15)?
	SM.PhoneNum.Ext,           -- 6 varchar(5)?
	SM.PhoneNum.Display,       -- 7 bit?
	SM.PhoneDesc.PhoneDescId,  -- 8 int!
	SM.PhoneDesc.Description   -- 9 nvarchar(50)?
FROM
	-- The INNER JOINs are appropriate here.
	SM.RepairOrder
	INNER JOIN SM.RepairOrderPhase ON SM.RepairOrder.RepairOrderPhaseId = SM.RepairOrderPhase.RepairOrderPhaseId
	INNER JOIN SM.Customers        ON SM.RepairOrder.CustId             = SM.Customers.CustId
	INNER JOIN SM.CustomerPhones   ON SM.Customers.CustId               = SM.CustomerPhones.CustId
	INNER JOIN SM.PhoneNum         ON SM.CustomerPhones.PhoneId         = SM.PhoneNum.PhoneId
	INNER JOIN SM.PhoneDesc        ON SM.PhoneNum.PhoneDescId           = SM.PhoneDesc.PhoneDescId -- non-null foreign key, INNER JOIN is okay.
WHERE
	SM.RepairOrderPhase.Phase = @status
--	AND
--	COALESCE( SM.PhoneNum.Display, 0 ) = 1 -- I'm not sure what PhoneNum.Display means, but it was causing lots of numbers to be hidden incorrectly.
";
				// Sent as VarChar and compared with RepairOrderPhase.Phase, so the value must be
				// the phase text as stored.
				cmd.Parameters.Add( "@status", SqlDbType.VarChar ).Value = status.DatabaseIdentifier;

				using( SqlDataReader rdr = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false ) )
				{
					// Orders are buffered because phone numbers arrive only in the second result
					// set, after every order row has been read.
					List<RepairOrderTemp> temps = new List<RepairOrderTemp>();

					while( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false ) )
					{
						// Prefix stored on each order beside its primary key, tagging it as coming
						// from this source.
						const String PRIMARY_KEY_PREFIX = "MitchellSql/";
						Int32  repairOrderId = rdr.GetInt32(0);
						Int32? recordNumberId = rdr.GetNullableInt32(1);
						Int32? estimateId = rdr.GetNullableInt32(2);

						DalrevoIdentifier primaryKey  = new DalrevoIdentifier(                                      repairOrderId  );
						// The displayed RO number prefers the invoice's RecordNumberId and falls
						// back to RepairOrderId. For example, if the record number is NULL and the
						// id is 1042, it shows 1042; if the record number is 7, it shows 7.
						DalrevoIdentifier repairOrderId_displayed = new DalrevoIdentifier(                          recordNumberId ?? repairOrderId );
						DalrevoIdentifier estimateId_displayed    = new DalrevoIdentifier(                                      estimateId     );
						// Column 4 comes through outer joins and may be NULL when an order has no
						// customer row. This value is later the key for phone lookup.
						DalrevoIdentifier customerId              = new DalrevoIdentifier(                                      rdr.GetNullableInt32(4) );

						RepairOrderTemp temp = new RepairOrderTemp()
						{
							PrimaryKeyPrefix      =  PRIMARY_KEY_PREFIX,
							PrimaryKey            =  primaryKey,
							RepairOrderNumber     =  repairOrderId_displayed,
							InvoiceNumber         =  new DalrevoIdentifier( recordNumberId ),
							EstimateNumber        =  estimateId_displayed,
							Status                =  rdr.GetString(14),
							AppointmentAt         =  rdr.GetNullableDateTime( 3 ),
							CustomerId            =  customerId,
							CustomerEmail         =  rdr.GetNullableString( 7 ),
							CustomerBusiness      =  rdr.GetNullableString( 8 ),
							CustomerFirstName     =  rdr.GetNullableString( 5 ),
							CustomerLastName      =  rdr.GetNullableString( 6 ),
							VehicleMake           =  rdr.GetNullableString( 9 ),
							VehicleMileage        =  rdr.GetNullableInt32(  15 ),
							VehicleModel          =  rdr.GetNullableString( 10 ),
							VehiclePlate          =  rdr.GetNullableString( 13 ),
							VehicleVin            =  rdr.GetNullableString( 12 ),
							VehicleYear           =  RepairOrder.GetVehicleYear( rdr.GetNullableInt32( 11 ) ),
						};

						temps.Add( temp );
					}

					// Phone numbers:
					Dictionary<DalrevoIdentifier,List<PhoneNumber>> phoneNumbersByCustomers = new Dictionary<DalrevoIdentifier, List<PhoneNumber>>();

					// Advances to the phone result set. It must follow the loop that reads every
					// order row.
					await rdr.NextResultAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );
					while( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false ) )
					{
						// Column 0 is SM.Customers.CustId, so this key is a customer id and
						// matches t.CustomerId in the lookup below.
						DalrevoIdentifier phoneNumId = new DalrevoIdentifier( rdr.GetInt32(0) );

						String areaCode    = rdr.GetNullableString(5);
						String internalExt = rdr.GetNullableString(6);
						// Built from the description text (column 9), the PhoneNum column read as
						// areaCode, and the extension. FromNullableString may return null.
						PhoneNumber pn = PhoneNumber.FromNullableString( rdr.GetNullableString(9), PhoneNumber.Concat( null, areaCode ), internalExt );
						// Null results are dropped, so a customer whose numbers all yield null
						// gets no dictionary entry.
						if( pn != null )
						{
							// Groups the number under its customer id. DISTINCT in the query keeps
							// a customer with several orders from producing repeated rows.
							phoneNumbersByCustomers.AddToInnerList( phoneNumId, pn );
						}
					}

					// Add them to the result set:
					foreach( RepairOrderTemp t in temps )
					{
						// Orders whose customer has no phone rows are left with the phone list
						// they already had.
						if( phoneNumbersByCustomers.TryGetValue( t.CustomerId, out List<PhoneNumber> nums ) )
						{
							t.CustomerPhones.AddRange( nums );
						}
					}

					// Then convert from temp to final form:
					return temps.Select( t => t.ToImmutable() ).ToList();
				}
			}
		}

		public async Task<IList<RepairOrderStatus>> GetStatusValuesAsync(CancellationToken cancellationToken)
		{
			using( SqlConnection c = new SqlConnection( this.GetConnectionString() ) )
			using( SqlCommand cmd = c.CreateCommand() )
			{
				await c.OpenAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false );

				// The LEFT JOIN with COALESCE lists every phase, even those with no repair orders
				// (count 0), sorted by phase name.
				cmd.CommandText = @"
SELECT
	Phase,
	COALESCE( [Count], 0 ) AS [Count]
FROM
	SM.RepairOrderPhase
	LEFT OUTER JOIN
	(
		SELECT
			RepairOrderPhaseId,
			COUNT(*) AS [Count]
		FROM
			SM.RepairOrder
		GROUP BY
			RepairOrderPhaseId
	) AS PhaseUsage
		ON PhaseUsage.RepairOrderPhaseId = SM.RepairOrderPhase.RepairOrderPhaseId
ORDER BY
	Phase
";
				using( SqlDataReader rdr = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false ) )
				{
					List<RepairOrderStatus> list = new List<RepairOrderStatus>();
					while( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( continueOnCapturedContext: false ) )
					{
						// Phase is read with GetString, and the count is never NULL thanks to
						// COALESCE.
						String raw = rdr.GetString(0);
						Int32  documentCount = rdr.GetInt32(1);

						// Blank or whitespace-only phase names are left out of the list.
						if( String.IsNullOrWhiteSpace( raw ) )
						{
							// Skip.
							continue;
						}

						// Only the phase spelled exactly "RO" is flagged, and it is the identifier
						// passed to EnsureDefault below.
						Boolean isROStatus = raw == "RO";

						RepairOrderStatus status = RepairOrderStatus.FromHumanReadableDatabaseText( raw, documentCount, isROStatus );
						list.Add( status );
					}

					// Runs after every row is read, so the default check sees the complete list.
					RepairOrderStatus.EnsureDefault( list, databaseIdentifier: "RO" );

					return list;
				}
			}
		}

		/// <summary>
		/// Uses the same required-table list as config discovery, so testing and discovery check
		/// the same schema.
		/// </summary>
		public Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken)
		{
			String connectionString = this.GetConnectionString();

			return SqlServerUtility.TestDatabaseAsync( connectionString, _requiredTables, cancellationToken );
		}
	}
}
