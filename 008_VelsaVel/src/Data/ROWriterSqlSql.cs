using Meldanor.Utility;
using System;


namespace VelsaVel.Data
{
	/// <summary>
	/// Each query joins a single TOP 1 PhoneFields row to every result row through ON 1=1, so each
	/// row carries the same six phone field values beside the customer's six phones.
	/// </summary>
	internal static class ROWriterSqlSql
	{
		/// <summary>
		/// A single SQL expression which represents all repair order data and statuses.
		/// </summary>
		const string _getRepairOrders_All = @"(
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
		/// SQL for listing repair orders.  Primarily RO and ERO records in various statuses,
		/// joined with vehicle, customer and phone field data.
		/// 
		/// The two substitution arguments are the expression used for the RO/ERO table
		/// name and the filtering (status filters, plus the RODATE
		/// filtering by number of days, for the ERO30 scenario).
		/// </summary>
		const string _getRepairOrders =
@"
SELECT
	[RepOr].[RO_NO],        --  0, nvarchar(7) NULL
	[RepOr].[MILAGE],       --  1, nvarchar(7) NULL
	[RepOr].[MileageIn],    --  2, nvarchar(7) NULL
	[RepOr].[RODATE],       --  3, nvarchar(7) NULL
	[RepOr].[STATUS],       --  4, nvarchar(1) NULL
	
	[Vehicle].[MAKE],       --  5, nvarchar(4) NULL
	[Vehicle].[MODEL],      --  6, nvarchar(25) NULL
	[Vehicle].[YEAR],       --  7, nvarchar(4) NULL
	[Vehicle].[LICENSE],    --  8, nvarchar(10) NULL
	[Vehicle].[VIN],        --  9, nvarchar(20) NULL
	
	[Customer].[FNAME],     -- 10, nvarchar(40) NULL
	[Customer].[LNAME],     -- 11, nvarchar(20) NULL
	[Customer].[BNAME],     -- 12, nvarchar(61) NULL
	[Customer].[EMAIL],     -- 13, nvarchar(50) NULL
	
	[Customer].[AC1],       -- 14 nvarchar(3) NULL
	[Customer].[PHONE1],    -- 15 nvarchar(8) NULL
	[Customer].[EXT1],      -- 16 nvarchar(8) NULL
	[PhoneFields].[PHONE1], -- 17 nvarchar(8) NULL

	[Customer].[AC2],       -- 18 nvarchar(3) NULL
	[Customer].[PHONE2],    -- 19 nvarchar(8) NULL
	[Customer].[EXT2],      -- 20 nvarchar(8) NULL
	[PhoneFields].[PHONE2], -- 21 nvarchar(8) NULL

	[Customer].[AC3],       -- 22 nvarchar(3) NULL
	[Customer].[PHONE3],    -- 23 nvarchar(8) NULL
	[Customer].[EXT3],      -- 24 nvarchar(8) NULL
	[PhoneFields].[PHONE3], -- 25 nvarchar(8) NULL

	[Customer].[AC4],       -- 26 nvarchar(3) NULL
	[Customer].[PHONE4],    -- 27 nvarchar(8) NULL
	[Customer].[EXT4],      -- 28 nvarchar(8) NULL
	[PhoneFields].[PHONE4], -- 29 nvarchar(8) NULL

	[Customer].[AC5],       -- 30 nvarchar(3) NULL
	[Customer].[PHONE5],    -- 31 nvarchar(8) NULL
	[Customer].[EXT5],      -- 32 nvarchar(8) NULL
	[PhoneFields].[PHONE5], -- 33 nvarchar(8) NULL

