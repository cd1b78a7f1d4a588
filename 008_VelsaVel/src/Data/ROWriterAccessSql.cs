/*
 * Builds the SQL text for the repair-order Access database: repair orders and estimates, status
 * counts, due items, their operations, and the phone-slot labels. The status identifiers "ALL",
 * "RO", "ERO" and "ERO30" double as table selectors. GetRepairOrdersSql picks the table and the
 * date condition from them, and GetStatusDescriptionFromTableName maps them to display text.
 * Column order in each SELECT is relied on by index in the data-source readers.
 */
using System;
using Meldanor.Utility;

namespace VelsaVel.Data
{

	internal static class ROWriterAccessSql
	{

		/// <summary>
		/// Wrapped in parentheses so the UNION ALL of repair orders and estimates can replace {0}
		/// as a derived table; duplicates across both tables are kept.
		/// </summary>
		private const string _getRepairOrders_All =
@"(
			SELECT
				[RO_NO],
				[MILAGE],
				[MileageIn],
				[RODATE],
				[STATUS],
				[VEH_NO],
				[CUST_NO]
			FROM
				[RO]
			
			UNION ALL

			SELECT
				[RO_NO],
				[MILAGE],
				[MileageIn],
				[RODATE],
				[STATUS],
				[VEH_NO],
				[CUST_NO]
			FROM
				[ERO]
		)";

		/// <summary>
		/// {0} is the source table or subquery, aliased [RepOr]; {1} is the WHERE clause. Access
		/// requires the parentheses around chained joins, and the LEFT joins keep orders with no
		/// matching vehicle or customer.
		/// </summary>
		private const string _getRepairOrders =
@"
SELECT
	[RepOr].[RO_NO],
	[RepOr].[MILAGE],
	[RepOr].[MileageIn],
	[RepOr].[RODATE],
	[RepOr].[STATUS],
	
	[Vehicle].[MAKE],
	[Vehicle].[MODEL],
	[Vehicle].[YEAR],
	[Vehicle].[LICENSE],
	[Vehicle].[VIN],
	
	[Customer].[FNAME],
	[Customer].[LNAME],
	[Customer].[BNAME],
	[Customer].[EMAIL],
	
	[Customer].[AC1],   
	[Customer].[PHONE1],
	[Customer].[EXT1],

	[Customer].[AC2],   
	[Customer].[PHONE2],
	[Customer].[EXT2],

	[Customer].[AC3],   
	[Customer].[PHONE3],
	[Customer].[EXT3],

	[Customer].[AC4],   
	[Customer].[PHONE4],
	[Customer].[EXT4],

	[Customer].[AC5],   
	[Customer].[PHONE5],
	[Customer].[EXT5],

	[Customer].[AC6],   
	[Customer].[PHONE6],
	[Customer].[EXT6]

FROM
	(
		{0} AS [RepOr]
		LEFT OUTER JOIN [Vehicle] ON [RepOr].[VEH_NO] = [Vehicle].[VEH_NO]
	)
	LEFT OUTER JOIN [Customer] ON [RepOr].[CUST_NO] = [Customer].[CUST_NO]
{1}
ORDER BY
	[RepOr].[RODATE] DESC
";

		public const string StatusAll = "ALL";
		public const string StatusRO = "RO";
		public const string StatusERO = "ERO";
		public const string StatusERO30 = "ERO30";

		public static string GetStatusDescriptionFromTableName( string tableName )
		{
			switch( tableName )
			{
				case ROWriterAccessSql.StatusAll:
					return "All";
				case ROWriterAccessSql.StatusERO:
					return "Estimates";
				case ROWriterAccessSql.StatusERO30:
					return "Estimates (30 days)";
				case ROWriterAccessSql.StatusRO:
					return "Repair Orders";
				default:
					throw new ArgumentOutOfRangeException( nameof( tableName ), tableName, "Unrecognized RO Writer table name." );
			}
		}

		/// <summary>
		/// Maps a status identifier to its source table. "ERO" and "ERO30" share the estimate
		/// table, and "ERO30" adds a date filter. Any other value throws ArgumentException.
		/// </summary>
		public static string GetRepairOrdersSql( string statusDatabaseIdentifier )
		{
			string mainTable;
			switch( statusDatabaseIdentifier )
			{
				case ROWriterAccessSql.StatusAll:
					mainTable = _getRepairOrders_All;
					break;
				case ROWriterAccessSql.StatusRO:
					mainTable = "[RO]";
					break;
				case ROWriterAccessSql.StatusERO:
				case ROWriterAccessSql.StatusERO30:
					mainTable = "[ERO]";
					break;
				default:
					throw new ArgumentException( "Unrecognized table name." );
			}

			// Status 'V' rows are excluded in every case, matching the status-count query.
			string conditions = "WHERE\r\n\t[RepOr].[Status] <> 'V'";
			if( statusDatabaseIdentifier == ROWriterAccessSql.StatusERO30 )
				conditions += " AND [RepOr].[RODATE] >= DATE() - 30";

			var x = StringFormatExtensions.FormatInvariant( _getRepairOrders, mainTable, conditions );
			return x;
		}

