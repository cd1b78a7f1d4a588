/*
 * Reads the shop database context from the Welnerex data source and posts it unchanged to the
 * Welnerex web service. User and work-order status counts are logged when the context carries
 * FromROWriter data. Both the read and the post are awaited in order, and either one throwing ends
 * the job.
 */
using VelsaVel.Data;
using System;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Services.Welnerex;
using Dalrevo.Welnerex.Dtos;
using VelsaVel.Services.Reporting;

namespace VelsaVel.Service.Jobs {
    public static class WelnerexShopDbContextPushJob {
        public static async Task GetAndPushShopDbContextAsync(IDataSource dataSource, IWelnerexDataSource welnerexDataSource,
                                                              ConfiguredWelnerexSvcClient welnerexClient, IProgress<string> progress, CancellationToken cancellationToken) {
            if (dataSource == null) throw new ArgumentNullException(nameof(dataSource));
            if (welnerexDataSource == null) throw new ArgumentNullException(nameof(welnerexDataSource));
            if (welnerexClient == null) throw new ArgumentNullException(nameof(welnerexClient));

            progress?.Report("Starting GetAndPushShopDbContextAsync...");

            var shopDbContextDto = await welnerexDataSource.GetShopDbContextAsync(progress, cancellationToken).ConfigureAwait(false);
            // Without FromROWriter, only a plain line is logged. Users or WorkOrderStatus may also
            // be null, which leaves the matching count argument null.
            if (shopDbContextDto.FromROWriter != null) {
                int? userCount = shopDbContextDto.FromROWriter.Users?.Count;
                int? wosCount = shopDbContextDto.FromROWriter.WorkOrderStatus?.Count;
                progress?.ReportFmt("Got shopDbContextDto with {0:N0} Users and {1:N0} WO Status rows.", userCount, wosCount);
            } else {
                progress?.Report("Got shopDbContextDto.");
            }

            // The context is posted whether or not FromROWriter is present.
            await welnerexClient.PostShopDbContextAsync(shopDbContextDto, cancellationToken).ConfigureAwait(false);
            progress?.ReportFmt("POSTed to Web Service.");
        }
    }
}
