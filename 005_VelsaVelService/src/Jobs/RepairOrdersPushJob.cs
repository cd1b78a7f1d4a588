/*
 * Reads repair orders from a data source and uploads them to the web service in three ways: every
 * order under each selected status, one order by number, or all orders matching a principal type
 * and identifier. The batch path loads the cached status list from the shared state and requires
 * exactly one default status. For each selected status it reads the orders, lets the data source
 * re-group them into other statuses if it supports that, and pushes each group. The single and
 * matching paths need an extra data-source interface, found by a type test, and otherwise report
 * and skip. Every push sends isService true and swallows an OperationCanceledException that the
 * caller's token did not cause.
 */
using VelsaVel.Data;
using VelsaVel.Model;
using VelsaVel.Services.DalrevoWebServices;
using Meldanor.Utility;
using Meldanor.Utility.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static VelsaVel.Services.Reporting.ProgressExtensions;

namespace VelsaVel.Service.Jobs
{
	public static class RepairOrdersPushJob
	{
		/// <summary>
		/// Pulls repair orders from the data source for each selected status and pushes them all to the web service.
		/// </summary>
		public static async Task GetAndPush_Legacy_RepairOrders_Async(
			IDataSource dataSource,
			IDalrevoDviWebServiceClient dalrevoWebService,
			string dalrevoCompanyKey,
			IReadOnlySet2<string> selectedStatuses,
			WelnerexDataSourceState state,
			IProgress<string>? progress,
			CancellationToken cancellationToken)
		{
			// progress and cancellationToken are not checked. Every report below goes through a
			// null-conditional call, so a null progress only silences logging.
			if (dataSource == null) throw new ArgumentNullException(nameof(dataSource));
			if (dalrevoWebService == null) throw new ArgumentNullException(nameof(dalrevoWebService));
			if (dalrevoCompanyKey == null) throw new ArgumentNullException(nameof(dalrevoCompanyKey));
			if (selectedStatuses == null) throw new ArgumentNullException(nameof(selectedStatuses));
			if (state == null) throw new ArgumentNullException(nameof(state));

			progress?.Report("Starting GetAndPush_Legacy_RepairOrders_Async...");
			var sw = Stopwatch.StartNew();

			// The state helper is handed the data source and progress. Its result must be
			// non-null, because Count is called on it immediately after.
			var statuses = await state
				.TryGetCachedROStatusesAsync(
					dataSource: dataSource,
					progress: progress,
					cancellationToken: cancellationToken)
				.ConfigureAwait(false);

			// This check backs the empty-selection rule in the loop: when selectedStatuses is
			// empty, only the default status is pushed. Example: defaults false, true, false pass
			// the check. All false throws before any read or push.
			if (statuses.Count(ros => ros.IsDataSourceDefault) != 1)
				throw new InvalidOperationException("Exactly 1 RepairOrderStatus value must be marked as DataSourceDefault.");

			progress?.ReportFmt("Got {0} status values. Took {1:N0}ms.", statuses.Count, sw.ElapsedMilliseconds);

			// idx is used only as the Status[n] tag in progress messages.
			foreach (var (status, idx) in statuses.WithIndex())
			{

				// A status is pushed if its ConfigIdentifier is selected, or if the selection is
				// empty and the status is the default. Example: with selection {"A"}, only A is
				// pushed even if B is the default. With an empty selection, only the default
				// status is pushed.
				bool statusIsSelected = selectedStatuses.Contains(status.ConfigIdentifier);
				bool statusIsSelectedByDefault = selectedStatuses.Count == 0 && status.IsDataSourceDefault;

				if (!statusIsSelected && !statusIsSelectedByDefault)
				{
					progress?.ReportFmt("Status[{0}] \"{1}\" is not selected. Skipping.", idx, status.ConfigIdentifier);
					continue;
				}

				// Statuses are awaited one after another. Any exception other than the swallowed
				// timeout propagates and stops the remaining statuses.
				await GetAndPushSingleROStatusAsync(
					dataSource,
					dalrevoWebService,
					dalrevoCompanyKey,
					status,
					selectedStatuses,
					statusIsSelectedByDefault,
					idx,
					progress,
					cancellationToken)
					.ConfigureAwait(false);

			}

			// The total covers the status lookup plus every status read and push.
			progress?.ReportFmt("Took {0:N0}ms total.", sw.ElapsedMilliseconds);
			sw.Stop();
		}

