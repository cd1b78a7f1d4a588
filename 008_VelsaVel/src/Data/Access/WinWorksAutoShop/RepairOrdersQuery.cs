/*
 * Builds the Access SQL that reads repair orders and maps each result row into a RepairOrdersRow.
 * The Orders table is pulled from a second database file through an IN clause, then left-joined to
 * Customer and Automobile from the connection's own database, so customer and vehicle columns can
 * come back null. An override file named by SQLOVERRIDE_FILENAME replaces the built-in text when
 * present, and ExportTo writes the built-in text under that same name as a starting point for such
 * an override.
 */
using System;
using System.Data.OleDb;
using System.IO;

using Sfcd.Utility;

namespace VelsaVel.Data.Access.WinWorksAutoShop;

public static class RepairOrdersQuery
{
	internal const string SQLOVERRIDE_FILENAME = "Access.WinWorksAutoShop.RepairOrdersQuery.sql";

	/// <summary>
	/// Placeholder {0} receives the orders file path and {1} a WHERE condition. Aut.CustID is
	/// aliased AutoCustID so it does not clash with Ord.CustID in the reader.
	/// </summary>
	private const string _GetRepairOrders_SQL_FMT_2 = @"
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
	{1}";

	//Note: Just a two-space separator between `IN` and the empty single-quoted file value.
	public static string GetRepairOrdersSql(string workOrdersFileName, string where)
	{
		// The override file wins when TryGetSqlFile returns text; either way both placeholders are
		// filled. The where text goes in verbatim, so any ? marker it holds must be bound on the
		// command by the caller.
		return (SqlOverrides.TryGetSqlFile(SQLOVERRIDE_FILENAME) ?? _GetRepairOrders_SQL_FMT_2)
			.FmtInv(workOrdersFileName, where);
	}//end GetRepairOrdersSql;

	//Exports a copy of the embedded sql statement into the specified directory:
	internal static void ExportTo(DirectoryInfo outputDir)
	{
		// Truncates or creates the file with no sharing and writes UTF-8 without a byte-order
		// mark. It always writes the built-in text, even when an override is in effect.
		using (FileStream nfs = File2.TruncateOrCreateSequentialWriteFileStream(new FileInfo(Path.Combine(
			outputDir.FullName, RepairOrdersQuery.SQLOVERRIDE_FILENAME
		)), FileShare.None, 4096))	
		using (StreamWriter nsw = new StreamWriter(nfs, Encoding2.Utf8NoBom))
		{
			nsw.Write( _GetRepairOrders_SQL_FMT_2 );
		}//end using;
	}//end ExportTo;

	public static RepairOrdersRow ReadRepairOrdersRowByColumnName(OleDbDataReader rdr)
	{
		if( rdr == null )
		{
			throw new ArgumentNullException(nameof(rdr));
		}

		// Each of the five date columns is marked with local kind by SpecifyLocalKind before it
		// reaches the row.
		return new RepairOrdersRow(
			orderNumber	: rdr.GetNullableString("OrderNumber"),
			custID		: rdr.GetNullableString("CustID"),
			autoID		: rdr.GetNullableString("AutoID"),

			estWODate	: rdr.GetNullableDateTime("EstWODate").SpecifyLocalKind(),
			promisedDate: rdr.GetNullableDateTime("PromisedDate").SpecifyLocalKind(),
			completeDate: rdr.GetNullableDateTime("CompleteDate").SpecifyLocalKind(),
			paidDate	: rdr.GetNullableDateTime("PaidDate").SpecifyLocalKind(),
			startDate	: rdr.GetNullableDateTime("StartDate").SpecifyLocalKind(),

			mileage		: rdr.GetNullableString("Mileage"),
			status		: rdr.GetNullableString("Status"),

			name		: rdr.GetNullableString("Name"),
			homePhone	: rdr.GetNullableString("HomePhone"),
			workPhone	: rdr.GetNullableString("WorkPhone"),
			phone1Desc	: rdr.GetNullableString("Phone1Desc"),
			phone2Desc	: rdr.GetNullableString("Phone2Desc"),

			autoMake	: rdr.GetNullableString("AutoMake"),
			autoModel	: rdr.GetNullableString("AutoModel"),
			autoYear	: rdr.GetNullableString("AutoYear"),
			autoLicPlate: rdr.GetNullableString("AutoLicPlate"),
			autoVIN		: rdr.GetNullableString("AutoVIN"),
			autoMileage	: rdr.GetNullableString("AutoMileage"),
			autoCustID	: rdr.GetNullableString("AutoCustID")
		);
	}//end ReadRepairOrdersRowByColumnName;

	/// <summary>
	/// Ordinals 0 to 21 follow the SELECT list order, shifted by offset; with offset 2, OrderNumber
	/// is read from column 2 and AutoCustID from column 23. Reordering the SELECT list requires
	/// matching changes here.
	/// </summary>
	public static RepairOrdersRow ReadRepairOrdersRowByOrdinal(OleDbDataReader rdr, int offset = 0)
	{
		if( rdr == null )
		{
			throw new ArgumentNullException(nameof(rdr));
		}

		return new RepairOrdersRow(
			orderNumber		: rdr.GetNullableString( offset + 0 ),
			custID			: rdr.GetNullableString( offset + 1 ),
			autoID			: rdr.GetNullableString( offset + 2 ),
			estWODate	: rdr.GetNullableDateTime( offset + 3 ).SpecifyLocalKind(),
			promisedDate: rdr.GetNullableDateTime( offset + 4 ).SpecifyLocalKind(),
			completeDate: rdr.GetNullableDateTime( offset + 5 ).SpecifyLocalKind(),
			paidDate	: rdr.GetNullableDateTime( offset + 6 ).SpecifyLocalKind(),
			startDate	: rdr.GetNullableDateTime( offset + 7 ).SpecifyLocalKind(),
			mileage			: rdr.GetNullableString( offset + 8 ),
			status			: rdr.GetNullableString( offset + 9 ),
			name			: rdr.GetNullableString( offset + 10 ),
			homePhone		: rdr.GetNullableString( offset + 11 ),
			workPhone		: rdr.GetNullableString( offset + 12 ),
			phone1Desc		: rdr.GetNullableString( offset + 13 ),
			phone2Desc		: rdr.GetNullableString( offset + 14 ),
			autoMake		: rdr.GetNullableString( offset + 15 ),
			autoModel		: rdr.GetNullableString( offset + 16 ),
			autoYear		: rdr.GetNullableString( offset + 17 ),
			autoLicPlate	: rdr.GetNullableString( offset + 18 ),
			autoVIN			: rdr.GetNullableString( offset + 19 ),
			autoMileage		: rdr.GetNullableString( offset + 20 ),
			autoCustID		: rdr.GetNullableString( offset + 21 )
		);
	}//end ReadRepairOrdersRowByOrdinal;
}//end class RepairOrdersQuery;
