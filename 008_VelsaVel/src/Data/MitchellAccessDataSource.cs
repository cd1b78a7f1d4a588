/*
 * Reads repair orders and per-status counts from an Access database over OLE DB, joining the
 * Status, Customers and Vehicle tables. GetStatusValuesAsync groups Status rows by their type to
 * build the status list. GetRepairOrdersAsync takes one of those statuses and returns its orders
 * as immutable RepairOrder records, latest schedule first. Each call opens and disposes its own
 * connection built from this.GetConnectionString(), and ConnectionString is the only state the
 * methods share.
 */
using System.Collections.Generic;
using System.Data.OleDb;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Config;
using VelsaVel.Model;
using Sfcd.Utility;

namespace VelsaVel.Data
{
	/// <summary>
	/// http://www.mitchell.com/mitchell-1-software/mitchell-1-management-solutions-msrp
	/// </summary>
	public class MitchellAccessDataSource : IDataSource, IRepairOrdersDataSource
	{
		public string Name => DataResources.Data_MitchellAccess;
		public string WindowTitleName => DataResources.Data_Mitchell_Title;
		public DatabaseType DatabaseType => DatabaseType.Access;
		public TargetSystem TargetSystem => TargetSystem.MitchellAccess;
		public string ConnectionString { get; set; }

		/// <summary>
		/// Only repair orders are served, through this same object; the due-items and multi-shop
		/// views are null.
		/// </summary>
		public IDueItemsDataSource DueItems => null;
		public IRepairOrdersDataSource RepairOrders => this;
		public IMultipleShopDataSource Shops => null;

		public Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(long token, bool networkDiscovery, CancellationToken cancellationToken) =>
			DataSourceUtility.CreateDefaultConfigResult();

		public IList<RepairOrder> GetCachedRepairOrders(RepairOrderStatus status)
		{
			// No cache is kept here, so callers get null rather than an empty list.
			return null;
		}

		public async Task<IList<RepairOrder>> GetRepairOrdersAsync(RepairOrderStatus status, CancellationToken cancellationToken)
		{
			using (var c = await AccessUtility.ConnectAsync(this.GetConnectionString(), cancellationToken).ConfigureAwait(false))
			using (OleDbCommand cmd = c.CreateCommand())
			{
				// Access needs the nested parentheses to join more than two tables. Rows whose
				// recno is null or zero are dropped, and vehicles are matched on both the customer
				// and the vehicle ID.
				cmd.CommandText = $@"
SELECT
	[Status].lineno,
	[Status].recno,
	[Status].sched,
	[Status].[type],
	[Customers].firstname,
	[Customers].lastname,
	[Customers].company,
	[Vehicle].Make,
	[Vehicle].Model,
	[Vehicle].Year,
	[Vehicle].License,
	[Vehicle].Vin,
	[Vehicle].Odometer1
FROM
	(
		Customers
		INNER JOIN Status ON Customers.cust_ID = Status.cust_ID
	)
	INNER JOIN Vehicle ON ( Status.cust_ID = Vehicle.Cust_ID ) AND ( Status.vehicle_ID = Vehicle.Vehicle_ID )
WHERE
	Status.recno IS NOT NULL
	AND
	Status.recno <> 0
	AND
	Status.[type] = ?
ORDER BY
	[Status].sched DESC
";
				// OLE DB binds ? placeholders by position, so the name is empty and only the order
				// matters; the status identifier is sent as a wide string of up to 10 characters.
				cmd.Parameters.Add("", OleDbType.WChar, 10).Value = status.DatabaseIdentifier;

				using (var rdr = (OleDbDataReader)await cmd.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
				{
					var ret = new List<RepairOrder>();
					while (await rdr.ReadAsync(cancellationToken).ConfigureAwait(false))
					{
						// Ordinals follow the SELECT list: lineno (0) becomes the primary key and
						// recno (1) the repair order number; lineno is read without a null check.
						var pk = new DalrevoIdentifier(rdr.GetInt32(0));
						var roNumber = new DalrevoIdentifier(rdr.GetNullableInt32(1));
						
						// Each record is filled in the mutable RepairOrderTemp and then frozen
						// with ToImmutable. Email is set to "" because the query reads none, and
						// Year arrives as text for RepairOrder.GetVehicleYear to parse.
						ret.Add(new RepairOrderTemp
						{
							PrimaryKeyPrefix = "MITACC/",
							PrimaryKey = pk,
							RepairOrderNumber = roNumber,
							AppointmentAt = rdr.GetNullableDateTime<OleDbDataReader>(2),
							Status = rdr.GetNullableString(3),

							CustomerFirstName = rdr.GetNullableString(4),
							CustomerLastName = rdr.GetNullableString(5),
							CustomerBusiness = rdr.GetNullableString(6),
							CustomerEmail = "",

							VehicleMake = rdr.GetNullableString(7),
							VehicleModel = rdr.GetNullableString(8),
							VehicleYear = RepairOrder.GetVehicleYear(rdr.GetNullableString(9)),
							VehiclePlate = rdr.GetNullableString(10),
							VehicleVin = rdr.GetNullableString(11),
							VehicleMileage = rdr.GetNullableInt32(12),
						}.ToImmutable());
					}

					return ret;
				}
			}
		}

		public async Task<IList<RepairOrderStatus>> GetStatusValuesAsync(CancellationToken cancellationToken)
		{
			using (var c = await AccessUtility.ConnectAsync(this.GetConnectionString(), cancellationToken).ConfigureAwait(false))
			using (OleDbCommand cmd = c.CreateCommand())
			{
				cmd.CommandText = $@"
SELECT
	[Type],
	COUNT(*) AS [Count]
FROM
	Status
WHERE
	Status.recno IS NOT NULL
	AND
	Status.recno <> 0
GROUP BY
	[Type]
ORDER BY
	[Type]";

				using (var rdr = (OleDbDataReader)await cmd.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
				{
					var list = new List<RepairOrderStatus>();
					while (await rdr.ReadAsync(cancellationToken).ConfigureAwait(false))
					{
						// Type is read with GetString, and blank or whitespace-only types are
						// skipped below. The third argument is true only for the "RO" type.
						var type = rdr.GetString(0);
						var count = rdr.GetInt32(1); 
						
						if (!string.IsNullOrWhiteSpace(type))
						{
							list.Add(RepairOrderStatus.FromHumanReadableDatabaseText(type, count, type == "RO"));
						}
					}

					// This runs after every row has been read, so EnsureDefault sees the complete
					// list along with the "RO" type.
					RepairOrderStatus.EnsureDefault(list, "RO");
					return list;
				}
			}
		}

		/// <summary>
		/// These are the three tables the repair-order query joins, and TestDatabaseAsync checks
		/// for them.
		/// </summary>
		private static readonly string[] _requiredTables = new[] { "Customers", "Status", "Vehicle" };

		public Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken) =>
			AccessUtility.TestDatabaseAsync(this, _requiredTables);
	}
}
