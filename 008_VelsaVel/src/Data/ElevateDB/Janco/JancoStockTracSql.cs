/*
 * Builds the SQL for the repair order, status-count and customer-phone queries against the
 * estimate and invoice header tables. The repair order and phone queries share one helper. It
 * picks the header table from the mode, fills that table and a date WHERE clause into a format
 * string, and binds :start_date, so both queries cover the same header rows. The status command
 * writes its dates into the text instead. Each Apply method sets CommandText and adds parameters
 * on the command it is given.
 */
using VelsaVel.ElevateDb;
using Sfcd.Utility;
using System;
using System.Data;

namespace VelsaVel.Data.ElevateDB.Janco
{
	internal static class JancoStockTracSql
	{
		#region -- Repair Order commands --

		public static void ApplyRepairOrdersCommand( EDbCommand2 cmd, JstRepairOrderStatusMode mode ) => ApplyModeToCommand( cmd, _repairOrdersSqlFormat, mode );

		/// <summary>
		/// {0} is both the returned TableName literal and the FROM table, and {1} is the WHERE
		/// clause or empty. Column positions matter: the header phone reader takes CustNum and
		/// CustSubNum at ordinals 9 and 10. The LEFT joins keep headers that have no matching
		/// customer or vehicle, leaving those columns NULL. NULLIF turns a zero odometer into NULL.
		/// </summary>
		private const String _repairOrdersSqlFormat = @"
SELECT
	'{0}' AS TableName,
	
	-- Numbers:
	hdr.DocNum,
	hdr.InvNum,
	hdr.EstNum,
	
	-- Dates:
	hdr.AcctDate,
	hdr.SysDate,
	hdr.DatePromised,
	hdr.OrigEstDate,
	hdr.DocType,                                         -- Status
	
	-- Customer data from ESTIMHeader / INVOIHeader tables: (CUSTOPhone rows are gathered separately)
	hdr.CustNum,                                         -- varchar(12)? -- (yes, NULLable, wat). CUSTOHeader's PRIMARY KEY is ( CustNum, CustSubName )
	hdr.CustSubNum,                                      -- int?         -- (yes, also NULLable - why does Elevate allow NULLable columns in the PK?)
	hdr.FirstName            AS HeaderCustomerFirstName,
	hdr.LastName             AS HeaderCustomerLastName,

	-- Customer data from CUSTOHeader:
	cus.UserCustNum          AS UserCustNum,             -- Used for CustomerReference (not CustomerId). This was all blank when I had a look at Shop007's database.
	cus.BuisnessName         AS CustomerBusiness,
	cus.FirstName            AS CustomerFirstName,
	cus.LastName             AS CustomerLastName,
	cus.""E-mail""           AS Email1,
	cus.""E-mail2""          AS Email2,

	-- Vehicle data from ESTIMHeader / INVOIHeader tables:
	hdr.VehNum,
	NULLIF( hdr.OdomIn , 0 ) AS OdomIn,     -- int?
	NULLIF( hdr.OdomOut, 0 ) AS OdomOut,    -- int?
	hdr.Make                 AS HeaderVehicleMake,
	hdr.Model                AS HeaderVehicleModel,
	hdr.""Year""             AS HeaderVehicleModelYear,  -- varchar(4)?
	hdr.Plate                AS HeaderVehiclePlate,
	hdr.VIN                  AS HeaderVehicleVin,

	-- Vehicle data from CUSTOVehicle table:
	veh.Make                 AS VehicleMake,
	veh.Model                AS VehicleModel,
	veh.""Year""             AS VehicleModelYear,        -- varchar(4)?
	veh.Plate                AS VehiclePlate,
	veh.PlateState           AS VehiclePlateIssuer,
	veh.VIN                  AS VehicleVin,

	-- Phones from ESTIMHeader / INVOIHeader tables::
	hdr.PhoneType1,                                      -- int?
	hdr.Phone1,                                          -- varchar(16)?
	hdr.Ext1,                                            -- varchar(5)?
	hdr.PhoneType2,
	hdr.Phone2,
	hdr.Ext2,
	hdr.PhoneType3,
	hdr.Phone3,
	hdr.Ext3

FROM
	{0} AS hdr
	LEFT OUTER JOIN CUSTOHeader AS cus ON hdr.CustNum = cus.CustNum AND hdr.CustSubNum = cus.CustSubNum
	LEFT OUTER JOIN CUSTOVehicle AS veh ON hdr.VehNum = veh.VehNum
{1}
ORDER BY
	hdr.DocNum DESC
";
		/// <summary>
		/// Both WHERE fragments refer to the alias hdr, so any format they are spliced into must
		/// alias the header table that way.
		/// </summary>
		private const String _repairOrdersWhereDateEqSql  = @"WHERE
	hdr.AcctDate = :start_date";