		/// <summary>
		/// Reads all orders for one status and pushes them, either as one batch or as re-grouped
		/// batches.
		/// </summary>
		private static async Task GetAndPushSingleROStatusAsync(
			IDataSource dataSource,
			IDalrevoDviWebServiceClient dalrevoWebService,
			string dalrevoCompanyKey,
			RepairOrderStatus status,
			IReadOnlySet2<string> selectedStatuses,
			bool isSelectedByDefault,
			int idx,
			IProgress<string>? progress,
			CancellationToken cancellationToken)
		{
			progress?.ReportFmt("Status[{0}] \"{1}\" is selected{2}", idx, status.ConfigIdentifier, (isSelectedByDefault ? " (by default)" : ""));

			var repairOrders = await dataSource
				.RepairOrders
				.GetRepairOrdersAsync(
					status: status,
					cancellationToken: cancellationToken)
				.ConfigureAwait(false);

			// The sorted, joined key list is built only when a listener exists, so large result
			// sets are not sorted just to be thrown away.
			if (progress != null)
			{
				var csvPrimaryKeys = repairOrders
					.OrderBy(ro => ro.RepairOrderNumber)
					.Select(ro => ro.GetPrimaryKeyAndOrderNumberForLog())
					.StringJoin(", ");
				progress.ReportFmt("Status[{0}] Read {1:N0} rows: {2}", idx, repairOrders.Count, csvPrimaryKeys);
			}

			// Check if dataSource has an additional interface that allows re-grouping into other statuses.
			if (dataSource.RepairOrders is IRepairOrdersStatusRegrouping rosReGrouping)
			{
				// Re-grouping can move orders read under this status into other statuses. Each
				// group goes through the same selection rule as the outer loop, so a group whose
				// new status is unselected is not pushed even though the original status was
				// selected.
				var newStatusGroups = await rosReGrouping
					.RegroupByStatusAsync(
						repairOrders,
						status,
						cancellationToken)
					.ConfigureAwait(false);

				foreach (var group in newStatusGroups)
				{
					var groupStatusIsSelected = selectedStatuses.Contains(group.Status.ConfigIdentifier);
					var groupStatusIsSelectedByDefault = selectedStatuses.Count == 0 && group.Status.IsDataSourceDefault;
					if (!groupStatusIsSelected && !groupStatusIsSelectedByDefault)
					{
						progress?.ReportFmt("Status[{0}] Re-grouped {1:N0} rows to \"{2}\", which is not in QuickListStatuses. Skipping push.", idx, group.RepairOrders.Count, group.Status.ConfigIdentifier);
						continue;
					}

					progress?.ReportFmt("Status[{0}] Re-grouped {1:N0} rows to \"{2}\".", idx, group.RepairOrders.Count, group.Status.ConfigIdentifier);

					// Each group is pushed under its own status, so that status's Description and
					// ListGroupKey reach the web service, not the original status's values.
					await TryPushRepairOrdersAsync(
						dalrevoWebService, dalrevoCompanyKey,
						group.RepairOrders, group.Status,
						progress, cancellationToken)
						.ConfigureAwait(false);

				}
			}
			else
			{
				// Normal (NOT re-grouped) readings.

				await TryPushRepairOrdersAsync(
					dalrevoWebService, dalrevoCompanyKey,
					repairOrders, status,
					progress, cancellationToken)
					.ConfigureAwait(false);

			}

			// The count is repairOrders.Count, the rows read for this status. It includes rows in
			// re-grouped batches that were skipped or whose push timed out.
			progress?.ReportFmt("Status[{0}] Uploaded {1:N0} rows.", idx, repairOrders.Count);
		}

