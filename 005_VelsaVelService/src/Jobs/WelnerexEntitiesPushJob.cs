/*
 * Reads the active work-order graph from the Welnerex data source and uploads it to the Welnerex
 * web service. When the shared WelnerexDataSourceState reports that the graph differs from the
 * previous one, the job sends the work orders, customers and vehicles. Otherwise it sends only an
 * identical-data request carrying the latest and previous QPC tokens, and falls back to the full
 * upload when that request is not accepted. The public entry point validates its arguments, times
 * the run and delegates to the private implementation.
 */
using VelsaVel.Data;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Services.Welnerex;
using Dalrevo.Welnerex.Dtos;
using VelsaVel.Services.Reporting;
using Sfcd.Utility;

namespace VelsaVel.Service.Jobs {
    public static class WelnerexEntitiesPushJob {

        /// <summary>
        /// Indent placed before progress lines written during a run's inner steps.
        /// </summary>
        private const string LOG_INDENT = "    ";

        #region -- GetAndPush_ActiveWorkOrders_Async --

        /// <summary>
        /// Throws ArgumentNullException before any work when a required argument is null; progress
        /// may be null because every report uses the null-conditional operator.
        /// </summary>
        public static async Task GetAndPush_ActiveWorkOrders_Async(IDataSource dataSource, IWelnerexDataSource welnerexDataSource,
                                                                 ConfiguredWelnerexSvcClient welnerexClient,
                                                                 WelnerexDataSourceState state, IProgress<string> progress, CancellationToken cancellationToken) {
            if (dataSource == null) throw new ArgumentNullException(nameof(dataSource));
            if (welnerexDataSource == null) throw new ArgumentNullException(nameof(welnerexDataSource));
            if (welnerexClient == null) throw new ArgumentNullException(nameof(welnerexClient));
            if (state == null) throw new ArgumentNullException(nameof(state));
            progress?.Report("Starting GetAndPush_ActiveWorkOrders_Async...");
            var sw = System.Diagnostics.Stopwatch.StartNew();

            // An OperationCanceledException is caught only when the caller's token was not
            // cancelled. A cancellation the caller requested still propagates, while one raised
            // elsewhere ends the run with its details in the progress log. All other exceptions
            // propagate, and the total-time line is reported only on success.
            try {
                await GetAndPush_ActiveWorkOrders_Impl_Async(welnerexDataSource, welnerexClient, state, progress, cancellationToken).ConfigureAwait(false);
                sw.Stop();
                progress?.ReportFmt("GetAndPush_ActiveWorkOrders_Impl_Async took {0:N0}ms total time.".FmtInv(sw.ElapsedMilliseconds));
            } catch (OperationCanceledException exCanceled) when (!cancellationToken.IsCancellationRequested) {
                progress?.ReportFmt(LOG_INDENT + "Caught OperationCanceledException (likely HTTP request timeout).\r\n\r\n" + exCanceled.WriteTo());
            }
        }

