/*
 * Reads repair orders, status counts and shop lists from Janco StockTrac ElevateDB databases, and
 * serves as its own repair-order and multiple-shop source. Each connection starts from
 * ConnectionString, with fixed credentials and an encryption password filled in when they are
 * absent. Repair-order and status queries open the database named by CurrentShopId, so a shop must
 * be chosen first. GetShopsImpl instead reads the CONFIGURATION database, lists its databases and
 * keeps each one that holds the four expected tables. SQL text and result column positions come
 * from JancoStockTracSql, and ReadRepairOrder maps each result row to a RepairOrder.
 */
using Elevate.ElevateDB.Data;
using VelsaVel.Config;
using VelsaVel.Data.ElevateDB.Janco;
using VelsaVel.ElevateDb;
using VelsaVel.Model;
using Meldanor.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data {
	/// <summary>
	/// The Async members do their database work synchronously and wrap the result with
	/// Task.FromResult, so they finish before returning and never read their cancellation tokens.
	/// </summary>
	public class JancoStockTracDataSource : IDataSource, IRepairOrdersDataSource, IMultipleShopDataSource {

		#region Interface

		public String Name                 { get { return DataResources.Data_JancoStockTrac; } }
		public String WindowTitleName      { get { return DataResources.Data_JancoStockTrac; } }
		public DatabaseType DatabaseType   { get { return DatabaseType.ElevateDb; } }
		public TargetSystem TargetSystem   { get { return TargetSystem.JancoStockTrac; } }

		public static String JancoStockTracUserName   { get { return "Administrator"; } }
		public static String JancoStockTracPassword   { get { return "<password>"; } }
		public static String JancoStockTracEncryption { get { return ElevateDbDefaults.EncryptionPassword; } }

		public IDueItemsDataSource DueItems { get { return null; } }
		public IRepairOrdersDataSource RepairOrders { get { return this; } }

		public IMultipleShopDataSource Shops { get { return this; } }

		IDataSourceSignalRHttpRequestOptions IDataSource.SignalRHttpRequestOptions { get { return null; } }

		private EDbConnection2 CreateConnection() {
			// A null or empty shop id throws before any connection is made. The id's Text is then
			// used as the database name, which matches the ids GetShopsImpl builds from database
			// names.
			if (this.CurrentShopId == null || this.CurrentShopId.IsEmpty) {
				throw new ShopRequiredUserReadableException();
			}
			return EDbConnection2.CreateForDatabase(
				this.GetConnectionString(),
				this.CurrentShopId.Text
			);
		}

		/// <summary>
		/// The configured connection string, with the fixed StockTrac credentials and encryption
		/// password where it names none.
		/// </summary>
		private String GetConnectionString() {
			System.Data.Common.DbConnectionStringBuilder csb = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = this.ConnectionString };
			// Credentials are added only when UID is missing, so a string that has UID but no PWD
			// is left as it is. DbConnectionStringBuilder matches keys without regard to case. For
			// example, "DATABASE=CONFIGURATION" comes back with UID, PWD and ENCRYPTIONPASSWORD
			// added.
			if (!csb.ContainsKey("UID")) {
				csb["UID"] = JancoStockTracUserName;
				csb["PWD"] = JancoStockTracPassword;
			}
			if (!csb.ContainsKey("ENCRYPTIONPASSWORD")) {
				csb["ENCRYPTIONPASSWORD"] = JancoStockTracEncryption;
			}
			return csb.ConnectionString;
		}

		public Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(Int64 token, Boolean networkDiscovery, CancellationToken cancellationToken) {
			return DataSourceUtility.CreateDefaultConfigResultAsTask(DataSourceFactory.GetDefaultConfig(TargetSystem.JancoStockTrac));
		}

		public String ConnectionString { get; set; }

		public async Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken) {
			// The connection string is parsed after defaults are filled in, so the encryption
			// password used to read the configuration includes the fixed default.
			ElevateDbConnectionParameters connParameters = ElevateDbConnectionParameters.Parse( this.GetConnectionString() );

			String configDirectoryPath = connParameters.ConfigPathRaw;

			// Every database in the configuration whose path fails validation against the
			// configuration directory is joined into a comma-separated list of "Name (Path)"
			// entries. The result is an empty string when all paths are valid.
			String invalidDatabasePathNames = ElevateDbConfigurationUtility.GetConfigurationInformation(
				"ANSI",
				configDirectoryPath,
				connParameters.EncryptionPassword
			)
			.Databases
			.Select( db => new {
				db.Name,
				db.Path,
				IsValid = ElevateDbConfigurationUtility.ValidateDatabasePath( configDirectoryPath, db.Path )
			} )
			.Where( info => !info.IsValid )
			.Select( info => "{0} ({1})".FormatInvariant( info.Name, info.Path ) )
			.StringJoin(",");

			if (invalidDatabasePathNames.Length > 0) {
				return new DatabaseTestResult("The following databases have invalid paths: {0}. If these are absolute paths please run ALTER DATABASE to convert them to valid relative paths.".FormatInvariant(invalidDatabasePathNames));
			}

			// The shop list is discarded. This call only proves that each database can be opened
			// and queried, and any exception it throws reaches the caller instead of becoming a
			// failed DatabaseTestResult.
			await this.GetShopsAsync( cancellationToken ).ConfigureAwait(false);
			return DatabaseTestResult.Success;
		}

		/// <summary>
		/// Nothing is cached here, so this always returns null.
		/// </summary>
		public IReadOnlyList<RepairOrder> GetCachedRepairOrders(RepairOrderStatus status) {
			return null;
		}

		public Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync(RepairOrderStatus status, CancellationToken cancellationToken) {
			// The status is expected to be a JstRepairOrderStatus as created in
			// GetStatusValuesImpl. Its Mode chooses both the table and the date filter.
			JstRepairOrderStatus jst = (JstRepairOrderStatus)status;
			return Task.FromResult( this.GetRepairOrdersImpl(jst) );
		}

		private IReadOnlyList<RepairOrder> GetRepairOrdersImpl(JstRepairOrderStatus status) {
			using (EDbConnection2 conn = this.CreateConnection())
			using (EDbCommand2 cmd = conn.CreateCommand()) {
				conn.Open();

				JancoStockTracSql.ApplyRepairOrdersCommand( cmd, status.Mode );

				using (EDBDataReader rdr = cmd.ExecuteReader()) {
					var repairOrders = new List<RepairOrder>();
					// Rows arrive ordered by DocNum, highest first, and the list keeps that order.
					while (rdr.Read()) {
						RepairOrder ro = JancoStockTracDataSource.ReadRepairOrder( rdr );
						repairOrders.Add( ro );
					}
					return repairOrders;
				}
			}
		}

		/// <summary>
		/// Reads columns by the fixed positions of JancoStockTracSql's repair-order query. GetFirstString pairs a
		/// document-header column with the joined customer or vehicle column, with the header
		/// column listed first.
		/// </summary>
		private static RepairOrder ReadRepairOrder(EDBDataReader rdr) {
			// Column 0 is the table name written into the query, so a key becomes, for example,
			// "JancoINVOIHeader/" followed by DocNum. This keeps estimate and invoice numbers from
			// colliding.
			String tableName = rdr.GetString(0);

			DalrevoIdentifier docNum  = DalrevoIdentifier.FromNumber( rdr.GetInt32(1) );

			// A zero number gives Empty, so callers never see 0 as a document number.
			DalrevoIdentifier invNum  = DalrevoIdentifier.FromNumber( rdr.GetInt32(2) );
			DalrevoIdentifier estNum  = DalrevoIdentifier.FromNumber( rdr.GetInt32(3) );

			// A GetFirstString pair returns the first of its two columns that yields a value.
			// VehicleMileage likewise falls back from column 20 to column 21.
			var temp = new RepairOrderTemp() {
				PrimaryKeyPrefix  = "Janco" + tableName + "/",
				PrimaryKey        = docNum,

				RepairOrderNumber = estNum,
				InvoiceNumber     = invNum,

				EstimateNumber    = estNum,

				AppointmentAt     = rdr.GetNullableDateTime(4),

				Status            = ((JstEstimateStatus)rdr.GetInt32(8)).GetROStatusText(),

				CustomerId        = DalrevoIdentifier.FromText( rdr.GetString(9) + "/" + rdr.GetInt32(10).ToStringInvariant() ),
				CustomerFirstName = rdr.GetFirstString( 11, 15),
				CustomerLastName  = rdr.GetFirstString( 12, 16),
				CustomerBusiness  = rdr.GetNullableString( 14 ),
				CustomerEmail     = rdr.GetFirstString( 17, 18),

				VehicleMake       = rdr.GetFirstString(22, 27),
				VehicleModel      = rdr.GetFirstString(23, 28),
				VehicleYear       = rdr.GetFirstStringAsInt32( 24, 29),
				VehiclePlate      = rdr.GetFirstString(25, 30),
				VehiclePlateIssuer= rdr.GetNullableString( 31 ),
				VehicleVin        = rdr.GetFirstString(26, 32),
				VehicleMileage    = rdr.GetNullableInt32( 20 ) ?? rdr.GetNullableInt32( 21 ),
			};

			PhoneNumber p1 = PhoneNumber.FromNullableString(
				GetPhoneKind( rdr, 33 ),
				rdr.GetNullableString( 34 ),
				rdr.GetNullableString( 35 )
			);

			PhoneNumber p2 = PhoneNumber.FromNullableString(
				GetPhoneKind( rdr, 36 ),
				rdr.GetNullableString( 37 ),
				rdr.GetNullableString( 38 )
			);

			PhoneNumber p3 = PhoneNumber.FromNullableString(
				GetPhoneKind( rdr, 39 ),
				rdr.GetNullableString( 40 ),
				rdr.GetNullableString( 41 )
			);

			// FromNullableString can return null for a slot, and such slots are skipped.
			// CustomerPhones therefore holds zero to three numbers, in slot order.
			if (p1 != null) {
				temp.CustomerPhones.Add( p1 );
			}
			if (p2 != null) {
				temp.CustomerPhones.Add( p2 );
			}
			if (p3 != null) {
				temp.CustomerPhones.Add( p3 );
			}

			return temp.ToImmutable();
		}

		/// <summary>
		/// Turns a stored phone-type code into a label. Null gives "Phone", 1 to 5 give named
		/// kinds, and any other value gives "Unknown"; for example, 3 gives "Cell" and 0 gives
		/// "Unknown".
		/// </summary>
		private static String GetPhoneKind(EDBDataReader rdr, Int32 colIdx) {
			Int32? num = rdr.GetNullableInt32( colIdx );
			if (!num.HasValue) return "Phone";

			switch (num.Value) {
			case  1: return "Home";
			case  2: return "Work";
			case  3: return "Cell";
			case  4: return "Pager";
			case  5: return "Fax";
			default: return "Unknown";
			}
		}

		public Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync(CancellationToken cancellationToken) {
			return Task.FromResult( this.GetStatusValuesImpl() );
		}

		private IReadOnlyList<RepairOrderStatus> GetStatusValuesImpl() {
			using (EDbConnection2 conn = this.CreateConnection())
			using (EDbCommand2 cmd = conn.CreateCommand())
			{
				conn.Open();

				JancoStockTracSql.ApplyStatusCommand( cmd );

				// The reader expects exactly two rows, the estimates row first and the invoices
				// row second. A missing row or an extra row throws InvalidOperationException.
				using (EDBDataReader rdr = cmd.ExecuteReader()) {
					List<RepairOrderStatus> output = new List<RepairOrderStatus>();

					// estimates
					if (!rdr.Read()) throw new InvalidOperationException("Could not read ESTIMHeader counts.");

					// Columns follow the status query: 1 today, 2 week, 3 month, 4 year, 5 all.
					// The estimates row skips column 4 and reads column 5 for EstimatesAll.
					output.Add( JstRepairOrderStatus.Create( JstRepairOrderStatusMode.EstimatesToday, rdr.GetInt32(1) ) );
					output.Add( JstRepairOrderStatus.Create( JstRepairOrderStatusMode.EstimatesWeek,  rdr.GetInt32(2) ) );
					output.Add( JstRepairOrderStatus.Create( JstRepairOrderStatusMode.EstimatesMonth, rdr.GetInt32(3) ) );

					output.Add( JstRepairOrderStatus.Create( JstRepairOrderStatusMode.EstimatesAll, rdr.GetInt32(5) ) );

					// invoices
					if (!rdr.Read()) throw new InvalidOperationException("Could not read INVOIHeader counts.");

					// The invoices row reads the year count in column 4. No InvoicesAll entry is
					// created, so the zero in that row's last column is never read.
					output.Add( JstRepairOrderStatus.Create( JstRepairOrderStatusMode.InvoicesToday, rdr.GetInt32(1) ) );
					output.Add( JstRepairOrderStatus.Create( JstRepairOrderStatusMode.InvoicesWeek,  rdr.GetInt32(2) ) );
					output.Add( JstRepairOrderStatus.Create( JstRepairOrderStatusMode.InvoicesMonth, rdr.GetInt32(3) ) );
					output.Add( JstRepairOrderStatus.Create( JstRepairOrderStatusMode.InvoicesYear,  rdr.GetInt32(4) ) );

					if (rdr.Read()) throw new InvalidOperationException("Unexpected extra data past INVOIHeader counts."); 

					return output;
				}
			}
		}

		/// <summary>
		/// Must be set before repair orders or status values are read. Its Text is taken as the
		/// database name.
		/// </summary>
		public DalrevoIdentifier CurrentShopId { get; set; }

		public Task<IReadOnlyList<Shop>> GetShopsAsync(CancellationToken cancellationToken) {
			return Task.FromResult( this.GetShopsImpl() );
		}

		private IReadOnlyList<Shop> GetShopsImpl() {
			ElevateDbConnectionParameters p = ElevateDbConnectionParameters.Parse( this.GetConnectionString() );

			// The database list can only be read from Configuration.Databases, so any other
			// DATABASE value is rejected with a message the user can read.
			if (!String.Equals(p.DatabaseName, "CONFIGURATION", StringComparison.OrdinalIgnoreCase)) {
				throw new UserReadableException("The connection-string for Janco StockTrac must specify DATABASE=CONFIGURATION.");
			}

			List<String> dbNames = new List<String>();

			using (EDbConnection2 conn = new EDbConnection2( this.GetConnectionString() ))
			using (EDbCommand2 cmd = conn.CreateCommand())
			{
				cmd.CommandText = "SELECT \"Name\" FROM Configuration.Databases";
				conn.Open();
				using (EDBDataReader rdr = cmd.ExecuteReader()) {
					while (rdr.Read()) {
						// Null names and blank names are skipped, so no connection is attempted
						// with an empty database name.
						if (!rdr.IsDBNull(0)) {
							String s = rdr.GetString(0);
							if (!String.IsNullOrWhiteSpace(s)) {
								dbNames.Add(s);
							}
						}
					}
				}
			}

			var output = new List<Shop>();

			foreach (String databaseName in dbNames) {
				// A separate connection is opened for each database. If any one of them fails, the
				// exception ends the whole listing.
				using (EDbConnection2 conn = EDbConnection2.CreateForDatabase( this.GetConnectionString(), databaseName ))
				using (EDbCommand2 cmd = conn.CreateCommand())
				{
					cmd.CommandText = "SELECT \"Name\" FROM INFORMATION.Tables ORDER BY \"Name\"";
					conn.Open();
					using (EDBDataReader rdr = cmd.ExecuteReader()) {
						// The HashSet uses the default comparer, which is case-sensitive, so table
						// names must match the spelling below exactly.
						HashSet<String> tableNames = new HashSet<String>();
						while ( rdr.Read() ) {
							tableNames.Add( rdr.GetString(0) );
						}

						Boolean hasEstimates     = tableNames.Contains("ESTIMHeader");
						Boolean hasRepairOrders  = tableNames.Contains("INVOIHeader");
						Boolean hasCustomers     = tableNames.Contains("CUSTOHeader");
						Boolean hasVehicles      = tableNames.Contains("CUSTOVehicle");

						// A database becomes a shop only if all four tables exist. It is used as
						// both the id and the display name, which CreateConnection later reads
						// back.
						if (hasEstimates && hasRepairOrders && hasCustomers && hasVehicles) {
							output.Add( new Shop( DalrevoIdentifier.FromText( databaseName ), databaseName ) );
						}
					}
				}
			}

			return output;
		}

		#endregion
	}
}
