/*
 * Runs the Welnerex data source's shop database setup step once, reporting progress before it
 * starts and after it finishes. Both data sources must be non-null. If setup throws, the
 * completion line is not reported.
 */
using VelsaVel.Data;
using System;
using System.Threading;
using System.Threading.Tasks;
using PDS = VelsaVel.Services.Reporting.ProgressExtensions;

namespace VelsaVel.Service.Jobs {
    public static class WelnerexRunSetupShopDbJob {
        public static async Task RunScriptAsync(IDataSource dataSource, IWelnerexDataSource welnerexDataSource,
                                              IProgress<string> progress, CancellationToken cancellationToken) {
            if (dataSource == null) throw new ArgumentNullException(nameof(dataSource));
            if (welnerexDataSource == null) throw new ArgumentNullException(nameof(welnerexDataSource));
            progress?.Report("Now running SetUpShopDbAsync...");

            await welnerexDataSource.SetUpShopDbAsync(cancellationToken).ConfigureAwait(false);

            progress?.Report("SetUpShopDbAsync completed.");
        }
    }
}