		private const String _repairOrdersWhereDateGteSql = @"WHERE
	hdr.AcctDate >= :start_date";

		/// <summary>
		/// The estimate and invoice names are what ApplyModeToCommand puts in the {0} slot, and so
		/// what the TableName column returns.
		/// </summary>
		public const String EstimatesTableName     = "ESTIMHeader";
		public const String InvoicesTableName      = "INVOIHeader";
		public const String CustomersTableName     = "CUSTOHeader";
		public const String VehiclesTableName      = "CUSTOVehicle";
		public const String PhoneNumbersTableName  = "CUSTOPhone";

		/// <summary>
		/// The family check runs first, so a mode outside both ranges throws before any dates are
		/// built.
		/// </summary>
		private static void ApplyModeToCommand( EDbCommand2 cmd, String sqlFormat, JstRepairOrderStatusMode mode )
		{
			String tableName;
			if( mode.IsEstimates() )
			{
				tableName = EstimatesTableName;
			}
			else if( mode.IsInvoices() )
			{
				tableName = InvoicesTableName;
			}
			else
			{
				throw new ArgumentOutOfRangeException( nameof(mode), mode, message: "JstRepairOrderStatusMode value must specify either Estimates or Invoices." );
			}

			DateTime today     = DateTime.Today;
			// The week window starts at whatever GetFirstDayOfWeekCurrentCulture returns, so it
			// depends on the current culture.
			DateTime sunday    = today.GetFirstDayOfWeekCurrentCulture();
			DateTime firstOfMonthd = new DateTime( year: today.Year, month: today.Month, day: 1 );
			// This is the same day one year back, so InvoicesYear covers the last twelve months
			// rather than the calendar year.
			DateTime previousYearMonthd = today.AddYears( -1 );

			switch( mode )
			{
				// The today modes match AcctDate exactly. The week, month and year modes take
				// every AcctDate on or after their start; with today the 15th, month mode starts
				// from the 1st of this month.
				case JstRepairOrderStatusMode.EstimatesToday:
				case JstRepairOrderStatusMode.InvoicesToday:
				{
					cmd.CommandText = sqlFormat.FmtInv( tableName, _repairOrdersWhereDateEqSql );
					cmd.AddParameter( ":start_date", DbType.Date, today );
					break;
				}
				case JstRepairOrderStatusMode.EstimatesWeek:
				case JstRepairOrderStatusMode.InvoicesWeek:
				{
					cmd.CommandText = sqlFormat.FmtInv( tableName, _repairOrdersWhereDateGteSql );
					cmd.AddParameter( ":start_date", DbType.Date, sunday );
					break;
				}
				case JstRepairOrderStatusMode.EstimatesMonth:
				case JstRepairOrderStatusMode.InvoicesMonth:
				{
					cmd.CommandText = sqlFormat.FmtInv( tableName, _repairOrdersWhereDateGteSql );
					cmd.AddParameter( ":start_date", DbType.Date, firstOfMonthd );
					break;
				}
				case JstRepairOrderStatusMode.InvoicesYear:
				{
					cmd.CommandText = sqlFormat.FmtInv( tableName, _repairOrdersWhereDateGteSql );
					cmd.AddParameter( ":start_date", DbType.Date, previousYearMonthd );
					break;
				}
				// The all modes splice in an empty WHERE and bind no parameter, returning every
				// header row.
				case JstRepairOrderStatusMode.EstimatesAll:
				case JstRepairOrderStatusMode.InvoicesAll:
				{
					cmd.CommandText = sqlFormat.FmtInv( tableName, String.Empty );
					break;
				}
				// This is reached only by a mode that passed the family check but has no case
				// here.
				default: throw ExhaustiveMatching.ExhaustiveMatch.Failed( mode );
			}
		}

		#endregion

		#region -- Status commands --

