/*
 * Reads repair orders from an Access database whose Orders table lives in a separate w_orders.mdb
 * next to the main file, joined to Customer and Automobile rows from the main file. Status codes
 * "1" to "4" are bundled into a synthetic "OPEN" status. GetStatusValuesAsync adds that status
 * with the summed count of the four codes, and GetRepairOrdersAsync swaps in an IN list when it is
 * requested. Raw codes become labels through GetStatusName. Customer names are stored as one field
 * and split at the first comma. Each call opens and disposes its own connection.
 */
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Config;
using VelsaVel.Model;
using Sfcd.Utility;

namespace VelsaVel.Data
{
	/// <summary>
	/// Unlike other legacy accounting systems similar to Tracs, Winworks is a true shop (customer) management system.
	/// </summary>
	public class WinworksAutoShopDataSource : IDataSource, IRepairOrdersDataSource
	{
		public string Name => DataResources.Data_WinworksAutoShop;
		public string WindowTitleName => DataResources.Data_WinworksAutoShop;
		public DatabaseType DatabaseType => DatabaseType.Access;
		public TargetSystem TargetSystem => TargetSystem.WinworksAutoShop;
		public string ConnectionString { get; set; }

		public IDueItemsDataSource DueItems => null;
		public IRepairOrdersDataSource RepairOrders => this;
		public IMultipleShopDataSource Shops => null;

		/// <summary>
		/// Takes the text between "Data Source=" and the next ";", keeps its folder and appends the
		/// orders file name. For example, "Data Source=C:\Shop\main.mdb;" gives
		/// "C:\Shop\w_orders.mdb".
		/// </summary>
		private string GetOrdersMdbPath() => Path.Combine(
			Path.GetDirectoryName(ConnectionString.GetSubstringBetween("Data Source=", ";", System.StringComparison.OrdinalIgnoreCase)), "w_orders.mdb");

		public Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(long token, bool networkDiscovery, CancellationToken cancellationToken) =>
			DataSourceUtility.CreateDefaultConfigResult();

		public IList<RepairOrder> GetCachedRepairOrders(RepairOrderStatus status)
		{
			return null;
		}

