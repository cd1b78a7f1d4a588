/*
 * Builds the Access SQL text for the phone labels, repair orders and status counts, and maps each
 * reader row to its row type by column position. Each select list and its Read method must stay in
 * the same order: ReadPhonesRow reads six columns, and ReadRepairOrdersRow reads 42 columns, 0 to
 * 41. Date filters are written into the SQL as #MM/dd/yyyy# literals, not passed as parameters.
 */
using VelsaVel.Config;
using VelsaVel.Data.Common.ROWriter;
using VelsaVel.Model;
using Meldanor.Utility;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;

namespace VelsaVel.Data.Access.ROWriter
{
public static class ROWriterAccessQueries
{

/// <summary>
/// The column order here matches ReadPhonesRow's indices 0 to 5.
/// </summary>
private const string _GetPhonesSql =
@"
SELECT
	TOP 1
	Phone1,
	Phone2,
	Phone3,
	Phone4,
	Phone5,
	Phone6
FROM
	PhoneFields
";

/// <summary>
/// {0} is the repair order table expression, and {1} is the whole WHERE clause or nothing. Access
/// requires the parentheses around the first join when two joins are chained. The left joins keep
/// ROs that have no vehicle or customer, whose columns then read as null. CUST_NO comes from RepOr,
/// so it is present even then.
/// </summary>
private const string _GetRepairOrdersSqlFmt =
@"
SELECT
	RepOr.row_GUID,
	RepOr.RO_NO,
	RepOr.MILAGE,
	RepOr.MileageIn,
	RepOr.RODATE,
	RepOr.CREATED,
	RepOr.ARRIVED,
	RepOr.PROMISED,
	RepOr.PAY_DATE,
	RepOr.[STATUS],

	Vehicle.row_GUID AS VehicleRowGuid,
	Vehicle.VEH_NO,
	Vehicle.MAKE,
	Vehicle.MODEL,
	Vehicle.[YEAR],
	Vehicle.[STATE],
	Vehicle.LICENSE,
	Vehicle.VIN,

	Customer.row_GUID AS CustomerRowGuid,
	RepOr.CUST_NO,
	Customer.FNAME,
	Customer.LNAME,
	Customer.BNAME,
	Customer.EMAIL,

	Customer.AC1,
	Customer.PHONE1,
	Customer.EXT1,

	Customer.AC2,
	Customer.PHONE2,
	Customer.EXT2,

	Customer.AC3,
	Customer.PHONE3,
	Customer.EXT3,

	Customer.AC4,
	Customer.PHONE4,
	Customer.EXT4,

	Customer.AC5,
	Customer.PHONE5,
	Customer.EXT5,