        private static async Task GetAndPush_ActiveWorkOrders_Impl_Async(IWelnerexDataSource welnerexDataSource, ConfiguredWelnerexSvcClient welnerexClient,
                                                                        WelnerexDataSourceState state, IProgress<string> progress, CancellationToken cancellationToken) {
            var latestGraph = await welnerexDataSource.GetActiveWorkOrdersAsync(state, progress, cancellationToken).ConfigureAwait(false);
            // Keys are listed only for small graphs. With 99 work orders every key is logged,
            // sorted by OrderNumber; at 100 or more only the counts are reported.
            if (latestGraph.WorkOrders.Count < 100) {
                string workOrderPks = latestGraph.WorkOrders.OrderBy(ro => ro.OrderNumber).Select(GetPrimaryKeyAndWorkOrderNumberForLog).StringJoin(", ");
                progress?.Report(("Got latestGraph ({0:N0} Entities: {1:N0} WorkOrders, " +
                         "{2:N0} Customers, {3:N0} Vehicles; WorkOrder PKs: {4}).").FmtInv(latestGraph.CountAll, latestGraph.WorkOrders.Count, latestGraph.Customers.Count, latestGraph.Vehicles.Count, workOrderPks));
            } else {
                progress?.Report(("Got latestGraph ({0:N0} Entities: {1:N0} WorkOrders, " +
                         "{2:N0} Customers, {3:N0} Vehicles).").FmtInv(latestGraph.CountAll, latestGraph.WorkOrders.Count, latestGraph.Customers.Count, latestGraph.Vehicles.Count));
            }

            // If the data has changed, send over an upload request with the changes.
            // If the data has not changed, send over an upload request with only the QPC.
            if (state.IsWorkOrdersGraphNewerAndDifferentComparedToPrevious(latestGraph, out long? prevQpc)) {
                progress?.Report(LOG_INDENT + "Determined that latestGraph is different compared to the previous graph.");
                // The full upload carries the current time, the latest QPC token, the work orders,
                // an empty second work-order list, the customers and the vehicles.
                var upDto = new WelnerexEntities_UpDto(DateTimeOffset.Now, latestGraph.QpcToken,
                                                   latestGraph.WorkOrders, Array.Empty<WelnerexWorkOrder_UpDto>(), latestGraph.Customers, latestGraph.Vehicles);
                await welnerexClient.PostEntitiesAsync(upDto, cancellationToken).ConfigureAwait(false);
                progress?.ReportFmt((LOG_INDENT + "Uploaded {0:N0} expanded WorkOrder tuples").FmtInv(latestGraph.CountAll));
            } else {
                progress?.Report((LOG_INDENT + "Determined that latestGraph is identical compared to the previous graph (Prev QPC: {0:d}).").FmtInv(prevQpc!.Value));
                // This request carries no entities, only the current time, the latest QPC token
                // and the previous QPC token.
                var uploadDataNull = new WelnerexEntitiesIdentical_UpDto(DateTimeOffset.Now, latestGraph.QpcToken, prevQpc.Value);
                var identicalResponse = await welnerexClient.PostEntitiesAsync(uploadDataNull, cancellationToken).ConfigureAwait(false);
                progress?.ReportFmt((LOG_INDENT + "Uploaded identical-data request. Response: {0}.").FmtInv(identicalResponse));

                // Any response other than Accepted leads to the full upload below, not only an
                // explicit rejection. A rejection therefore costs two requests in this run.
                if (identicalResponse == WelnerexEntitiesIdenticalResponse.Accepted) {
                    progress?.ReportFmt((LOG_INDENT + "Uploaded {0:N0} expanded WorkOrder tuples").FmtInv(latestGraph.CountAll));
                } else {
                    // The data was rejected because it is no longer identical. Upload the data then.
                    progress?.ReportFmt(LOG_INDENT + "Uploaded identical-data request, which the web-service rejected. Will now upload latest data.");
                    // This is the same payload as the changed-graph branch and is built from the
                    // graph already read, so the data source is not queried again.
                    var upDto = new WelnerexEntities_UpDto(DateTimeOffset.Now, latestGraph.QpcToken,
                                                       latestGraph.WorkOrders, Array.Empty<WelnerexWorkOrder_UpDto>(), latestGraph.Customers, latestGraph.Vehicles);
                    await welnerexClient.PostEntitiesAsync(upDto, cancellationToken).ConfigureAwait(false);
                    progress?.ReportFmt((LOG_INDENT + "Uploaded {0:N0} expanded WorkOrder tuples").FmtInv(latestGraph.CountAll));
                }
            }
        }

        #endregion -- GetAndPush_ActiveWorkOrders_Async --

        #region -- Private Helpers --

        /// <summary>
        /// Formats a work order for the log. With FromROWriter present, the result holds its CSGuid
        /// and the OrderNumber in the CSGUID and RO_NO form; otherwise it is the bare OrderNumber.
        /// </summary>
        private static string GetPrimaryKeyAndWorkOrderNumberForLog(WelnerexWorkOrder_UpDto wo)
            => wo.FromROWriter != null ? "CSGUID: \"{0}\", RO_NO: \"{1}\"".FmtInv(wo.FromROWriter.CSGuid, wo.OrderNumber) : wo.OrderNumber;

        #endregion -- Private Helpers --
    }
}