		/// <summary>
		/// Produces two rows, estimates then invoices, with the table name at ordinal 0 followed by
		/// the today, week, month and year counts and a total. COUNT skips the NULLs that the CASE
		/// yields, so each column counts only rows inside its window.
		/// </summary>
		public static void ApplyStatusCommand( EDbCommand2 cmd )
		{
			DateTime today      = DateTime.Today;
			DateTime sunday     = today.GetFirstDayOfWeekCurrentCulture();
			DateTime dayOfMonth = new DateTime( year: today.Year, month: today.Month, day: 1 );
			DateTime previousYear = today.AddYears( -1 );

			// The four dates are written into the text as yyyy-MM-dd DATE literals through the
			// placeholders {0} to {3}.
			cmd.CommandText = _statusSqlFormat.FmtInv( today, sunday, dayOfMonth, previousYear );

			cmd.AddParameter( ":today", DbType.Date, today );
			cmd.AddParameter( ":week",  DbType.Date, sunday );
			cmd.AddParameter( ":month", DbType.Date, dayOfMonth );
			cmd.AddParameter( ":year",  DbType.Date, previousYear );
		}

		private const String _statusSql_GroupByAndParams = @"
SELECT
	'ESTIMHeader', -- 0
--	DocType,
	COUNT( CASE WHEN AcctDate =  :today THEN 1 ELSE NULL END ) AS countToday, -- 1
	COUNT( CASE WHEN AcctDate >= :week  THEN 1 ELSE NULL END ) AS countWeek, -- 2
	COUNT( CASE WHEN AcctDate >= :month THEN 1 ELSE NULL END ) AS countMonth, -- 3
	COUNT(*) AS countAll -- 4
FROM
	ESTIMHeader
--GROUP BY
--	DocType

UNION ALL

SELECT
	'INVOIHeader',
--	DocType,
	COUNT( CASE WHEN AcctDate =  :today THEN 1 ELSE NULL END ) AS countToday,
	COUNT( CASE WHEN AcctDate >= :week  THEN 1 ELSE NULL END ) AS countWeek,
	COUNT( CASE WHEN AcctDate >= :month THEN 1 ELSE NULL END ) AS countMonth,
	COUNT(*) AS countAll
FROM
	INVOIHeader
--GROUP BY
--	DocType
";
		private const String _statusSqlFormat = @"
SELECT
	'ESTIMHeader',
	COUNT( CASE WHEN AcctDate =  DATE'{0:yyyy-MM-dd}' THEN 1 ELSE NULL END ) AS countToday,
	COUNT( CASE WHEN AcctDate >= DATE'{1:yyyy-MM-dd}' THEN 1 ELSE NULL END ) AS countWeek,
	COUNT( CASE WHEN AcctDate >= DATE'{2:yyyy-MM-dd}' THEN 1 ELSE NULL END ) AS countMonth,
	COUNT( CASE WHEN AcctDate >= DATE'{3:yyyy-MM-dd}' THEN 1 ELSE NULL END ) AS countYear,
	COUNT(*) AS countAll
FROM
	ESTIMHeader AS hdr

UNION ALL

SELECT
	'INVOIHeader',
	COUNT( CASE WHEN AcctDate =  DATE'{0:yyyy-MM-dd}' THEN 1 ELSE NULL END ) AS countToday,
	COUNT( CASE WHEN AcctDate >= DATE'{1:yyyy-MM-dd}' THEN 1 ELSE NULL END ) AS countWeek,
	COUNT( CASE WHEN AcctDate >= DATE'{2:yyyy-MM-dd}' THEN 1 ELSE NULL END ) AS countMonth,
	COUNT( CASE WHEN AcctDate >= DATE'{3:yyyy-MM-dd}' THEN 1 ELSE NULL END ) AS countYear,
	0 AS countAll
FROM
	INVOIHeader AS hdr
";
		#endregion

		#region -- CUSTOPhone numbers query --

		/// <summary>
		/// Uses the same mode helper as the repair order query, so phones are fetched only for
		/// customers on the header rows in that window.
		/// </summary>
		public static void ApplyCustomerPhonesCommand( EDbCommand2 cmd, JstRepairOrderStatusMode mode ) => ApplyModeToCommand( cmd, _custoPhonesSqlFormat, mode );

		/// <summary>
		/// The INNER JOIN drops phones of customers with no header row, and DISTINCT collapses the
		/// repeats produced when a customer has several headers. The ordering returns each
		/// customer's phones together, lowest Priority first.
		/// </summary>
		private const String _custoPhonesSqlFormat = @"
SELECT
	DISTINCT
	cp.CustNum,
	cp.CustSubNum,
	cp.Priority,
	cp.PhoneType,
	cp.PhoneNumber,
	cp.Extension
FROM
	CUSTOPhone AS cp
	INNER JOIN {0} AS hdr ON cp.CustNum = hdr.CustNum AND cp.CustSubNum = hdr.CustSubNum
{1}
ORDER BY
	cp.CustNum,
	cp.CustSubNum,
	cp.Priority
";
		#endregion
	}
}