	Customer.AC6,
	Customer.PHONE6,
	Customer.EXT6

FROM
	(
		{0} AS RepOr
		LEFT OUTER JOIN Vehicle ON RepOr.VEH_NO = Vehicle.VEH_NO
	)
	LEFT OUTER JOIN Customer ON RepOr.CUST_NO = Customer.CUST_NO
{1}
";

/// <summary>
/// Returns one row per table and status across RO, ERO and HRO. {0} is the start date inside Access
/// #...# delimiters, so CountFromDate counts the rows created on or after it. ReadStatusValuesRow
/// reads that SUM back as a double.
/// </summary>
private const string _GetStatusValuesSqlFmt =
@"
SELECT
	'RO' AS TableName,
	[STATUS],
	COUNT(*) AS CountAll,
	SUM( IIF( [CREATED] >= #{0}#, 1, 0 ) ) AS CountFromDate
FROM
	[RO]
GROUP BY
	[STATUS]

UNION ALL

SELECT
	'ERO' AS TableName,
	[STATUS],
	COUNT(*) AS CountAll,
	SUM( IIF( [CREATED] >= #{0}#, 1, 0 ) ) AS CountFromDate
FROM
	[ERO]
GROUP BY
	[STATUS]

UNION ALL

SELECT
	'HRO' AS TableName,
	[STATUS],
	COUNT(*) AS CountAll,
	SUM( IIF( [CREATED] >= #{0}#, 1, 0 ) ) AS CountFromDate
FROM
	[HRO]
GROUP BY
	[STATUS]
";

/// <summary>
/// Example: with excludeVCQW true and a fromDate, the result holds "WHERE", the status test, "AND"
/// and the RODATE test, each on its own line. With false and null, where stays empty, {1} is blank,
/// and every row of the table is returned.
/// </summary>
public static string GetRepairOrdersSql( ROWriterTable table,  bool excludeVCQW,  DateTime? fromDate )
{
	var repairOrdersTableExpr = ROWriterTables.GetRepairOrderTableExpr( table );

	var where = "";
	var whereClauses = new List<string>();
	if( excludeVCQW )
	{
	whereClauses.Add( "\tRepOr.[Status] NOT IN ( 'V', 'C', 'Q', 'W' )" );
	}
	if( fromDate != null )
	{
	// The format item {0:MM/dd/yyyy} writes the date inside Access # delimiters.
	whereClauses.Add( "\tRepOr.[RODATE] >= #{0:MM/dd/yyyy}#".FmtInv( fromDate.Value ) );
	}
	if( whereClauses.Any() )
	{
	where = "WHERE\r\n" + whereClauses.StringJoin( "\r\n\tAND\r\n" );
	}

	var retv = GetRepairOrdersSql( repairOrdersTableExpr, where );

	return retv;
}

public static string GetPhonesSql()
{
	return _GetPhonesSql;
}

public static string GetRepairOrdersSql( string repairOrdersTableExpr,  string where )
{
	return _GetRepairOrdersSqlFmt.FmtInv( repairOrdersTableExpr, where );
}

public static string GetStatusValuesSql( string fromDate )
{
	return _GetStatusValuesSqlFmt.FmtInv( fromDate );
}

/// <summary>
/// The indices follow the select list of _GetPhonesSql.
/// </summary>
public static PhonesRow ReadPhonesRow( OleDbDataReader rdr )
{
	var retv =
	new PhonesRow
	(
	rdr.GetNullableString( 0 ),
	rdr.GetNullableString( 1 ),
	rdr.GetNullableString( 2 ),
	rdr.GetNullableString( 3 ),
	rdr.GetNullableString( 4 ),
	rdr.GetNullableString( 5 )
	);

	return retv;
}

/// <summary>
/// Indices 0–9 are RO columns, 10–17 vehicle columns and 18–23 customer columns. Indices 24–41 are
/// the six area code, phone and extension triples. All follow the constructor's parameter order.
/// </summary>
public static RepairOrdersRow ReadRepairOrdersRow( OleDbDataReader rdr )
{
	var retv =
	new RepairOrdersRow
	(
	rdr.GetNullableGuid( 0 ),
	rdr.GetNullableString( 1 ),
	rdr.GetNullableString( 2 ),
	rdr.GetNullableString( 3 ),
	rdr.GetNullableDateTime( 4 ),
	rdr.GetNullableDateTime( 5 ),
	rdr.GetNullableDateTime( 6 ),
	rdr.GetNullableDateTime( 7 ),
	rdr.GetNullableDateTime( 8 ),
	rdr.GetNullableString( 9 ),

	rdr.GetNullableGuid( 10 ),

	rdr.GetNullableString( 11 ),
	rdr.GetNullableString( 12 ),
	rdr.GetNullableString( 13 ),
	rdr.GetNullableString( 14 ),
	rdr.GetNullableString( 15 ),
	rdr.GetNullableString( 16 ),
	rdr.GetNullableString( 17 ),

	rdr.GetNullableGuid( 18 ),

	rdr.GetNullableString( 19 ),
	rdr.GetNullableString( 20 ),
	rdr.GetNullableString( 21 ),
	rdr.GetNullableString( 22 ),
	rdr.GetNullableString( 23 ),

	rdr.GetNullableString( 24 ),
	rdr.GetNullableString( 25 ),
	rdr.GetNullableString( 26 ),

	rdr.GetNullableString( 27 ),
	rdr.GetNullableString( 28 ),
	rdr.GetNullableString( 29 ),

	rdr.GetNullableString( 30 ),
	rdr.GetNullableString( 31 ),
	rdr.GetNullableString( 32 ),

	rdr.GetNullableString( 33 ),
	rdr.GetNullableString( 34 ),
	rdr.GetNullableString( 35 ),

	rdr.GetNullableString( 36 ),
	rdr.GetNullableString( 37 ),
	rdr.GetNullableString( 38 ),

	rdr.GetNullableString( 39 ),
	rdr.GetNullableString( 40 ),
	rdr.GetNullableString( 41 )
	);

	return retv;
}

/// <summary>
/// Column 3 is read as a double because the SUM(IIF(...)) result comes back that way;
/// StatusValuesRow rounds it to an integer.
/// </summary>
public static StatusValuesRow ReadStatusValuesRow( OleDbDataReader rdr )
{
	var retv =
	new StatusValuesRow
	(
	tableName: rdr.GetNullableString( 0 ),
	status: rdr.GetNullableString( 1 ),
	countAll: rdr.GetNullableInt32( 2 ),
	countFromDate: rdr.GetNullableDouble( 3 )
	);

	return retv;
}

}

}
