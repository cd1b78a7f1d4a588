/*
 * Maps an ROWriter table choice to the SQL table expression used in queries, and maps a bare table
 * name back to the enum.
 */
using System;

using Meldanor.Utility;

namespace VelsaVel.Data.Common.ROWriter
{
	internal static class ROWriterTables
	{
		public const string RO = "[RO]";
		public const string ERO = "[ERO]";
		public const string HRO = "[HRO]";

		private const string _commonROColumns = @"
			row_GUID,
			RO_NO,
			[STATUS],

			RODATE,
			CREATED,
			ARRIVED,
			PROMISED,
			PAY_DATE,
			
			CUST_NO,
			VEH_NO,

			MILAGE,
			MileageIn			
";

		/// <summary>
		/// This is a parenthesized UNION ALL of RO and ERO over identical columns, so it can stand
		/// wherever a single table name goes. UNION ALL keeps every row from both tables, without
		/// removing duplicates.
		/// </summary>
		public const string RO_and_ERO = @"(
		SELECT

			row_GUID,
			RO_NO,
			[STATUS],

			RODATE,
			CREATED,
			ARRIVED,
			PROMISED,
			PAY_DATE,
			
			CUST_NO,
			VEH_NO,

			MILAGE,
			MileageIn			

		FROM
			[RO]
		
		UNION ALL

		SELECT

			row_GUID,
			RO_NO,
			[STATUS],

			RODATE,
			CREATED,
			ARRIVED,
			PROMISED,
			PAY_DATE,
			
			CUST_NO,
			VEH_NO,

			MILAGE,
			MileageIn			

		FROM
			[ERO]
	)";

		/// <summary>
		/// The default branch throws for any enum value not listed below, so a new table value
		/// needs its own case here.
		/// </summary>
		public static string GetRepairOrderTableExpr(ROWriterTable table)
		{
			switch (table) {
				case ROWriterTable.RO_and_ERO:
					return RO_and_ERO;

				default:
					throw EnumArgumentException.New(table, nameof(table));

				case ROWriterTable.HRO:
					return HRO;

				case ROWriterTable.ERO:
					return ERO;

				case ROWriterTable.RO:
					return RO;
			}

		}

		public static ROWriterTable Parse(string tableName)
		{
			// Names are compared against the bare names such as "RO", not the bracketed constants
			// above, so "[RO]" does not match.
			if (StatusUtility.StatusRO.EqualsOrdinalCI(tableName)) return ROWriterTable.RO;
			if (StatusUtility.StatusERO.EqualsOrdinalCI(tableName)) return ROWriterTable.ERO;
			if (StatusUtility.StatusHRO.EqualsOrdinalCI(tableName)) return ROWriterTable.HRO;

			throw new ArgumentOutOfRangeException(nameof(tableName), tableName, "Unrecognized ROWriter table name.");
		}
	}
}
