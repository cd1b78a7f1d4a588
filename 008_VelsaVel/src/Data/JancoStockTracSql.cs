/*
 * Builds the ElevateDB SQL for StockTrac repair-order lists and status counts.
 * ApplyRepairOrdersCommand picks the estimates or invoices table from the mode, writes that table
 * name into one shared SELECT, and adds a WHERE clause bound through :start_date.
 * ApplyStatusCommand writes four dates directly into a two-row count query as literals. Both
 * methods work out their dates from DateTime.Today at the moment they are called. The data source
 * reads both results by the column positions set here.
 */
using VelsaVel.Data.JancoStockTrac;
using VelsaVel.ElevateDb;
using Meldanor.Utility;
using System;
using System.Data;

namespace VelsaVel.Data {
	internal static class JancoStockTracSql {
		public const String EstimatesTableName = "ESTIMHeader";
		public const String InvoicesTableName  = "INVOIHeader";

		public const String CustomersTableName = "CUSTOHeader";
		public const String VehiclesTableName  = "CUSTOVehicle";

		// Use query with UNION and CASE statements.
		private const String _statusSql_GroupByAndParams =
@"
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

		/// <summary>
		/// Each SELECT returns one row, and UNION ALL places the estimates row before the invoices
		/// row. COUNT skips the NULLs that CASE produces, so each column counts only rows matching
		/// its date test. The invoices row returns a constant 0 in its last column.
		/// </summary>
		private const String _statusSqlFormat =
@"
SELECT
	'ESTIMHeader',
	COUNT( CASE WHEN AcctDate =  DATE'{0:yyyy-MM-dd}' THEN 1 ELSE NULL END ) AS countToday,
	COUNT( CASE WHEN AcctDate >= DATE'{1:yyyy-MM-dd}' THEN 1 ELSE NULL END ) AS countWeek,
	COUNT( CASE WHEN AcctDate >= DATE'{2:yyyy-MM-dd}' THEN 1 ELSE NULL END ) AS countMonth,
	COUNT( CASE WHEN AcctDate >= DATE'{3:yyyy-MM-dd}' THEN 1 ELSE NULL END ) AS countYear,
	COUNT(*) AS countAll
FROM
	ESTIMHeader AS Header

UNION ALL

SELECT
	'INVOIHeader',
	COUNT( CASE WHEN AcctDate =  DATE'{0:yyyy-MM-dd}' THEN 1 ELSE NULL END ) AS countToday,
	COUNT( CASE WHEN AcctDate >= DATE'{1:yyyy-MM-dd}' THEN 1 ELSE NULL END ) AS countWeek,
	COUNT( CASE WHEN AcctDate >= DATE'{2:yyyy-MM-dd}' THEN 1 ELSE NULL END ) AS countMonth,
	COUNT( CASE WHEN AcctDate >= DATE'{3:yyyy-MM-dd}' THEN 1 ELSE NULL END ) AS countYear,
	0 AS countAll
FROM
	INVOIHeader AS Header
";

		/// <summary>
		/// {0} is the table name, used both as the literal in column 0 and in FROM. {1} is a WHERE
		/// clause or empty. The LEFT OUTER JOINs keep documents that have no matching customer or
		/// vehicle, leaving those columns null. NULLIF turns zero numbers and zero odometer
		/// readings into NULL.
		/// </summary>
		private const String _repairOrdersSqlFormat =
@"
SELECT
	'{0}' AS TableName,             --  0
	-- Numbers:
	Header.DocNum,                        --  1
	NULLIF( Header.InvNum, 0 ) AS InvNum, --  2
	NULLIF( Header.EstNum, 0 ) AS EstNum, --  3
	-- Dates:
	Header.AcctDate,                --  4
	Header.SysDate,                 --  5
	Header.DatePromised,            --  6
	Header.OrigEstDate,             --  7
	
	Header.DocType, -- Status       --  8
	
	-- Customer:
	Header.CustNum,                 --  9
	Header.CustSubNum,              -- 10
	Header.FirstName AS HeaderCustomerFirstName,   -- 11
	Header.LastName AS HeaderCustomerLastName,     -- 12
  
	CUSTOHeader.BuisnessName AS CustomerBusiness,  -- 13
	CUSTOHeader.FirstName AS CustomerFirstName,    -- 14
	CUSTOHeader.LastName AS CustomerLastName,      -- 15
	CUSTOHeader.""E-mail"" AS Email1,              -- 16
	CUSTOHeader.""E-mail2"" AS Email2,             -- 17

	-- Vehicle:
	Header.Make AS HeaderVehicleMake,              -- 18
	Header.Model AS HeaderVehicleModel,            -- 19
	Header.""Year"" AS HeaderVehicleModelYear,     -- 20 varchar(4)?
	Header.Plate AS HeaderVehiclePlate,            -- 21
	Header.VIN AS HeaderVehicleVin,                -- 22
	
	NULLIF( Header.OdomIn , 0 ) AS HeaderVehicleOdomIn,  -- 23 int?
	NULLIF( Header.OdomOut, 0 ) AS HeaderVehicleOdomOut, -- 24 int?
	
	CUSTOVehicle.Make AS VehicleMake,              -- 25
	CUSTOVehicle.Model AS VehicleModel,            -- 26
	CUSTOVehicle.""Year"" AS VehicleModelYear,     -- 27 varchar(4)?
	CUSTOVehicle.Plate AS VehiclePlate,            -- 28
	CUSTOVehicle.PlateState AS VehiclePlateIssuer, -- 29
	CUSTOVehicle.VIN AS VehicleVin,                -- 30