		/// <summary>
		/// Returns four rows in the order ALL, RO, ERO, ERO30. CLNG turns the ALL row's sum into a
		/// Long like the other COUNT(*) values, which the reader reads with GetInt32.
		/// </summary>
		private const string _getRepairOrderStatusValues =
@"
SELECT
	'ALL' AS TableName,
	'' AS [Status],
	CLNG( SUM( [Count] ) ) AS [Count]
FROM
	(
		SELECT COUNT(*) AS [Count] FROM [RO] WHERE [Status] <> 'V'
		UNION ALL
		SELECT COUNT(*) AS [Count] FROM [ERO] WHERE [Status] <> 'V'
	)

UNION ALL

SELECT
	'RO'     AS TableName,
	''       AS [Status],
	COUNT(*) AS [Count]
FROM
	[RO]
WHERE
	[Status] <> 'V'

UNION ALL

SELECT
	'ERO'    AS TableName,
	''       AS [Status],
	COUNT(*) AS [Count]
FROM
	[ERO]
WHERE
	[Status] <> 'V'

UNION ALL

SELECT
	'ERO30'    AS TableName,
	''       AS [Status],
	COUNT(*) AS [Count]
FROM
	[ERO]
WHERE
	[Status] <> 'V'
	AND
	[ERO].RODATE >= DATE() - 30

";

		public static string GetRepairOrderStatusValues()
		{
			return _getRepairOrderStatusValues;
		}

		/// <summary>
		/// The two ? are bound by position: the start date, inclusive, then the end date,
		/// exclusive. {0} takes the optional operation filter.
		/// </summary>
		private const string _getDueItems =
@"
SELECT
	[Due].row_GUID,
	[Due].DUE_DATE,
	[Due].OPERATION,
	[Due].CHECK_DESC,
	[Due].CUST,
	[Due].VEH,
	
	[Vehicle].MAKE,
	[Vehicle].MODEL,
	[Vehicle].[YEAR],

	[Customer].[FNAME],
	[Customer].[LNAME],
	[Customer].[BNAME],
	[Customer].[EMAIL],
	
	[Customer].[AC1],   
	[Customer].[PHONE1],
	[Customer].[EXT1],

	[Customer].[AC2],   
	[Customer].[PHONE2],
	[Customer].[EXT2],

	[Customer].[AC3],   
	[Customer].[PHONE3],
	[Customer].[EXT3],

	[Customer].[AC4],   
	[Customer].[PHONE4],
	[Customer].[EXT4],

	[Customer].[AC5],   
	[Customer].[PHONE5],
	[Customer].[EXT5],

	[Customer].[AC6],   
	[Customer].[PHONE6],
	[Customer].[EXT6]
FROM
(
	(
		Due
		LEFT OUTER JOIN Customer ON Due.CUST = Customer.CUST_NO
	)
	LEFT OUTER JOIN Vehicle ON Vehicle.VEH_NO = Due.VEH
)
WHERE
	[Due].DUE_DATE >= ?
	AND
	[Due].DUE_DATE < ?
	{0}
ORDER BY
	Due.DUE_DATE ASC";

		/// <summary>
		/// Chooses one of three filters by case-insensitive name. A blank or checklist name matches
		/// null, empty or single-space operations, "All" applies no filter, and any other name
		/// matches the operation exactly.
		/// </summary>
		public static void GetDueItemsSql( DateTime start, DateTime end, string operation, System.Data.OleDb.OleDbCommand cmd )
		{
			string operationFilter;
			if( String.IsNullOrWhiteSpace( operation ) ||  ROWriterUtility.OperationNameChecklist.Equals( operation, StringComparison.OrdinalIgnoreCase ) )
			{	// Checklist filter
				operationFilter = "AND ( ( [Due].OPERATION IS NULL ) OR ( [Due].OPERATION = '' ) OR ( [Due].OPERATION = ' ' ) )";
			}
			else if( ROWriterUtility.OperationNameAll.Equals( operation, StringComparison.OrdinalIgnoreCase ) )
			{	// All, no filter
				operationFilter = "";
			}
			else
			{	// Specific checklist
				operationFilter = "AND [Due].OPERATION = ?";
			}

			cmd.CommandText = StringFormatExtensions.FormatInvariant( _getDueItems, operationFilter );
			// OLE DB binds ? placeholders by position, so the order these parameters are added
			// must match their order in the text.
			cmd.Parameters.Add( "?", System.Data.OleDb.OleDbType.Date ).Value = start;
			cmd.Parameters.Add( "?", System.Data.OleDb.OleDbType.Date ).Value = end;
			cmd.Parameters.Add( "?", System.Data.OleDb.OleDbType.WChar ).Value = operation;
		}

		private const string _getDueItemsOperations =
@"
SELECT
	DISTINCT
	[Due].OPERATION
FROM
	[Due]
ORDER BY
	OPERATION";

		public static string GetDueItemsOperationsSql()
		{
			return _getDueItemsOperations;
		}

		/// <summary>
		/// The six columns hold display labels for the six customer phone slots and are read from
		/// the first row only.
		/// </summary>
		private const string _getPhoneKinds =
@"
SELECT
	[PHONE1],
	[PHONE2],
	[PHONE3],
	[PHONE4],
	[PHONE5],
	[PHONE6]
FROM
	PhoneFields";

		public static string GetPhoneKindsSql()
		{
			return _getPhoneKinds;
		}

	}
}
