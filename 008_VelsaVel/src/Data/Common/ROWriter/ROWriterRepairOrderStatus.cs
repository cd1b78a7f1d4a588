/*
 * Describes one ROWriter table's repair-order count, optionally limited to orders since a date;
 * the constructor derives the base class's identifiers, description and default flag from the
 * table and date.
 */
using System;

using VelsaVel.Model;

using Meldanor.Utility;

namespace VelsaVel.Data.Common.ROWriter
{
	public class ROWriterRepairOrderStatus : RepairOrderStatus
	{
		private const string Status_RO_ERO = "ALL";

		public static string DefaultStatusId { get; } = "RO";

		/// <summary>
		/// Giving a date adds a "30" suffix to both identifiers, so RO becomes "RO30"; only undated
		/// RO is the data-source default.
		/// </summary>
		public ROWriterRepairOrderStatus(ROWriterTable table, int count, DateTime? fromDate)
			: base(
				databaseIdentifier: GetDbIdentifier(table, fromDate != null),
				description: StatusUtility.GetDescription(table) + (fromDate != null ? " (since {0:d})".Fmt(fromDate.Value) : ""),
				count: count,
				configIdentifier: GetDbIdentifier(table, fromDate != null),
				isDataSourceDefault: table == ROWriterTable.RO && fromDate == null)
		{
			Table = table;
			FromDate = fromDate;
		}

		static string GetDbIdentifier(ROWriterTable table, bool hasDate)
		{
			switch (table) {
				// The combined table is named "ALL" or "ALL30" rather than by its enum name.
				case ROWriterTable.RO_and_ERO: return Status_RO_ERO + (hasDate ? "30" : "");
				case ROWriterTable.RO:
				case ROWriterTable.ERO:
				case ROWriterTable.HRO: return table + (hasDate ? "30" : "");
			}
			return table + (hasDate ? "30" : "");
		}

		public ROWriterTable Table { get; }

		public DateTime? FromDate { get; }
	}
}
