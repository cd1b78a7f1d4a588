/*
 * Fetches pending labor items from the Welnerex web service, inserts each into the Welnerex data
 * source, and posts the collected receipts back in one request. When the service returns no items,
 * nothing is inserted and no receipts request is sent.
 */
using VelsaVel.Data;
using Sfcd.Utility;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Services.Welnerex;
using Dalrevo.Welnerex.Dtos;
using VelsaVel.Services.Reporting;

namespace VelsaVel.Service.Jobs {
    public static class WelnerexLaborItemsUpsertJob {

        public static async Task CheckForAndUpsertLaborItemsAsync(IWelnerexDataSource welnerexDataSource, ConfiguredWelnerexSvcClient welnerexClient,
                                                                IProgress<string> progress, CancellationToken cancellationToken) {
            if (welnerexDataSource == null) throw new ArgumentNullException(nameof(welnerexDataSource));
            if (welnerexClient == null) throw new ArgumentNullException(nameof(welnerexClient));
            progress?.Report("Starting CheckForAndUpsertLaborItemsAsync...");

            var laborResponse = await welnerexClient.GetPendingLaborItemsAsync(cancellationToken).ConfigureAwait(false);
            progress?.ReportFmt("Got {0:N0} new LaborItems.", laborResponse.LaborItems.Count);

            if (laborResponse.LaborItems.Count > 0) {
                var laborResults = new List<WelnerexLaborItem_ReceiptDto>();
                // Items are inserted one after another in response order. If an insert throws, the
                // job ends before any receipts are posted, even for items already inserted.
                foreach (var item in laborResponse.LaborItems) {
                    var resultDto = await welnerexDataSource.AddNewLaborItemAsync(item, cancellationToken).ConfigureAwait(false);
                    laborResults.Add(resultDto);
                }
                progress?.ReportFmt("Completed inserting {0:N0} new LaborItems.", laborResults.Count);

                // The request holds one receipt per inserted item, in insertion order.
                var receiptsDto = new WelnerexLaborItemsList_ReceiptsDto(laborResults);
                await welnerexClient.PostLaborItemsReceiptsAsync(receiptsDto, cancellationToken).ConfigureAwait(false);
                progress?.ReportFmt("POSTed receipts to Web Service.");
            }
        }
    }
}
