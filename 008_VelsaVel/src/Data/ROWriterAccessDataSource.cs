/*
 * Exposes a repair-order Access database, read through OLE DB, as a data source for repair orders
 * and due items. GetConfigDefaultsAsync finds database files through two current-user registry
 * entries and turns each into an enabled configuration with a connection string. The read methods
 * each open their own connection and reuse one command: first the six phone labels from
 * PhoneFields, then the main query built by ROWriterAccessSql. The rows are then mapped column by
 * column into temporary builders, which are frozen with ToImmutable. Column positions in the
 * readers must match the SELECT lists in ROWriterAccessSql exactly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using VelsaVel.Config;
using VelsaVel.Model;
using Meldanor.Utility;

namespace VelsaVel.Data
{
	public class ROWriterAccessDataSource : IDataSource, IRepairOrdersDataSource, IDueItemsDataSource
	{

		public ROWriterAccessDataSource()
		{
		}

		private const string DefaultStatus_RO = ROWriterAccessSql.StatusRO;

		/// <summary>
		/// Base configuration, disabled and without a connection string. It serves as the template
		/// for each discovered database and is returned as is when none is found.
		/// </summary>
		private static readonly DataSourceDefaultConfig _sourceDefaultConfig = new DataSourceDefaultConfig
		(
			TargetSystem.ROWriterAccess,
			isEnabled: false,
			defaultStatus: ROWriterAccessSql.StatusRO,
			rewriteCustomerZipcodeToFiveDigits: true,
			useUtcTimestamps: true
		);

		public string Name => DataResources.Data_ROWriterAccess;

		public string WindowTitleName => DataResources.Data_ROWriter_Title;

		public DatabaseType DatabaseType => DatabaseType.Access;

		public TargetSystem TargetSystem => TargetSystem.ROWriterAccess;

		public string ConnectionString { get; set; }

		/// <summary>
		/// The one instance serves all three interfaces, so these properties return itself.
		/// </summary>
		public IDueItemsDataSource DueItems => this;

		public IRepairOrdersDataSource RepairOrders => this;

		#region ReadDataSource

		/// <summary>
		/// Only a single shop is supported, so there is no multi-shop view.
		/// </summary>
		public IMultipleShopDataSource Shops => null;

		#endregion ReadDataSource

		public Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync
		(
			long token,
			bool networkDiscovery,
			CancellationToken cancellationToken
		)
		{
			// Collects one entry per database found, primary data set first, then data set 2.
			var retRo = new List<DataSourceDefaultConfig>();

			// RO Writer is not a service. It's only ever installed on the same
			// computer that interfaces with its database. No network option.

			string roMdbPath = GetMdbPathFromRegistry
			(
				keyPath: @"Software\Progressive Automotive Systems\R.O. Writer",
				dataPathValueName: "DataPath",
				fileNameValueName: "DataFile"
			);

			if( roMdbPath != null )
			{
				string connString = AccessUtility.GetConnectionString
				(
					fileName: roMdbPath,
					uidPwd: null // RO access works with no authentication.
				);
				retRo.Add( new DataSourceDefaultConfig( _sourceDefaultConfig, isEnabled: true, connectionString: connString ) );
			}

			// Check for Data Set 2 primary database location
			string ro2MdbPath = GetMdbPathFromRegistry
			(
				keyPath: @"Software\Progressive Automotive Systems\R.O. Writer\DataSets",
				dataPathValueName: "DataPath1",
				fileNameValueName: "DataFile1"
			);

			if( ro2MdbPath != null )
			{
				string connString = AccessUtility.GetConnectionString
				(
					fileName: ro2MdbPath,
					uidPwd: null // RO access works with no authentication.
				);
				retRo.Add( new DataSourceDefaultConfig( _sourceDefaultConfig, isEnabled: true, connectionString: connString ) );
			}

			// With no registry entries at all, the disabled template is still returned, so callers
			// always get at least one entry.
			if( retRo.Count == 0 )
				retRo.Add( _sourceDefaultConfig );

			return Task.FromResult( (IReadOnlyList<DataSourceDefaultConfig>)retRo );
		}

		/// <summary>
		/// Reads a folder and a file name from two string values under HKEY_CURRENT_USER and
		/// combines them, e.g. "C:\Data" and "ro.mdb" give "C:\Data\ro.mdb". Returns null if the
		/// key is absent, either value is not a plain string kind, or reading throws.
		/// </summary>
		private static string GetMdbPathFromRegistry( string keyPath, string dataPathValueName, string fileNameValueName )
		{
			using( RegistryKey roRegKey = Registry.CurrentUser.OpenSubKey( keyPath, false ) )
			{
				if( roRegKey == null )
					return null;

				try
				{
					// GetValueKind throws IOException when the value does not exist; the catch
					// below turns that into a null result.
					if( roRegKey.GetValueKind( dataPathValueName ) != RegistryValueKind.String )
						return null;

					if( roRegKey.GetValueKind( fileNameValueName ) != RegistryValueKind.String )
						return null;

					string roDataPath = roRegKey.GetValue( dataPathValueName, null ) as string;
					string roDataFile = roRegKey.GetValue( fileNameValueName, null ) as string;

					if( roDataPath == null || roDataFile == null )
						return null;

					return Path.Combine( roDataPath, roDataFile );
				}
				catch( System.Security.SecurityException ) { }
				catch( IOException ) { }
				catch( UnauthorizedAccessException ) { }
			}
			return null;
		}

		/// <summary>
		/// Both the estimate table and the repair-order table must exist for the database test to
		/// pass.
		/// </summary>
		private static readonly string[] _requiredTables = new[] { ROWriterAccessSql.StatusERO, ROWriterAccessSql.StatusRO };

		public Task<DatabaseTestResult> TestDatabaseAsync( CancellationToken cancellationToken )
		{
			return AccessUtility.TestDatabaseAsync( this, _requiredTables );
		}

		/// <summary>
		/// Reads the six phone-slot labels from the first row of PhoneFields. They are returned in
		/// column order, so index i labels the i-th phone column group in the later queries. An
		/// empty PhoneFields table yields six "Phone" labels; a null cell stays null here and is
		/// replaced by the caller.
		/// </summary>
		private static async Task<List<string>> GetPhoneKinds( OleDbCommand cmd, CancellationToken cancellationToken )
		{
			var phoneKinds = new List<string>( 6 );
			cmd.CommandText = ROWriterAccessSql.GetPhoneKindsSql();
			using( OleDbDataReader rdr = await cmd.ExecuteOleDbReaderAsync( cancellationToken ).ConfigureAwait( false ) )
			{
				if( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( false ) == true )
				{
					for( int i = 0; i < 6; i++ )
					{
						phoneKinds.Add( rdr.GetNullableString( i ) );
					}
				}
				else
				{
					for( int i = 0; i < 6; i++ )
					{
						phoneKinds.Add( "Phone" );
					}
				}
			}
			return phoneKinds;
		}

		#region IRepairOrdersDataSource Members

		/// <summary>
		/// No cache is kept; this always returns null.
		/// </summary>
		public IList<RepairOrder> GetCachedRepairOrders( RepairOrderStatus status )
		{
			return null;
		}

		/// <summary>Asynchronously gets the repair orders from the R.O. Writer database.</summary>
		/// <param name="status">The status to include.</param>
		/// <returns>Returns a <see cref="Task" />&lt;<see cref="IList{RepairOrder}" />&gt; whose result is a list of repair orders.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="status" /> is <see langword="null" />.</exception>
		public async Task<IList<RepairOrder>> GetRepairOrdersAsync( RepairOrderStatus status, CancellationToken cancellationToken )
		{
			if( status == null )
				throw new ArgumentNullException( nameof( status ) );

			using( OleDbConnection conn = await AccessUtility.ConnectAsync( connectionString: this.GetConnectionString(), cancellationToken: cancellationToken ).ConfigureAwait( false ) )
			using( OleDbCommand cmd = conn.CreateCommand() )
			{
				// The phone labels must be loaded before CommandText is replaced, because both
				// queries run on the same command.
				List<string> phoneKinds = await GetPhoneKinds( cmd, cancellationToken ).ConfigureAwait( false );

				cmd.CommandText = ROWriterAccessSql.GetRepairOrdersSql( status.DatabaseIdentifier );

				using( OleDbDataReader rdr = await cmd.ExecuteOleDbReaderAsync( cancellationToken ).ConfigureAwait( false ) )
				{
					var ret = new List<RepairOrder>();

					while( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( false ) )
					{
						// Both mileage columns are read as text and parsed. A missing or
						// unparsable value counts as 0, and the larger of the two is used. For
						// example, out empty and in "45210" gives 45210.
						int? mileageOut = rdr.GetNullableString( 1 ).ToInt32Invariant();
						int mileageOutValue = mileageOut.HasValue ? mileageOut.GetValueOrDefault() : 0;

						int? mileageIn = rdr.GetNullableString( 2 ).ToInt32Invariant();
						int mileageInValue = mileageIn.HasValue ? mileageIn.GetValueOrDefault() : 0;

						int vehicleMileage = Math.Max( mileageOutValue, mileageInValue );

						string customerFirstName = rdr.GetNullableString( 10 );
						string customerLastName  = rdr.GetNullableString( 11 );
						string customerBusiness  = rdr.GetNullableString( 12 );

						customerFirstName = ROWriterUtility.ROClean( customerFirstName );
						customerLastName = ROWriterUtility.ROClean( customerLastName );
						customerBusiness = ROWriterUtility.ROClean( customerBusiness );

						// The business name is recomputed from the cleaned first, last and
						// business names, so the cleaning must happen first.
						customerBusiness = ROWriterUtility.GetBusinessName( customerFirstName, customerLastName, customerBusiness );

						var primaryKey = new DalrevoIdentifier( rdr.GetNullableString( 0 ) );
						// Rows whose key reports IsEmpty are skipped entirely.
						if( !primaryKey.IsEmpty )
						{
							var temp = new RepairOrderTemp
							{
								PrimaryKeyPrefix = "ROW/",
								PrimaryKey = primaryKey,
								RepairOrderNumber = primaryKey,
								AppointmentAt = (DateTime?)rdr.GetDateTime( 3 ),
								Status = rdr.GetString( 4 ),
								VehicleMake = rdr.GetNullableString( 5 ),
								VehicleModel = rdr.GetNullableString( 6 ),
								VehicleYear = RepairOrder.GetVehicleYear( rdr.GetNullableString( 7 ) ),
								VehiclePlate = rdr.GetNullableString( 8 ),
								VehicleVin = rdr.GetNullableString( 9 ),
								VehicleMileage = (int?)vehicleMileage,

								CustomerFirstName = customerFirstName,
								CustomerLastName = customerLastName,
								CustomerBusiness = customerBusiness,
								CustomerEmail = rdr.GetNullableString( 13 ),
							};

							// Phone groups start at column 14, three columns each (area code,
							// number, extension). The sixth group reads columns 29, 30 and 31.
							// Blank labels fall back to "Phone", and a null phone result is not
							// added.
							for( int i = 0, c = 14; i < 6; i++, c += 3 ) //For each group of AC, phone number and extension columns
							{
								string areaCode = rdr.GetNullableString( c );
								string phoneNumber = rdr.GetNullableString( c + 1 );
								string phoneExt = rdr.GetNullableString( c + 2 );
								string phoneKind = phoneKinds[i];
								if( String.IsNullOrWhiteSpace( phoneKind ) )
									phoneKind = "Phone";
								var phone = PhoneNumber.FromNullableString( phoneKind, PhoneNumber.Concat( areaCode, phoneNumber ), phoneExt );
								if( phone != null )
									temp.CustomerPhones.Add( phone );
							}

							ret.Add( temp.ToImmutable() );
						}
					}

					return ret;
				}
			}
		}

		/// <summary>
		/// Returns one status per row of the status-count query (ALL, RO, ERO, ERO30), with its
		/// description and row count; "RO" is marked as the default.
		/// </summary>
		public async Task<IList<RepairOrderStatus>> GetStatusValuesAsync( CancellationToken cancellationToken )
		{
			using( OleDbConnection conn = await AccessUtility.ConnectAsync( connectionString: this.GetConnectionString(), cancellationToken: cancellationToken ).ConfigureAwait( false ) )
			using( OleDbCommand cmd = conn.CreateCommand() )
			{
				await GetPhoneKinds( cmd, cancellationToken ).ConfigureAwait( false );

				cmd.CommandText = ROWriterAccessSql.GetRepairOrderStatusValues();

				using( OleDbDataReader rdr = await cmd.ExecuteOleDbReaderAsync( cancellationToken ).ConfigureAwait( false ) )
				{
					var ret = new List<RepairOrderStatus>();
					while( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( false ) )
					{
						string tableName = rdr.GetString( 0 );
						// The column is still read to keep the reader position explicit; its value
						// is discarded.
						rdr.GetString( 1 ); // Not used.
						int count = rdr.GetInt32( 2 );

						string description = ROWriterAccessSql.GetStatusDescriptionFromTableName( tableName );
						// An identifier not known to GetStatusDescriptionFromTableName throws, so
						// the query and that switch must list the same names.
						ret.Add( RepairOrderStatus.FromEnumText( value: tableName, description: description, isDefault: tableName == DefaultStatus_RO, repairOrderCount: count ) );
					}

					// A missing default is an error rather than a silent failure.
					RepairOrderStatus.AssertDefault( ret );

					// Sort by table name so the order is stable.
					ret.Sort( ( a, b ) => { return a.DatabaseIdentifier.CompareTo( b.DatabaseIdentifier ); } );

					return ret;
				}
			}
		}

		#endregion IRepairOrdersDataSource Members

		/// <summary>
		/// No cache is kept; this always returns null.
		/// </summary>
		public IList<DueItem> GetCachedDueItems( DateTime dateTimeStart, DateTime dateTimeEnd, string operation )
		{
			return null;
		}

		public async Task<IList<DueItem>> GetDueItemsAsync( DateTime dateTimeStart, DateTime dateTimeEnd, string operation )
		{
			// No token is accepted by this method, so these queries cannot be cancelled.
			var cancellationToken = CancellationToken.None;

			using( OleDbConnection conn = await AccessUtility.ConnectAsync( connectionString: this.GetConnectionString(), cancellationToken: cancellationToken ).ConfigureAwait( false ) )
			using( OleDbCommand cmd = conn.CreateCommand() )
			{
				List<string> phoneKinds = await GetPhoneKinds( cmd, cancellationToken ).ConfigureAwait( false );
				// Sets the command text and binds the date range and operation parameters on the
				// command itself.
				ROWriterAccessSql.GetDueItemsSql( dateTimeStart, dateTimeEnd, operation, cmd );

				using( OleDbDataReader rdr = await cmd.ExecuteOleDbReaderAsync( cancellationToken ).ConfigureAwait( false ) )
				{
					var ret = new List<DueItem>();
					while( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( false ) )
					{
						string operationTemp = rdr.GetNullableString( 2 );
						// A blank operation marks a checklist item, so it is reported under the
						// checklist name.
						operationTemp = String.IsNullOrWhiteSpace( operationTemp ) ? ROWriterUtility.OperationNameChecklist : operationTemp;

						// Every row is kept. The key comes from the row GUID, and column 5 (the
						// vehicle number) is selected but not read.
						var temp = new DueItemTemp
						{
							PrimaryKey = new DalrevoIdentifier( rdr.GetGuid( 0 ) ),
							PrimaryKeyPrefix = "ROWDueItem/",
							DueDate = rdr.GetDateTime( 1 ),
							Operation = operationTemp,
							Description = rdr.GetNullableString( 3 ),
							CustomerId = new DalrevoIdentifier( rdr.GetNullableString( 4 ) ),

							VehicleMake = rdr.GetNullableString( 6 ),
							VehicleModel = rdr.GetNullableString( 7 ),
							VehicleYear = RepairOrder.GetVehicleYear( rdr.GetNullableString( 8 ) ),

							CustomerFirstName = rdr.GetNullableString( 9 ),
							CustomerLastName = rdr.GetNullableString( 10 ),
							CustomerBusiness = rdr.GetNullableString( 11 ),
							CustomerEmail = rdr.GetNullableString( 12 ),
						};

						// Same phone mapping as for repair orders, but the groups start one column
						// earlier at 13, so the last group reads columns 28 to 30.
						for( int i = 0, c = 13; i < 6; i++, c += 3 )
						{
							string areaCode = rdr.GetNullableString( c );
							string phoneNumber = rdr.GetNullableString( c + 1 );
							string phoneExt = rdr.GetNullableString( c + 2 );
							string phoneKind = phoneKinds[i];
							if( String.IsNullOrWhiteSpace( phoneKind ) )
								phoneKind = "Phone";
							var phone = PhoneNumber.FromNullableString( phoneKind, PhoneNumber.Concat( areaCode, phoneNumber ), phoneExt );
							if( phone != null )
								temp.CustomerPhones.Add( phone );
						}

						ret.Add( temp.ToImmutable() );
					}
					return ret;
				}
			}
		}

		/// <summary>
		/// Lists the operations a caller can filter due items by.
		/// </summary>
		public async Task<IList<string>> GetDueItemsOperationsAsync()
		{
			var cancellationToken = CancellationToken.None;

			using( OleDbConnection conn = await AccessUtility.ConnectAsync( connectionString: this.GetConnectionString(), cancellationToken: cancellationToken ).ConfigureAwait( false ) )
			using( OleDbCommand cmd = conn.CreateCommand() )
			{
				cmd.CommandText = ROWriterAccessSql.GetDueItemsOperationsSql();

				using( OleDbDataReader rdr = await cmd.ExecuteOleDbReaderAsync( cancellationToken ).ConfigureAwait( false ) )
				{
					var ret = new List<string>();
					// The two pseudo-operations come first, ahead of the distinct, non-blank
					// operation names from the database in sorted order.
					ret.Add( ROWriterUtility.OperationNameAll );
					ret.Add( ROWriterUtility.OperationNameChecklist );
					while( await rdr.ReadAsync( cancellationToken ).ConfigureAwait( false ) )
					{
						string operation = rdr.GetNullableString( 0 );
						if( !String.IsNullOrWhiteSpace( operation ) )
							ret.Add( operation );
					}
					return ret;
				}
			}
		}

	}
}
