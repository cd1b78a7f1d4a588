/*
 * Fetches the labor-operation graph from the Welnerex data source and posts it unchanged to the
 * Welnerex web service. One stopwatch spans both calls: the value returned by Restart2 after the
 * fetch is reported as the fetch time, and the value from Stop2 after the POST as the post time,
 * each with the category and operation counts.
 */
using VelsaVel.Data;
using Sfcd.Utility;
using System;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Services.Welnerex;
using VelsaVel.Services.Reporting;

namespace VelsaVel.Service.Jobs {
    public static class LaborOpsGraphPushJob {

        public static async Task PushLaborOpsGraphAsync(IWelnerexDataSource welnerexDataSource, ConfiguredWelnerexSvcClient welnerexClient, IProgress<string> progress, CancellationToken cancellationToken) {
            if (welnerexDataSource == null) throw new ArgumentNullException(nameof(welnerexDataSource));
            if (welnerexClient == null) throw new ArgumentNullException(nameof(welnerexClient));
            var sw = System.Diagnostics.Stopwatch.StartNew();

            var laborOpGraph = await welnerexDataSource.GetLaborOpsGraphAsync(progress, cancellationToken).ConfigureAwait(false);
            var swGet = sw.Restart2();
            progress?.ReportFmt("Took {0:N0}ms to get {1:N0} LaborOp Categories and {2:N0} LaborOps.",
                                swGet.TotalMilliseconds, laborOpGraph.LaborCategories.Count, laborOpGraph.LaborOps.Count);
            // The POST starts only after the fetch completes; if either call throws, the exception
            // reaches the caller and the later progress line is not reported.
            await welnerexClient.PostLaborOpsGraphAsync(laborOpGraph, cancellationToken).ConfigureAwait(false);
            var swPost = sw.Stop2();
            progress?.ReportFmt("Took {0:N0}ms to POST {1:N0} LaborOp Categories and {2:N0} LaborOps.",
                                swPost.TotalMilliseconds, laborOpGraph.LaborCategories.Count, laborOpGraph.LaborOps.Count);
        }
    }
}
