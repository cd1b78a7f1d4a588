/*
 * Pulls pending entity updates from the Welnerex web service and applies them to the Welnerex data
 * source: all work-order updates first, then all vehicle updates, one at a time. It then posts one
 * receipt per applied update back to the service in a single request. A generic helper applies
 * each list through a supplied delegate and collects the receipts in input order. The receipts
 * request is sent even when both lists are empty.
 */
using VelsaVel.Data;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Services.Welnerex;
using Dalrevo.Welnerex.Dtos;
using VelsaVel.Services.Reporting;

namespace VelsaVel.Service.Jobs {
    public static class WelnerexEntitiesUpdateJob {
        public static async Task CheckForAndApplyPendingEntityUpdatesAsync(IWelnerexDataSource welnerexDataSource, ConfiguredWelnerexSvcClient welnerexClient,
                                                                         IProgress<string> progress, CancellationToken cancellationToken) {
            if (welnerexDataSource == null) throw new ArgumentNullException(nameof(welnerexDataSource));
            if (welnerexClient == null) throw new ArgumentNullException(nameof(welnerexClient));
            progress?.Report("Starting CheckForAndApplyPendingEntityUpdatesAsync...");

            // fetch from webservice
            var pendingUpdates = await welnerexClient.GetPendingEntityUpdatesAsync(cancellationToken).ConfigureAwait(false);
            progress?.ReportFmt("Got {0:N0} new Entity Updates ({1:N0} WorkOrder, {2:N0} Vehicle).",
                                pendingUpdates.TotalCount, pendingUpdates.WorkOrderUpdates.Count, pendingUpdates.VehicleUpdates.Count);

            // apply new updates
            var woReceipts = await DoThingIfAnyAsync(welnerexDataSource, pendingUpdates.WorkOrderUpdates,
                                                     (ds, wo, ct) => ds.UpdateWorkOrderAsync(wo, ct), cancellationToken).ConfigureAwait(false);
            var veReceipts = await DoThingIfAnyAsync(welnerexDataSource, pendingUpdates.VehicleUpdates,
                                                     (ds, ve, ct) => ds.UpdateVehicleAsync(ve, ct), cancellationToken).ConfigureAwait(false);

            // post update receipts
            var allReceiptsDto = new WelnerexEntityUpdates_ReceiptsDto(woReceipts, veReceipts);
            // The receipts DTO always holds both lists, and either may be an empty array.
            await welnerexClient.PostWorkOrderStatusUpdateReceiptsAsync(allReceiptsDto, cancellationToken).ConfigureAwait(false);
            progress?.ReportFmt("POSTed {0:N0} receipts to Web Service.", allReceiptsDto.TotalCount);
        }

        /// <summary>
        /// Awaits each item before starting the next, so items reach the data source strictly in
        /// list order. A null or empty list yields an empty array. For example, 3 pending work
        /// orders give a 3-element receipt list, and a null vehicle list gives an empty one.
        /// </summary>
        private static async Task<IReadOnlyList<TReceiptDto>> DoThingIfAnyAsync<TItemDto, TReceiptDto>(IWelnerexDataSource dataSource, IReadOnlyList<TItemDto>? pendingUpdates,
                                                                                                    Func<IWelnerexDataSource, TItemDto, CancellationToken, Task<TReceiptDto>> applyItemAsync, CancellationToken cancellationToken) {
            if (pendingUpdates == null) return Array.Empty<TReceiptDto>();
            if (pendingUpdates.Count > 0) {
                var receipts = new List<TReceiptDto>(capacity: pendingUpdates.Count);
                foreach (var item in pendingUpdates) {
                    var receipt = await applyItemAsync(dataSource, item, cancellationToken).ConfigureAwait(false);
                    receipts.Add(receipt);
                }
                return receipts;
            } else {
                return Array.Empty<TReceiptDto>();
            }
        }
    }
}
