/*
 * Reads repair orders filtered by status and the list of status values with their counts. The
 * status list is built from grouped rows plus a synthetic OPEN entry whose count sums statuses 1
 * to 4 and which is flagged as the data source default; GetRepairOrdersAsync turns that OPEN
 * identifier back into an IN list over the same four values. Each query opens and disposes its own
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Channels;

using VelsaVel.Model;

namespace VelsaVel.Data.Access.WinWorksAutoShop;

public partial class WinworksAutoShopDataSource
{
	/// <summary>
	/// Synthetic identifier shared by the status list and the repair order filter; it must not
	/// equal a real status value.
	/// </summary>
	private const string _openStatusId = "OPEN";

	public IReadOnlyList<RepairOrder>? GetCachedRepairOrders(RepairOrderStatus status)
	{
		return null;
	}//end GetCachedRepairOrders;

	public async Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync(
		RepairOrderStatus status,
		CancellationToken cancellationToken
	)
	{
		if (status == null)
		{
			throw new ArgumentNullException(nameof(status));
		}

		using (DbConnection conn = await HybridAccessUtility.ConnectAsync(this.ConnectionString, cancellationToken)
			.ConfigureAwait(false))
		using (DbCommand cmd = conn.CreateCommand())
		{
			// The IN list must match IsStatusOpen, or the OPEN count and the orders returned would
			// disagree.
			string where = status.DatabaseIdentifier == _openStatusId
				? "Ord.Status IN ( '1', '2', '3', '4' )"
				: "Ord.Status = ?";

			cmd.CommandText = RepairOrdersQuery.GetRepairOrdersSql(this.ordersMdbPath, where);
			// The status text is bound as the one positional parameter, filling the ? marker of
			// the single-status clause.
			HybridAccessUtility.AddWCharParameter(cmd, "", 1, status.DatabaseIdentifier);

			return (await HybridAccessUtility.OleDbReadListAsync(
				cmd,
				RepairOrdersQuery.ReadRepairOrdersRowByColumnName,
				cancellationToken
			).ConfigureAwait(false))
				.Select(wwro => wwro.ToRepairOrder())
				.ToList();
		}
	}//end GetRepairOrdersAsync;

	public async Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync(CancellationToken cancellationToken)
	{
		IReadOnlyList<StatusValuesRow> rows = await GetStatusValuesImplAsync(cancellationToken).ConfigureAwait(false);

		List<RepairOrderStatus> result = new List<RepairOrderStatus>();
		int totalOpen = 0;

		foreach (StatusValuesRow row in rows)
		{
			RepairOrderStatus rowResult = new RepairOrderStatus(
				databaseIdentifier	: row.Status,
				description			: GetStatusName(row.Status),
				count				: row.Count,
				configIdentifier	: row.Status,
				isDataSourceDefault	: false
			);

			// For rows 0:7, 1:3, 2:5 and 4:2, totalOpen ends at 10; status 0 is listed but not
			// added.
			if (IsStatusOpen(row.Status))
			{
				totalOpen += row.Count;
			}

			result.Add(rowResult);
		}

		// Appended after all real statuses, with count totalOpen.
		RepairOrderStatus allRow = new RepairOrderStatus(
			databaseIdentifier	: _openStatusId,
			description			: "Open",
			count				: totalOpen,
			configIdentifier	: _openStatusId,
			isDataSourceDefault	: true
		);


		result.Add(allRow);

		return result;
	}//end GetStatusValuesAsync;

	private async Task<IReadOnlyList<StatusValuesRow>> GetStatusValuesImplAsync(CancellationToken cancellationToken)
	{
		using (DbConnection conn = await HybridAccessUtility.ConnectAsync(this.ConnectionString, cancellationToken)
			.ConfigureAwait(false))
		using (DbCommand cmd = conn.CreateCommand())
		{
			cmd.CommandText = StatusValuesQuery.GetStatusValuesSql(this.ordersMdbPath);

			IReadOnlyList<StatusValuesRow> rows = await HybridAccessUtility.OleDbReadListAsync(
				cmd,
				StatusValuesQuery.ReadStatusValuesRowByColumnName,
				cancellationToken
			).ConfigureAwait(false);

			return rows;
		}//end using;
	}//end GetStatusValuesImplAsync;

	private static bool IsStatusOpen(String status)
	{
		// Keep in step with the IN list in GetRepairOrdersAsync.
		return status == "1" || status == "2" || status == "3" || status == "4" ? true : false;
	}//end IsStatusOpen;

	private static String GetStatusName(String status)
	{
		switch ( status )
		{
			case "0": return "0: Estimates";
			case "1": return "1: Not started";
			case "2": return "2: Open";
			case "3": return "3: Open";
			case "4": return "4: Open and paid";

			// Unknown values pass through unchanged as their own label; null becomes empty text.
			default: return status ?? String.Empty;
		}//end switch;
	}//end GetStatusName;
}//end class WinWorksAutoShopDataSource;