		public async Task<IList<RepairOrder>> GetRepairOrdersAsync(RepairOrderStatus status, CancellationToken cancellationToken)
		{
			using (var c = await AccessUtility.ConnectAsync(this.GetConnectionString(), cancellationToken).ConfigureAwait(false))
			using (OleDbCommand cmd = c.CreateCommand())
			{
				// OPEN has no row of its own, so it expands to the four open codes; any other
				// status compares Ord.Status with the bound parameter.
				string statusFilter = (status.DatabaseIdentifier == _openStatusId)
					? "Ord.Status IN ( '1', '2', '3', '4' )"
					: "Ord.Status = ?";

				// The inner SELECT reads Orders from the second file through Access's IN clause,
				// so one connection spans both .mdb files. The LEFT OUTER JOINs keep orders that
				// have no matching customer or vehicle, which leaves those columns null. EstWODate
				// is selected twice, and only ordinal 6 is read.
				cmd.CommandText = $@"
SELECT
	Ord.OrderNumber,
	Ord.CustID,
	Ord.AutoID,
	Ord.EstWODate,
	Ord.Mileage,
	Ord.Status,
	Ord.EstWODate,
	
	Cus.CustID,
	Cus.Name,
	Cus.HomePhone,
	Cus.WorkPhone,
	Cus.Phone1Desc,
	Cus.Phone2Desc,
	
	Aut.AutoMake,
	Aut.AutoModel,
	Aut.AutoYear,
	Aut.AutoLicPlate,
	Aut.AutoVIN,
	Aut.AutoMileage,
	Aut.CustID AS AutoCustID
FROM
	(
		(
			SELECT
				*
			FROM
				Orders IN  '' [MS Access;DATABASE={GetOrdersMdbPath()}]
		) AS Ord
		LEFT OUTER JOIN Customer AS Cus ON Cus.CustID = Ord.CustID
	)
	LEFT OUTER JOIN Automobile AS Aut ON Ord.AutoID = Aut.AutoID
WHERE
	{statusFilter}
ORDER BY
	Ord.EstWODate DESC
";
				// The parameter is added in both cases; under the OPEN filter the SQL has no
				// placeholder for it. Its size is one wide character, matching the
				// single-character codes.
				cmd.Parameters.Add("", OleDbType.WChar, 1).Value = status.DatabaseIdentifier;

				using (var rdr = (OleDbDataReader)await cmd.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
				{
					var ret = new List<RepairOrder>();
					while (await rdr.ReadAsync(cancellationToken).ConfigureAwait(false))
					{
						// The order number, read as text, serves as both the primary key and the
						// repair order number.
						var id = new DalrevoIdentifier(rdr.GetNullableString(0));

						// The name is stored last name first; a null name is treated as empty.
						var custName = rdr.GetNullableString(8) ?? "";
						//last name first
						string custFirst;
						string custLast;
						var comma = custName.IndexOf(',');
						// The split happens only when a comma exists and is not the last
						// character. "Smith, John" gives first " John" (leading space kept) and
						// last "Smith". Both "Smith," and "John" keep the whole text as the first
						// name with an empty last name.
						if (comma > -1 && comma + 1 < custName.Length)
						{
							custFirst = custName.Substring(comma + 1);
							custLast = custName.Substring(0, comma);
						}
						else
						{
							custFirst = custName;
							custLast = "";
						}
						
						// Appointment uses the second EstWODate (6) and status goes through
						// GetStatusName (5). Vehicle data comes from ordinals 13 to 18, so mileage
						// is the automobile's text value parsed by ToInt32 rather than
						// Ord.Mileage.
						var record = new RepairOrderTemp
						{
							PrimaryKeyPrefix = "WINWORKS/",
							PrimaryKey = id,
							RepairOrderNumber = id,
							AppointmentAt = rdr.GetNullableDateTime<OleDbDataReader>(6),
							Status = GetStatusName(rdr.GetNullableString(5)),

							CustomerFirstName = custFirst,
							CustomerLastName = custLast,
							CustomerBusiness = "",
							CustomerEmail = "",

							VehicleMake = rdr.GetNullableString(13),
							VehicleModel = rdr.GetNullableString(14),
							VehicleYear = RepairOrder.GetVehicleYear(rdr.GetNullableString(15)),
							VehiclePlate = rdr.GetNullableString(16),
							VehicleVin = rdr.GetNullableString(17),
							VehicleMileage = rdr.GetNullableString(18).ToInt32(),
						};
						
						
						// Blank descriptions fall back to "Home" and "Work", paired with HomePhone
						// (9) and WorkPhone (10).
						var phone1Desc = rdr.GetNullableString(11);
						if (string.IsNullOrWhiteSpace(phone1Desc))
						{
							phone1Desc = "Home";
						}

						var phone2Desc = rdr.GetNullableString(12);
						if (string.IsNullOrWhiteSpace(phone2Desc))
						{
							phone2Desc = "Work";
						}
						// Both phones are added even when their numbers are null;
						// PhoneNumber.FromNullableString receives the raw values.
						record.CustomerPhones.Add(PhoneNumber.FromNullableString(phone1Desc, rdr.GetNullableString(9)));
						record.CustomerPhones.Add(PhoneNumber.FromNullableString(phone2Desc, rdr.GetNullableString(10)));

						ret.Add(record.ToImmutable());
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
	Ord.Status,
	COUNT(*) AS [Count]
FROM
	(
		SELECT
			[Status]
		FROM
			Orders IN  '' [MS Access;DATABASE={GetOrdersMdbPath()}]
	) AS Ord
GROUP BY
	Ord.Status
ORDER BY
	Ord.Status";

				using (var rdr = (OleDbDataReader)await cmd.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
				{
					var list = new List<RepairOrderStatus>();
					// Counts for codes 1 to 4 are summed here while each code also keeps its own
					// entry. For example, counts 3, 5, 0 and 2 give OPEN a count of 10.
					var openCount = 0;
					while (await rdr.ReadAsync(cancellationToken).ConfigureAwait(false))
					{
						// Status is read with GetString, and blank codes are skipped along with
						// their counts.
						var status = rdr.GetString(0);
						var count = rdr.GetInt32(1);

						if (!string.IsNullOrWhiteSpace(status))
						{
							if (IsStatusOpen(status))
							{
								openCount += count;
							}

							var statusName = GetStatusName(status);
							// The raw code is passed as both the first and fourth arguments around
							// its label and count, with false as the last argument.
							list.Add(new RepairOrderStatus(status, statusName, count, status, false));
						}
					}
					
					// OPEN is appended after the loop, so it sits at the end whatever the ORDER BY
					// gives. It is the only entry passed true, and its id is the one
					// GetRepairOrdersAsync checks for.
					list.Add(new RepairOrderStatus(_openStatusId, "Open", openCount, _openStatusId, true));
					return list;
				}
			}
		}

		/// <summary>
		/// GetRepairOrdersAsync compares against this to choose the IN filter instead of the bound
		/// parameter.
		/// </summary>
		private const string _openStatusId = "OPEN";

		/// <summary>
		/// These must be the same four codes as the IN list in GetRepairOrdersAsync, or the OPEN
		/// count and the OPEN order list will disagree.
		/// </summary>
		private static bool IsStatusOpen(string status)
	 {
			if (status == "1" || status == "2" || status == "3" || status == "4")
			{
					return true;
			}

			return false;
		}

		/// <summary>
		/// Codes "0" to "4" get number-prefixed labels, and any other code, including null, is
		/// returned unchanged.
		/// </summary>
		private static string GetStatusName(string status)
		{
			switch (status)
			{
				//even though 0 is technically open in some sense, I don't show it to the user as it's usually too many
				case "0":
					return "0: Estimates";
				case "1":
					return "1: Not started";
				case "2":
					return "2: Open";
				case "3":
					return "3: Open";
				case "4":
					return "4: Open and paid";
				default:
					return status;
			}
		}

		/// <summary>
		/// Only tables in the main file are checked; Orders is read from w_orders.mdb and is not in
		/// this list.
		/// </summary>
		private static readonly string[] _requiredTables = new[] { "Automobile", "Customer" };

		public Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken) =>
			AccessUtility.TestDatabaseAsync(this, _requiredTables);
	}
}
