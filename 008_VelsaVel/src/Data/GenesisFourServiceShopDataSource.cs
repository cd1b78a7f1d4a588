/*
 * Reads repair orders from a Progress database over ODBC, exposing them through IDataSource and
 * IRepairOrdersDataSource. Every query opens its own connection from ConnectionString, so that
 * property must be set before any call. GetStatusValuesAsync counts all "wk-header" rows and
 * reports them as one default status; TestDatabaseAsync just runs that count. GetRepairOrdersAsync
 * strips the comments from a format-string query, fills in a cutoff two months before now, and
 * maps each row by ordinal into a RepairOrder.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using System.Text.RegularExpressions;
using VelsaVel.Config;
using VelsaVel.Model;
using Meldanor.Utility;

namespace VelsaVel.Data
{
	public class GenesisFourServiceShopDataSource : IDataSource, IRepairOrdersDataSource
	{
		/// <summary>
		/// The connection string is a const, so it already has its value while this static field is
		/// built, even though it is declared below.
		/// </summary>
		private static readonly DataSourceDefaultConfig _sourceDefaultConfig = new DataSourceDefaultConfig(
			TargetSystem.GenesisFourServiceShop,
			false,
			null, null, null, null, null, null, null, null, null,
			null, null, null, null, null, null, null, null,
			null, null,
			null, null,
			connectionString: _defaultConnectionString
		);
		
		private const string _defaultConnectionString = @"Driver={DATADIRECT 4.10 32-BIT Progress SQL92 v9.1E};HOST=localhost;PORT=4364;DB=D:\ServiceShopDBS\DB\s2k.db;UID=sysprogress;PWD=sysprogress;";

		#region IDataSource

		public String Name            => DataResources.Data_GenesisFourServiceShop;
		public String WindowTitleName => DataResources.Data_GenesisFourServiceShop;
		public DatabaseType DatabaseType => DatabaseType.Progress;
		public TargetSystem TargetSystem => TargetSystem.GenesisFourServiceShop;
		/// <summary>
		/// Nothing in this class assigns it, so the caller sets it before querying; each call
		/// builds a fresh OdbcConnection from the current value.
		/// </summary>
		public String  ConnectionString { get; set; }

		/// <summary>
		/// Only the repair-order capability is provided; due items and shops are null.
		/// </summary>
		public IDueItemsDataSource   DueItems    => null;
		public IRepairOrdersDataSource RepairOrders => this;
		public IMultipleShopDataSource  Shops        => null;

		IDataSourceSignalRHttpRequestOptions IDataSource.SignalRHttpRequestOptions => null;

		public System.Threading.Tasks.Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync( Int64 token, Boolean networkDiscovery, System.Threading.CancellationToken cancellationToken )
		{
			return System.Threading.Tasks.Task.FromResult( this.GetConfigDefaults( token, networkDiscovery ) );
		}

		/// <summary>
		/// No discovery is done here: the token and networkDiscovery flag are not used, and the
		/// result is always the single shared default config.
		/// </summary>
		public IReadOnlyList<DataSourceDefaultConfig> GetConfigDefaults( Int64 token, Boolean networkDiscovery )
		{
			return new DataSourceDefaultConfig[] { _sourceDefaultConfig };
		}

		/// <summary>
		/// Success means the count query connected and returned a value. ODBC errors, cancellation
		/// or timeout, and anything else each become a failed result instead of an exception.
		/// </summary>
		public async System.Threading.Tasks.Task<DatabaseTestResult> TestDatabaseAsync(System.Threading.CancellationToken cancellationToken)
		{
			try
			{
				await GetStatusValuesAsync( cancellationToken ).ConfigureAwait( false );
				return DatabaseTestResult.Success;
			}
			catch( OdbcException ex )
			{
				return new DatabaseTestResult("Error during database test: ", ex);
			}
			catch( System.OperationCanceledException ex )
			{
				return new DatabaseTestResult("Operation cancelled or timed-out.", ex);
			}
			catch(Exception ex)
			{
				return new DatabaseTestResult( "Unexpecte error during database test: ", ex );
			}
		}
		
		#endregion
		
		#region IRepairOrdersDataSource

		/// <summary>
		/// This source has exactly one status: "Work Orders", marked as default. Its count covers
		/// every wk-header row, with no date or ro# filter.
		/// </summary>
		public async System.Threading.Tasks.Task< IReadOnlyList<RepairOrderStatus> > GetStatusValuesAsync( System.Threading.CancellationToken cancellationToken )
		{
			using( OdbcConnection conn = new OdbcConnection( this.ConnectionString ) )
			using( OdbcCommand    cmd  = conn.CreateCommand() )
			{
				// The table name holds a hyphen, so it is double-quoted as an SQL identifier; the
				// verbatim string's doubled quotes produce those quotes.
				cmd.CommandText = @"SELECT COUNT(*) FROM PUB.""wk-header""";
				
				await conn.OpenAsync( cancellationToken ).ConfigureAwait( false );
				
				Int32 count = (Int32)await cmd.ExecuteScalarAsync( cancellationToken ).ConfigureAwait( false );
				
				RepairOrderStatus result = RepairOrderStatus.FromHumanReadableDatabaseText( "Work Orders", count, isDefault: true );

				return new RepairOrderStatus[] { result };
			}
		}

		/// <summary>
		/// Comment ordinals give the column positions that GetRepairOrdersAsync reads by index, so
		/// reordering this SELECT means updating those reads. The {0:M/d/yyyy} placeholder takes
		/// the cutoff date as month/day/year without leading zeros. Identifiers are quoted because
		/// they contain hyphens and #.
		/// </summary>
		private const String _wkHeaderSqlOrig = @"
SELECT
	wo.""wk-id"",        -- 00 -  `primaryKey`
	wo.""wk-class"",     -- 01 -  
	wo.""wk-status"",    -- 02 -  
	wo.""wk-date"",      -- 03 -  `appointmentAt` -- this is actually the date-created column
	wo.""ro#"",          -- 04 -  `repairOrderNumber`
	wo.""pinv#"",        -- 05 -  `invoiceNumber`
	wo.""est#"",         -- 06 -  `estimateNumber`
	wo.""cust#"",        -- 07 -  `customerId`
	wo.""unit#"",        -- 08 -  this is a non-unique composite FK for VehicleId along with `cust#`
	wo.""ven#"",         -- 09 -  
	wo.""complete"",     -- 10 -  
	wo.""scust#"",       -- 11 -  
	c.""name"",          -- 12 -  
	c.""first_name"",    -- 13 -  `customerFirstName`
	c.""last_name"",     -- 14 -  `customerLastName`
	c.""bus-name"",      -- 15 -  `customerBusiness`
	c.""email"",         -- 16 -  ``
	c.""home-phone"",    -- 17 -  Seems to be a local formatted number without CC code with free-text notes after the number.
	c.""home-fax"",      -- 18 -  Dana's shop uses this to store mobile-phone numbers - I don't know what other shops do.
	c.""bus-phone"",     -- 19 -  
	c.""bus-fax"",       -- 20 -  
	v.""make"",          -- 21 -  `vehicleMake`
	v.""model"",         -- 22 -  `vehicleModel`
	v.""cuyear"",        -- 23 -  `vehicleYear` -- Int32
	v.""vin#"",          -- 24 -  `vehicleVin`
	v.""lic#"",          -- 25 -  `vehiclePlate`
	v.""mileage""        -- 26 -  `vehicleMileage` -- Annoyingly, this is a mutable attribute on `cunit` (Vehicle) rather than per-WorkOrder... dumb.

FROM
	PUB.""wk-header""       AS wo
	INNER JOIN PUB.customer AS c ON wo.""cust#"" = c.""cust#""
	INNER JOIN PUB.cunit    AS v ON wo.""cust#"" = v.""cust#"" AND wo.""unit#"" = v.""unit#""
	
WHERE
	wo.""wk-date"" >= '{0:M/d/yyyy}'
	AND
	wo.""ro#"" > 0
ORDER BY
	""wk-date"" DESC
";

		/// <summary>
		/// Built once when the type is initialised, so the regex runs only once.
		/// </summary>
		private static readonly String _wkHeaderSqlFmt = RemoveSqlComments( _wkHeaderSqlOrig );

		/// <summary>
		/// With Multiline, $ matches at each line end, so everything from "--" to the end of each
		/// line is removed. For example, a select line that ends in "-- 07 -  `customerId`" keeps
		/// only the column and its comma.
		/// </summary>
		private static String RemoveSqlComments( String sql )
		{
			Regex pattern = new Regex( "--.*$", RegexOptions.Multiline );
			return pattern.Replace( sql, String.Empty );
		}

		/// <summary>
		/// Returns null for every status; no orders are kept between calls.
		/// </summary>
		public IReadOnlyList<RepairOrder> GetCachedRepairOrders( RepairOrderStatus status )
		{
			return null;
		}

		/// <summary>
		/// The status argument is not read, so every call returns the same query: rows dated on or
		/// after the cutoff with ro# above zero, newest first.
		/// </summary>
		public async System.Threading.Tasks.Task< IReadOnlyList<RepairOrder> > GetRepairOrdersAsync( RepairOrderStatus status, System.Threading.CancellationToken cancellationToken )
		{
			using( OdbcConnection conn = new OdbcConnection( this.ConnectionString ) )
			using( OdbcCommand    cmd  = conn.CreateCommand() )
			{
				// The cutoff is based on UTC time and is formatted with the invariant culture into
				// the date literal of the query.
				DateTime twoMonthsAgo = DateTime.UtcNow.AddMonths( -2 );
				cmd.CommandText = _wkHeaderSqlFmt.FormatInvariant( twoMonthsAgo );
				
				await conn.OpenAsync( cancellationToken ).ConfigureAwait( false );
				
				DbDataReader reader = await cmd.ExecuteReaderAsync( cancellationToken ).ConfigureAwait( false );
				using( OdbcDataReader rdr = (OdbcDataReader)reader )
				{
					List<RepairOrder> results = new List<RepairOrder>();
				
					while( await rdr.ReadAsync().ConfigureAwait( false ) )
					{
						// Both values are read as non-null integers because they make up the
						// synthetic vehicle id below.
						Int32 custId  = rdr.GetInt32( 7 );
						Int32 vehicle = rdr.GetInt32( 8 );
						
						// NOTE: G4SS doesn't have a composite-ID concept for Locations as we don't need it, so we'll make one out of the CustomerId/VehicleID pair
						String locationCompositeString = "C{0:D}V{1:D}".FormatInvariant( custId, vehicle );

						// The four phone columns get fixed labels, and any entry the factory
						// returns as null is dropped, so the list can hold zero to four numbers.
						var phones = new PhoneNumber[]
						{
							PhoneNumber.FromNullableStringWithOverriddenLabel( rdr.GetNullableString(17), "Home" ),
							PhoneNumber.FromNullableStringWithOverriddenLabel( rdr.GetNullableString(18), "Fax"  ),
							PhoneNumber.FromNullableStringWithOverriddenLabel( rdr.GetNullableString(19), "Business" ),
							PhoneNumber.FromNullableStringWithOverriddenLabel( rdr.GetNullableString(20), "Business  Fax" ),
						}.Where( pn => pn != null ).ToList();
						
						// The ordinals must match the SELECT list above.
						RepairOrder rd = new RepairOrder(
							primaryKey            : DalrevoIdentifier.FromNumber( rdr.GetNullableInt32( 0 ) ),
							primaryKeyPrefix      : "ServiceShop/",
							repairOrderNumber     : DalrevoIdentifier.FromNumber( rdr.GetNullableInt32( 4 ) ),
							invoiceNumber         : DalrevoIdentifier.FromNumber( rdr.GetNullableInt32( 5 ) ),
							estimateNumber        : DalrevoIdentifier.FromNumber( rdr.GetNullableInt32( 6 ) ),
							dateAppointment       : rdr.GetNullableDateTime( 3 ),
							status                : rdr.GetNullableString( 2 ),
							customerId            : DalrevoIdentifier.FromNumber( rdr.GetNullableInt32( 7 ) ),
							customerBusiness      : rdr.GetNullableString( 15 ),
							customerFirstName     : rdr.GetNullableString( 13 ),
							customerLastName      : rdr.GetNullableString( 14 ),
							customerEmail         : rdr.GetNullableString( 16 ),
							vehicleId             : DalrevoIdentifier.FromText( locationCompositeString ),
							vehicleMake           : rdr.GetNullableString( 21 ),
							vehicleModel          : rdr.GetNullableString( 22 ),
							vehicleYear           : rdr.GetNullableInt32 ( 23 ),
							vehicleVin            : rdr.GetNullableString( 24 ),
							vehiclePlate          : rdr.GetNullableString( 25 ),
							vehicleMileage        : rdr.GetNullableInt32 ( 26 ),
							customerPhones        : phones
							);

						results.Add( rd );
					}

					return results;
				}
			}
		}
		
		#endregion
	}
}