		/// <summary>
		/// state and repairOrderNumber are passed through unchecked here; the overload checks them.
		/// A data source without IRepairOrderDataSource is reported and skipped rather than thrown
		/// on.
		/// </summary>
		public static async Task GetAndPushSingleROAsync(
			IDataSource dataSource,
			IDalrevoDviWebServiceClient dalrevoWebService,
			string dalrevoCompanyKey,
			WelnerexDataSourceState state,
			DalrevoIdentifier repairOrderNumber,
			IReadOnlySet2<string> selectedStatuses,
			IProgress<string>? progress,
			CancellationToken cancellationToken)
		{
			if (dataSource == null) throw new ArgumentNullException(nameof(dataSource));
			if (dalrevoWebService == null) throw new ArgumentNullException(nameof(dalrevoWebService));
			if (dalrevoCompanyKey == null) throw new ArgumentNullException(nameof(dalrevoCompanyKey));
			if (selectedStatuses == null) throw new ArgumentNullException(nameof(selectedStatuses));

			progress?.ReportFmt("Pushing workOrderId {0}", repairOrderNumber);

			if (dataSource is IRepairOrderDataSource singleRODataSource)
			{
				await GetAndPushSingleROAsync(
					singleRODataSource,
					dalrevoWebService,
					dalrevoCompanyKey,
					state,
					repairOrderNumber,
					selectedStatuses,
					progress,
					cancellationToken)
					.ConfigureAwait(false);
			}
			else
			{
				progress?.Report($"Current IDataSource ({dataSource.GetType().FullName}) does not implement IRepairOrderDataSource. Skipping.");
			}
		}

		/// <summary>
		/// Looks up the order, maps it to one status, and pushes it only if that status's
		/// ConfigIdentifier is in the selection. There is no default-status fallback here, so an
		/// empty selection never pushes.
		/// </summary>
		public static async Task GetAndPushSingleROAsync(
			IRepairOrderDataSource singleRODataSource,
			IDalrevoDviWebServiceClient dalrevoWebService,
			string dalrevoCompanyKey,
			WelnerexDataSourceState state,
			DalrevoIdentifier repairOrderNumber,
			IReadOnlySet2<string> selectedStatuses,
			IProgress<string>? progress,
			CancellationToken cancellationToken)
		{
			if (singleRODataSource == null) throw new ArgumentNullException(nameof(singleRODataSource));
			if (dalrevoWebService == null) throw new ArgumentNullException(nameof(dalrevoWebService));
			if (dalrevoCompanyKey == null) throw new ArgumentNullException(nameof(dalrevoCompanyKey));
			if (state == null) throw new ArgumentNullException(nameof(state));
			if (repairOrderNumber == null) throw new ArgumentNullException(nameof(repairOrderNumber));
			if (selectedStatuses == null) throw new ArgumentNullException(nameof(selectedStatuses));

			var repairOrder = await singleRODataSource
				.GetRepairOrderAsync(
					repairOrderNumber: repairOrderNumber,
					progress: progress,
					cancellationToken: cancellationToken)
				.ConfigureAwait(false);
			// A missing order, or a status that maps to nothing, ends the call with a progress
			// message instead of an exception.
			if (repairOrder == null)
			{
				progress?.ReportFmt("RepairOrder \"{0}\" not found. Skipping.", repairOrderNumber);
				return;
			}

			var ros = await singleRODataSource
				.GetRepairOrderStatusAsync(repairOrder, cancellationToken)
				.ConfigureAwait(false);
			if (ros == null)
			{
				progress?.ReportFmt("Could not map repair order status \"{0}\" to a single RepairOrderStatus. Skipping.", repairOrder.Status);
				return;
			}

			var statusKey = ros.ConfigIdentifier;
			if (selectedStatuses.Contains(statusKey))
			{
				// The single push sends the status Description as filter text plus its
				// ListGroupKey, the same two values the batch push takes from a RepairOrderStatus.
				await TryPushRepairOrderAsync(
					dalrevoWebService, dalrevoCompanyKey,
					repairOrder, ros.Description, ros.ListGroupKey,
					progress, cancellationToken)
					.ConfigureAwait(false);
			}
			else
			{
				progress?.ReportFmt("Status \"{0}\" ({1}) is not in QuickListStatuses. Skipping push.", ros.Description, statusKey);
			}
		}

