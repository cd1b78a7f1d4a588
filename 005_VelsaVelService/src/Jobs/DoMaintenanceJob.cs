/*
 * Runs one maintenance pass for a Welnerex data source: it first awaits the shop DbContext,
 * passing the progress reporter, then awaits the data source's own maintenance. Progress may be
 * null.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using VelsaVel.Data;
using VelsaVel.Services.Reporting;

namespace VelsaVel.Service.Jobs
{
    /// <summary>
    /// Maintenance runs only for Welnerex data sources.
    /// </summary>
    public static class DoMaintenanceJob
    {
        public static async Task DoMaintenanceAsync(
            IWelnerexDataSource welnerexDataSource,
            IProgress<string> progress,
            CancellationToken cancellationToken)
        {
            if (welnerexDataSource == null) { throw new ArgumentNullException(nameof(welnerexDataSource)); }

            progress?.Report("Starting DoMaintenanceAsync...");
            // Only the completion of this call is awaited; its result is discarded.
            await welnerexDataSource.GetShopDbContextAsync(progress, cancellationToken).ConfigureAwait(false);

            await welnerexDataSource.DoMaintenanceAsync(cancellationToken).ConfigureAwait(false);

            progress?.ReportFmt("Completed DoMaintenanceAsync.");
        }
    }
}
