/*
 * Builds the SQL text for repair orders, phone field labels and status counts, and maps the
 * resulting SqlDataReader rows onto row objects. GetRepairOrdersSql turns two flags into a WHERE
 * clause and places it, with the table expression from ROWriterTables, into a format template. The
 * caller runs the SQL and passes each reader row to the matching Read method. Those methods read
 * columns by ordinal, so each one depends on the column order of its query.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;

using System.Data.SqlClient;

using Sfcd.Utility;

using VelsaVel.Model;

using VelsaVel.Data.Common.ROWriter;

namespace VelsaVel.Data.SqlServer.ROWriter {
	public static class ROWriterSqlServerQueries {
		/// <summary>
		/// Reads one row of six phone columns from PhoneFields with TOP 1, and ReadPhonesRow maps
		/// ordinals 0 to 5 onto a PhonesRow.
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
	[PhoneFields]
";
		/// <summary>
		/// {0} takes the repair order table expression and {1} the WHERE text, which may be empty.
		/// The left joins keep orders that have no matching Vehicle or Customer row and leave those
		/// columns null, which is why most of them are read with nullable getters. The column order
		/// here sets the ordinals 0 to 41 that ReadRepairOrdersRow uses.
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
	{0} AS [RepOr]
	LEFT OUTER JOIN [Vehicle]  ON [RepOr].[VEH_NO]  = [Vehicle].[VEH_NO]
	LEFT OUTER JOIN [Customer] ON [RepOr].[CUST_NO] = [Customer].[CUST_NO]

{1}
";
		
		/// <summary>
		/// Picks the table expression for the given table and builds a WHERE clause from the two
		/// flags, with one line per active filter.
		/// </summary>
		public static string GetRepairOrdersSql( ROWriterTable table, bool excludeVCQW, bool hasFromDate ) {
			var repairOrdersTableExpr = ROWriterTables.GetRepairOrderTableExpr( table );

			var where = "";

			var whereClauses = new List<string>();
			if( excludeVCQW ) {
				// Leaves out orders whose status is V, C, Q or W.
				whereClauses.Add( @"	RepOr.[Status] NOT IN ( 'V', 'C', 'Q', 'W' )" );
			}
			if( hasFromDate ) {
				// When this filter is added, the caller has to bind @fromDate on the command.
				whereClauses.Add( @"	RepOr.[RODATE] >= @fromDate" );
			}
			// With no filters {1} stays empty and every row of the chosen table is returned. With
			// both flags true the result is "WHERE", the status line, a tab-indented "AND" and the
			// date line, each on its own CRLF line.
			if( whereClauses.Any()  ) {
				where = "WHERE\r\n" + whereClauses.StringJoin( "\r\n	AND\r\n" );
			}

			var sql = GetRepairOrdersSql( repairOrdersTableExpr, where );

			return sql;
		}

		public static string GetPhonesSql() {
			return _GetPhonesSql;
		}
		/// <summary>
		/// Places both fragments into the template unchanged, so each must already be valid SQL or
		/// empty.
		/// </summary>
		public static string GetRepairOrdersSql( string repairOrdersTableExpr, string @where ) {
			return _GetRepairOrdersSqlFmt.FmtInv( repairOrdersTableExpr, @where );
		}
		
		private const string _GetStatusValuesSql =
@"
SELECT
	'RO' AS TableName,
	[STATUS],
	COUNT(*) AS CountAll,
	COUNT( CASE WHEN [CREATED] >= @fromDate THEN 1 END ) AS CountFromDate
FROM
	[RO]
GROUP BY
	[STATUS]

UNION ALL

SELECT
	'ERO' AS TableName,
	[STATUS],
	COUNT(*) AS CountAll,
	COUNT( CASE WHEN [CREATED] >= @fromDate THEN 1 END ) AS CountFromDate
FROM
	[ERO]
GROUP BY
	[STATUS]

UNION ALL

SELECT
	'HRO' AS TableName,
	[STATUS],
	COUNT(*) AS CountAll,
	COUNT( CASE WHEN [CREATED] >= @fromDate THEN 1 END ) AS CountFromDate
FROM
	[HRO]
GROUP BY
	[STATUS]
";
		
		public static string GetStatusValuesSql() {
			return _GetStatusValuesSql;
		}
		
		/// <summary>
		/// The ordinals follow the column order of the phones query.
		/// </summary>
		public static PhonesRow ReadPhonesRow( SqlDataReader rdr ) {
			var retr = new PhonesRow(
				 rdr.GetNullableString(  0 ),
				 rdr.GetNullableString(  1 ),
				 rdr.GetNullableString(  2 ),
				 rdr.GetNullableString(  3 ),
				 rdr.GetNullableString(  4 ),
				 rdr.GetNullableString(  5 )
			);
			return retr;
		}
		
		/// <summary>
		/// Ordinals 0 to 41 follow the repair orders SELECT list. Column 5, CREATED, is read with
		/// GetDateTime rather than a nullable getter, so it must be non-null on every row.
		/// </summary>
		public static RepairOrdersRow ReadRepairOrdersRow( SqlDataReader rdr ) {
			var retr = new RepairOrdersRow(
				 rdr.GetNullableGuid(  0 ),
				 rdr.GetNullableString(  1 ),
				 rdr.GetNullableString(  2 ),
				 rdr.GetNullableString(  3 ),
				 rdr.GetNullableDateTime(  4 ),
				 rdr.GetDateTime( 5 ),
				 rdr.GetNullableDateTime(  6 ),
				 rdr.GetNullableDateTime(  7 ),
				 rdr.GetNullableDateTime(  8 ),
				 rdr.GetNullableString(  9 ),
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
			return retr;
		}

		/// <summary>
		/// Column 0 is always one of the literal tags from the status query, so it is read as a
		/// non-null string. The two counts are at ordinals 2 and 3.
		/// </summary>
		public static StatusValuesRow ReadStatusValuesRow( SqlDataReader rdr ) {
			var retr = new StatusValuesRow(
				 rdr.GetString( 0 ),
				 rdr.GetNullableString(  1 ),
				 rdr.GetNullableInt32(  2 ),
				 rdr.GetNullableInt32(  3 )
			);
			return retr;
		}
	}
	
	/// <summary>
	/// Holds the six phone values from the phones query without allowing changes, and any of them
	/// may be null.
	/// </summary>
	public class PhonesRow : IPhonesRow {
		public PhonesRow(
			string?  @phone1,
			string?  @phone2,
			string?  @phone3,
			string?  @phone4,
			string?  @phone5,
			string?  @phone6
		) {
			this.Phone1 = @phone1;
			this.Phone2 = @phone2;
			this.Phone3 = @phone3;
			this.Phone4 = @phone4;
			this.Phone5 = @phone5;
			this.Phone6 = @phone6;
		}
		public string? Phone1 { get; }
		public string? Phone2 { get; }
		public string? Phone3 { get; }
		public string? Phone4 { get; }
		public string? Phone5 { get; }
		public string? Phone6 { get; }
	}
}