		/// <summary>
		/// No status selection applies here. Every matching order whose status maps to a value is
		/// pushed. Orders whose status maps to null are skipped without a message.
		/// </summary>
		public static async Task GetAndPushMatchingROsAsync(
			IDataSource dataSource,
			IDalrevoDviWebServiceClient dalrevoWebService,
			string dalrevoCompanyKey,
			WelnerexDataSourceState state,
			TargetSystem expectedTargetSystem,
			string principalType,
			DalrevoIdentifier principalIdentifier,
			IProgress<string>? progress,
			CancellationToken cancellationToken)
		{
			if (dataSource == null) throw new ArgumentNullException(nameof(dataSource));
			if (dalrevoWebService == null) throw new ArgumentNullException(nameof(dalrevoWebService));

			progress?.ReportFmt("Pushing Repair Orders matching (type: \"{0}\": {1})", principalType, principalIdentifier);

			// Continues only when the data source targets the expected system and its RepairOrders
			// implements IRepairOrdersDataSource2. Either failure produces the same message.
			if (TryGetRODataSource2(dataSource, expectedTargetSystem, out var roDataSource2))
			{
				var repairOrders = await roDataSource2
					.GetMatchingRepairOrdersAsync(principalType, principalIdentifier, cancellationToken)
					.ConfigureAwait(false);

				// Orders are pushed with one request each, in the order returned, each awaited
				// before the next.
				foreach (var ro in repairOrders)
				{
					var ros = await roDataSource2
						.GetRepairOrderStatusAsync(ro, cancellationToken)
						.ConfigureAwait(false);

					if (ros != null)
					{
						await TryPushRepairOrderAsync(
							dalrevoWebService, dalrevoCompanyKey,
							ro, ros.Description, ros.ListGroupKey,
							progress, cancellationToken)
							.ConfigureAwait(false);
					}
				}
			}
			else
			{
				progress?.Report($"Current IDataSource ({dataSource.GetType().FullName}) does not implement IRepairOrdersDataSource2. Skipping.");
			}
		}

		/// <summary>
		/// Both the target-system match and the interface test must pass. NotNullWhen(true) lets
		/// callers use roDataSource2 without a null check after a true result.
		/// </summary>
		private static bool TryGetRODataSource2(
			IDataSource dataSource,
			TargetSystem expectedTargetSystem,
			[System.Diagnostics.CodeAnalysis.NotNullWhen(true)]
			out IRepairOrdersDataSource2? roDataSource2)
		{
			var actualTargetSystem = dataSource.TargetSystem;

			if (actualTargetSystem == expectedTargetSystem)
			{
				if (dataSource.RepairOrders is IRepairOrdersDataSource2 x)
				{
					roDataSource2 = x;
					return true;
				}
			}

			roDataSource2 = null;
			return false;
		}

		/// <summary>
		/// Pushes a batch under one status, with isService set to true for every push from
		/// this job.
		/// </summary>
		private static async Task TryPushRepairOrdersAsync(
			IDalrevoDviWebServiceClient dalrevoWebService,
			string dalrevoCompanyKey,
			IReadOnlyList<RepairOrder> repairOrders,
			RepairOrderStatus status,
			IProgress<string>? progress,
			CancellationToken cancellationToken)
		{
			// The filter swallows only cancellations the caller did not request, which are treated
			// as HTTP timeouts. The batch is reported and dropped, and the caller moves on to the
			// next group or status. A cancellation through cancellationToken propagates and stops
			// the whole job.
			try
			{
				await dalrevoWebService
					.PushRepairOrdersAsync(
						dalrevoCompanyKey: dalrevoCompanyKey,
						statusFilterText: status.Description,
						repairOrders: repairOrders,
						isService: true,
						listGroupKey: status.ListGroupKey,
						cancellationToken: cancellationToken)
					.ConfigureAwait(false);
			}
			catch (OperationCanceledException ex) when (cancellationToken.IsCancellationRequested == false) // HTTP request timeout.
			{
				progress?.ReportFmt("Status[{0}] Caught OperationCanceledException (likely HTTP request timeout).\r\n\r\n" + ex.WriteTo());
			}
		}

		private static async Task TryPushRepairOrderAsync(
			IDalrevoDviWebServiceClient dalrevoWebService,
			string dalrevoCompanyKey,
			RepairOrder repairOrder,
			string status,
			string listGroupKey,
			IProgress<string>? progress,
			CancellationToken cancellationToken)
		{
			// Timeout handling matches the batch push. The completion message is reported only
			// when the push returns without throwing.
			try
			{
				await dalrevoWebService
					.PushRepairOrderAsync(
						dalrevoCompanyKey: dalrevoCompanyKey,
						statusFilterText: status,
						repairOrder: repairOrder,
						isService: true,
						listGroupKey: listGroupKey,
						cancellationToken: cancellationToken)
					.ConfigureAwait(false);

				progress?.ReportFmt("PushRepairOrderAsync completed.");
			}
			catch (OperationCanceledException ex) when (cancellationToken.IsCancellationRequested == false) // HTTP request timeout.
			{
				progress?.ReportFmt("WorkOrderId {0} Caught OperationCanceledException (likely HTTP request timeout).\r\n\r\n" + ex.WriteTo());
			}
		}
	}
}
