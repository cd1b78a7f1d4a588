/*
 * Fetches pending work-order, customer and vehicle notes from the Welnerex web service, writes
 * each one to the Welnerex data source, and posts all resulting receipts back in one request.
 * Work-order notes are written first, then customer notes, then vehicle notes, each awaited before
 * the next starts. When HasAny is false, nothing is written and nothing is posted.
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
    public static class WelnerexNotesUpdateJob {
        public static async Task CheckForAndUpdateNotesAsync(IWelnerexDataSource welnerexDataSource, ConfiguredWelnerexSvcClient welnerexClient,
                                                           IProgress<string> progress, CancellationToken cancellationToken) {
            if (welnerexDataSource == null) throw new ArgumentNullException(nameof(welnerexDataSource));
            if (welnerexClient == null) throw new ArgumentNullException(nameof(welnerexClient));
            progress?.Report("Starting CheckForAndUpdateNotesAsync...");

            // fetch from webservice
            var notes = await welnerexClient.GetPendingNotesAsync(cancellationToken).ConfigureAwait(false);
            progress?.ReportFmt("Got {0:N0} new WorkOrder Notes, {1:N0} new Customer Notes, and {2:N0} Vehicle Notes.",
                                notes.WorkOrderNotes.Count, notes.CustomerNotes.Count, notes.VehicleNotes.Count);

            // apply new updates
            if (notes.HasAny) {
                var woReceipts = new List<WelnerexWorkOrderNote_ReceiptDto>();
                var cuReceipts = new List<WelnerexCustomerNote_ReceiptDto>();
                var veReceipts = new List<WelnerexVehicleNote_ReceiptDto>();
                // Running total of receipts across all three kinds, used only in the final log
                // line. For example, 2 work-order notes, 0 customer notes and 3 vehicle notes give
                // 5.
                int count = 0;

                // If any note update throws, the job ends there and no receipts are posted,
                // including for notes already written.
                foreach (var wo in notes.WorkOrderNotes) {
                    var receipt = await welnerexDataSource.UpdateWorkOrderNoteAsync(wo, cancellationToken).ConfigureAwait(false);
                    woReceipts.Add(receipt);
                    count++;
                }
                foreach (var cu in notes.CustomerNotes) {
                    var receipt = await welnerexDataSource.UpdateCustomerNoteAsync(cu, cancellationToken).ConfigureAwait(false);
                    cuReceipts.Add(receipt);
                    count++;
                }
                foreach (var ve in notes.VehicleNotes) {
                    var receipt = await welnerexDataSource.UpdateVehicleNoteAsync(ve, cancellationToken).ConfigureAwait(false);
                    veReceipts.Add(receipt);
                    count++;
                }

                // post update receipts
                var allReceiptsDto = new WelnerexNotesList_ReceiptsDto(DateTimeOffset.Now, woReceipts, cuReceipts, veReceipts);
                await welnerexClient.PostNotesReceiptsAsync(allReceiptsDto, cancellationToken).ConfigureAwait(false);
                progress?.ReportFmt("POSTed {0:N0} receipts to Web Service.", count);
            }
        }
    }
}