	[Customer].[AC6],       -- 34 nvarchar(3) NULL
	[Customer].[PHONE6],    -- 35 nvarchar(8) NULL
	[Customer].[EXT6],      -- 36 nvarchar(8) NULL
	[PhoneFields].[PHONE6]  -- 37 nvarchar(8) NULL

FROM
	{0} AS [RepOr]
	LEFT OUTER JOIN [Vehicle]  ON [RepOr].[VEH_NO]  = [Vehicle].[VEH_NO]
	LEFT OUTER JOIN [Customer] ON [RepOr].[CUST_NO] = [Customer].[CUST_NO]
	LEFT OUTER JOIN
	(
		SELECT
			TOP 1
			Phone1, Phone2, Phone3, PHone4, Phone5, Phone6
		FROM
			[PhoneFields]
	) AS [PhoneFields] ON 1=1
{1}
ORDER BY
	[RepOr].[RODATE] DESC
";

		
		/// <summary>
		/// SQL to get the number of repair order records in each of the main three statuses.
		/// </summary>
		const string _getRepairOrderStatusValues =
@"
SELECT
	'RO'     AS TableName,
	COUNT(*) AS [Count]
FROM
	[RO]
WHERE
	[Status] NOT IN ( 'V', 'C', 'Q' )

UNION ALL

SELECT
	'ERO'    AS TableName,
	COUNT(*) AS [Count]
FROM
	[ERO]
WHERE
	[Status] NOT IN ( 'V', 'C', 'Q' )

UNION ALL

SELECT
	'ERO30'  AS TableName,
	COUNT(*) AS [Count]
FROM
	[ERO]
WHERE
	[Status] NOT IN ( 'V', 'C', 'Q' )
	AND
	[ERO].RODATE >= DATEADD( day, -30, GETDATE() )

;";


		/// <summary>
		/// SQL for listing due items if specific operation filtering should be applied.
		/// 
		/// The substitution argument is the additional filtering.
		/// </summary>
		const string _getDueItems =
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
	[PhoneFields].[PHONE1],

	[Customer].[AC2],   
	[Customer].[PHONE2],
	[Customer].[EXT2],
	[PhoneFields].[PHONE2],

	[Customer].[AC3],   
	[Customer].[PHONE3],
	[Customer].[EXT3],
	[PhoneFields].[PHONE3],

	[Customer].[AC4],   
	[Customer].[PHONE4],
	[Customer].[EXT4],
	[PhoneFields].[PHONE4],

	[Customer].[AC5],   
	[Customer].[PHONE5],
	[Customer].[EXT5],
	[PhoneFields].[PHONE5],

	[Customer].[AC6],   
	[Customer].[PHONE6],
	[Customer].[EXT6],
	[PhoneFields].[PHONE6]
FROM
(
	Due
	LEFT OUTER JOIN Customer ON Due.CUST = Customer.CUST_NO
	LEFT OUTER JOIN Vehicle ON Vehicle.VEH_NO = Due.VEH
	LEFT OUTER JOIN
	(
		SELECT
			TOP 1
			Phone1, Phone2, Phone3, PHone4, Phone5, Phone6
		FROM
			[PhoneFields]
	) AS [PhoneFields] ON 1=1
)
WHERE
	[Due].DUE_DATE >= @dateFrom
	AND
	[Due].DUE_DATE < @dateTo
	{0}
ORDER BY
	Due.DUE_DATE ASC";


		/// <summary>
		/// SQL for listing distinct operation strings for due data.
		/// </summary>
		const string _getDueItemsOperations =
@"
SELECT
	DISTINCT
	[Due].OPERATION
FROM
	[Due]
ORDER BY
	OPERATION";



