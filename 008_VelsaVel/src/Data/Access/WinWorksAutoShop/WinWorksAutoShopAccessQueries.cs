/*
 * Builds SQL text for reading repair orders and order-status counts, and maps each result row by
 * column position into a row object. The Orders table is read from a separate Access file named in
 * the IN clause, while Customer and Automobile come from the database the command's connection is
 * open on.
 */
using System.Data.OleDb;
using Sfcd.Utility;

namespace VelsaVel.Data.Access.WinWorksAutoShop
{
	public static class WinWorksAutoShopAccessQueries
	{
		/// <summary>
		/// {0} is the path of the external file holding Orders; {1} is placed verbatim after WHERE
		/// and must be a complete Jet SQL condition. The left joins keep orders that have no
		/// matching customer or vehicle, leaving those columns null.
		/// </summary>
		private const string _GetRepairOrdersSqlFmt =
@"
SELECT
	Ord.OrderNumber,
	Ord.CustID,
	Ord.AutoID,
	Ord.EstWODate,
	Ord.PromisedDate,
	Ord.CompleteDate,
	Ord.PaidDate,
	Ord.StartDate,
	Ord.Mileage,
	Ord.[Status],


	Cus.[Name],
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
				Orders IN  '' [MS Access;DATABASE={0}]
		) AS Ord
		LEFT OUTER JOIN Customer AS Cus ON Cus.CustID = Ord.CustID
	)
	LEFT OUTER JOIN Automobile AS Aut ON Ord.AutoID = Aut.AutoID
WHERE
	{1}
";

		/// <summary>
		/// Produces one row per distinct Status with its count, sorted by status; null statuses
		/// form their own group.
		/// </summary>
		private const string _GetStatusValuesSqlFmt =
@"
SELECT
	Ord.[Status],
	COUNT(*) AS [Count]
FROM
	(
		SELECT
			[Status]
		FROM
			Orders IN  '' [MS Access;DATABASE={0}]
	) AS Ord
GROUP BY
	Ord.[Status]
ORDER BY
	Ord.[Status]
";

		public static string GetRepairOrdersSql(string workOrdersFileName, string where)
		{
			string sql = StringFormatExtensions.FmtInv(_GetRepairOrdersSqlFmt, workOrdersFileName, where);
			return sql;
		}

		public static string GetStatusValuesSql(string workOrdersFileName)
		{
			string sql = StringFormatExtensions.FmtInv(_GetStatusValuesSqlFmt, workOrdersFileName);
			return sql;
		}

		/// <summary>
		/// Ordinals follow the SELECT list: 0 to 9 are order fields, 10 to 14 customer fields and
		/// 15 to 21 vehicle fields, ending with AutoCustID. Reordering the query means updating
		/// these indexes, since reading is by position only.
		/// </summary>
		public static RepairOrdersRow ReadRepairOrdersRow(OleDbDataReader rdr)
		{
			var dto = new RepairOrdersRow(
				rdr.GetNullableString(0),
				rdr.GetNullableString(1),
				rdr.GetNullableString(2),
				rdr.GetNullableDateTime(3),
				rdr.GetNullableDateTime(4),
				rdr.GetNullableDateTime(5),
				rdr.GetNullableDateTime(6),
				rdr.GetNullableDateTime(7),
				rdr.GetNullableString(8),
				rdr.GetNullableString(9),
				rdr.GetNullableString(10),
				rdr.GetNullableString(11),
				rdr.GetNullableString(12),
				rdr.GetNullableString(13),
				rdr.GetNullableString(14),
				rdr.GetNullableString(15),
				rdr.GetNullableString(16),
				rdr.GetNullableString(17),
				rdr.GetNullableString(18),
				rdr.GetNullableString(19),
				rdr.GetNullableString(20),
				rdr.GetNullableString(21));
			return dto;
		}

		public static StatusValuesRow ReadStatusValuesRow(OleDbDataReader rdr)
		{
			// A null count becomes 0 rather than null.
			var dto = new StatusValuesRow(
				rdr.GetNullableString(0),
				rdr.GetNullableInt32(1) ?? 0);
			return dto;
		}
	}
}