	-- Phones:
	Header.PhoneType1,  -- 31 int?
	Header.Phone1,      -- 32 varchar(16)?
	Header.Ext1,        -- 33 varchar(5)?

	Header.PhoneType2,  -- 34
	Header.Phone2,      -- 35
	Header.Ext2,        -- 36

	Header.PhoneType3,  -- 37
	Header.Phone3,      -- 38
	Header.Ext3         -- 39

	-- TODO: CUSTOPhone

FROM
	{0} AS Header
	LEFT OUTER JOIN CUSTOHeader  ON Header.CustNum = CUSTOHeader.CustNum AND Header.CustSubNum = CUSTOHeader.CustSubNum
	LEFT OUTER JOIN CUSTOVehicle ON Header.VehNum = CUSTOVehicle.VehNum
{1}
ORDER BY
	Header.DocNum DESC
";

		private const String _repairOrdersWhereDateEqSql =
@"WHERE
	Header.AcctDate = :start_date";

		private const String _repairOrdersWhereDateGteSql =
@"WHERE
	Header.AcctDate >= :start_date";

		/// <summary>
		/// The table name comes from just the two constants, chosen by IsEstimates or IsInvoices. A
		/// mode matching neither throws before any SQL is built.
		/// </summary>
		public static void ApplyRepairOrdersCommand(EDbCommand2 cmd, JstRepairOrderStatusMode mode) {
			String repairOrderTableName;

			if (mode.IsEstimates()) {
				repairOrderTableName = EstimatesTableName;
			} else if (mode.IsInvoices()) {
				repairOrderTableName = InvoicesTableName;
			} else {
				throw new ArgumentOutOfRangeException(nameof(mode), mode, "JstRepairOrderStatusMode value must specify either Estimates or Invoices.");
			}

			// Today, the week start and the month start are counted inclusively. AddYears(-1)
			// gives the same day one year back, so the year filter is a rolling window rather than
			// a calendar year.
			DateTime now = DateTime.Today;

			DateTime weekStartDate  = now.GetFirstDayOfWeekCurrentCulture();
			DateTime monthStartDate = new DateTime(now.Year, now.Month, 1);
			DateTime yearStartDate  = now.AddYears(-1);

			switch (mode) {
			case JstRepairOrderStatusMode.EstimatesToday:
			case JstRepairOrderStatusMode.InvoicesToday:
				cmd.CommandText = _repairOrdersSqlFormat.FormatInvariant(repairOrderTableName, _repairOrdersWhereDateEqSql);
				cmd.AddParameter(":start_date", DbType.Date, now);
				break;

			case JstRepairOrderStatusMode.EstimatesWeek:
			case JstRepairOrderStatusMode.InvoicesWeek:
				cmd.CommandText = _repairOrdersSqlFormat.FormatInvariant(repairOrderTableName, _repairOrdersWhereDateGteSql);
				cmd.AddParameter(":start_date", DbType.Date, weekStartDate);
				break;

			case JstRepairOrderStatusMode.EstimatesMonth:
			case JstRepairOrderStatusMode.InvoicesMonth:
				cmd.CommandText = _repairOrdersSqlFormat.FormatInvariant(repairOrderTableName, _repairOrdersWhereDateGteSql);
				cmd.AddParameter(":start_date", DbType.Date, monthStartDate);
				break;

			case JstRepairOrderStatusMode.InvoicesYear:
				cmd.CommandText = _repairOrdersSqlFormat.FormatInvariant(repairOrderTableName, _repairOrdersWhereDateGteSql);
				cmd.AddParameter(":start_date", DbType.Date, yearStartDate);
				break;

			// The All modes use an empty WHERE clause and bind no parameter, so every row of the
			// table is returned, highest DocNum first.
			case JstRepairOrderStatusMode.EstimatesAll:
			case JstRepairOrderStatusMode.InvoicesAll:
				cmd.CommandText = _repairOrdersSqlFormat.FormatInvariant(repairOrderTableName, String.Empty);
				break;

			// Modes that pass the table check but have no case here, including any estimates-year
			// mode, throw.
			default:
				throw new ArgumentOutOfRangeException(nameof(mode), mode, "Value is not a valid JstRepairOrderStatusMode value.");
			}
		}

		public static void ApplyStatusCommand(EDbCommand2 cmd) {
			DateTime now = DateTime.Today;

			DateTime weekStartDate  = now.GetFirstDayOfWeekCurrentCulture();
			DateTime monthStartDate = new DateTime(now.Year, now.Month, 1);
			DateTime yearStartDate  = now.AddYears(-1);

			// FormatInvariant writes each date as a yyyy-MM-dd literal, so the SQL text does not
			// depend on the current culture. The placeholders {0} to {3} are, in order, today, the
			// week start, the month start and one year back.
			cmd.CommandText = _statusSqlFormat.FormatInvariant(now, weekStartDate, monthStartDate, yearStartDate);

			cmd.AddParameter(":today", DbType.Date, now);
			cmd.AddParameter(":week", DbType.Date, weekStartDate);
			cmd.AddParameter(":month", DbType.Date, monthStartDate);
			cmd.AddParameter(":year", DbType.Date, yearStartDate);
		}
	}
}