		/// <summary>
		/// Given the status database identifier, return the matching repair order SQL.
		/// Takes the status filtering into account.
		/// 
		/// ALL   +------------+
		/// RO    | [RO]       |
		/// ERO   | [ERO]      |
		/// ERO30 | [ERO] & -30 DAYS for RODATE |
		///       +------------+
		/// </summary>
		public static string GetRepairOrdersSql( string statusDatabaseIdentifier )
		{
			// This text replaces {0} in the FROM clause and takes the [RepOr] alias used by the
			// joins and the filtering.
			string repairOrdersTable;  // SQL expression which produces the set of RO/ERO data desired.
			// The identifier is compared case-sensitively, so "ro" or "Ero30" falls through to the
			// exception.
			switch( statusDatabaseIdentifier )
			{
				case "ALL":
					// The ALL expression is a parenthesized UNION ALL of RO and ERO, which lets it
					// stand in for a table name in the FROM clause under the [RepOr] alias.
					repairOrdersTable = _getRepairOrders_All;
					break;

				case "RO":
					repairOrdersTable = "[RO]";
					break;

				case "ERO":
				case "ERO30":
					repairOrdersTable = "[ERO]";
					break;

				default:
					// Any identifier outside ALL, RO, ERO and ERO30 is rejected before SQL is
					// built, so only the fixed table expressions above can reach the {0} slot.
					throw new System.ArgumentException("Unrecognized table name.");
			}

			// Add on some filtering for statuses and days
			string repairOrdersFiltering = "WHERE\r\n\t[RepOr].[Status] NOT IN ( 'V', 'C', 'Q' )";
			// ERO30 reads the same [ERO] table as ERO and differs only by this RODATE cutoff of 30
			// days before GETDATE().
			if( statusDatabaseIdentifier == "ERO30" )
			{
				// The clause is appended after the status test, so it must begin with AND to chain
				// onto the existing WHERE.
				repairOrdersFiltering += " AND [RepOr].[RODATE] >= DATEADD( day, -30, GETDATE() )";
			}

			// Generate the whole SQL block
			return _getRepairOrders.FormatInvariant( repairOrdersTable, repairOrdersFiltering );
		}


		/// <summary>
		/// SQL to get the number of repair order records in each of the main three statuses.
		/// </summary>
		public static string GetRepairOrderStatusValues()
		{
			// The three counts use the same open-status rule as the listings: status not V, C or
			// Q, with ERO30 also cut to the last 30 days.
			return _getRepairOrderStatusValues;
		}


		/// <summary>
		/// Set the SQL for listing due items on the command.
		/// 
		/// The below parameters are added to the command.
		///   @dateFrom
		///   @dateTo
		///   @operation (used only when filtering by a specific operation)
		/// </summary>
		public static void GetDueItemsSql( DateTime start, DateTime end, string operation, System.Data.SqlClient.SqlCommand cmd )
		{
			// 1. Specific filtering by operation.
			string operationFilter;

			// A null, blank or checklist operation selects due items with no operation: NULL,
			// empty or a single space.
			if(
				( string.IsNullOrWhiteSpace( operation ) )
				||
				( ROWriterUtility.OperationNameChecklist.Equals( operation, System.StringComparison.OrdinalIgnoreCase ) ) )
			{
				operationFilter =
@"AND ( ( [Due].OPERATION IS NULL ) OR ( [Due].OPERATION = '' ) OR ( [Due].OPERATION = ' ' ) )";
			}
			else if( ROWriterUtility.OperationNameAll.Equals( operation, System.StringComparison.OrdinalIgnoreCase ) )
			{
				// "All" adds no operation filter, so every due item within the date range is
				// returned.
				operationFilter = "";
			}
			else // Else it is an operation name.
			{
				// The operation name is matched through the @operation parameter, never spliced
				// into the SQL text.
				operationFilter = @"AND [Due].OPERATION = @operation";
			}

			// The filter fills {0} right after the date range test, so any non-empty filter must
			// start with AND.
			cmd.CommandText = _getDueItems.FormatInvariant( operationFilter );

			// The date range is half-open: DUE_DATE >= start and < end, so an item dated exactly
			// at end is excluded.
			cmd.Parameters.Add( "@dateFrom",  System.Data.SqlDbType.DateTime ).Value = start;
			cmd.Parameters.Add( "@dateTo",    System.Data.SqlDbType.DateTime ).Value = end;
			// @operation is always added, even when the filter text never references it; a null
			// operation would need DBNull to be sent as a value.
			cmd.Parameters.Add( "@operation", System.Data.SqlDbType.VarChar ).Value = operation;
		}


		/// <summary>
		/// Return SQL for listing distinct operation names for due items.
		/// All text in a column, not just the names themselves.
		/// </summary>
		public static string GetDueItemsOperationsSql()
		{
			// The result is ordered by OPERATION, and DISTINCT returns a NULL operation as a
			// single row.
			return _getDueItemsOperations;
		}
	}
}
