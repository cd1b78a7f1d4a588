/*
 * Builds the status list from per-status count rows. Rows from the historical table are dropped
 * and the rest are grouped by table name. Each table gets two entries: an all-time count and a
 * count since fromDate. RO and ERO sums are also added into two combined entries, appended last.
 * The whole list then goes through RepairOrderStatus.AssertDefault before it is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VelsaVel.Model;

using Meldanor.Utility;

namespace VelsaVel.Data.Common.ROWriter
{
	public static class ROWriterRepairOrderStatusFactory
	{
		/// <summary>
		/// Rows whose status is one of these codes, matched case-insensitively, are left out of
		/// every sum.
		/// </summary>
		private static readonly HashSet<string> _ignoreROWriterStatus = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "V", "C", "Q", "W" };

		public static IReadOnlyList<ROWriterRepairOrderStatus> GetStatusValuesFromRows(IEnumerable<IStatusValuesRow> rows, DateTime fromDate)
		{
			var statusValues = new List<ROWriterRepairOrderStatus>();

			// split ERO and RO together, and leave out HRO
			var groups = rows.Where(r => r.ROWriterTable != ROWriterTable.HRO).GroupBy(r => r.TableName);

			int totalSumAll = 0;
			int totalSumFromDate = 0;

			foreach (var group in groups) {
				string name = group.Key;
				// A group name that Parse does not recognise throws here and aborts the whole
				// list.
				var table = ROWriterTables.Parse(name);

				int sumAll = group.Where(t => !_ignoreROWriterStatus.Contains(t.Status)).Sum(t => t.CountAllInt);
				int sumFromDate = group.Where(t => !_ignoreROWriterStatus.Contains(t.Status)).Sum(t => t.CountFromDateInt);

				statusValues.Add(new ROWriterRepairOrderStatus(table, sumAll, null));
				statusValues.Add(new ROWriterRepairOrderStatus(table, sumFromDate, fromDate));

				// The combined totals add RO and ERO only, e.g. RO 10 and ERO 4 give 14.
				if (table == ROWriterTable.ERO || table == ROWriterTable.RO) {
					totalSumAll += sumAll;
					totalSumFromDate += sumFromDate;
				}
			}

			statusValues.Add(new ROWriterRepairOrderStatus(ROWriterTable.RO_and_ERO, totalSumAll, null));
			statusValues.Add(new ROWriterRepairOrderStatus(ROWriterTable.RO_and_ERO, totalSumFromDate, fromDate));

			RepairOrderStatus.AssertDefault(statusValues);

			return statusValues;
		}
	}
}
