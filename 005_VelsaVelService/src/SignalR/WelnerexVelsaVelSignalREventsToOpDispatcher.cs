/*
 * Turns SignalR hub callbacks into work for the Welnerex path. Connection results are logged,
 * pings become ping-pong meta ops on the meta loop, and pending-data and resend notifications
 * enqueue shared singleton ops on the main loop. Item-fetch callbacks do nothing.
 */
using System;

using Meldanor.Utility;

using VelsaVel.Service.Ops;
using VelsaVel.Services.Reporting;

using Dalrevo.Welnerex.SignalR;

namespace VelsaVel.Service.SignalR
{
    /// <summary>
    /// Welnerex counterpart of the legacy dispatcher: pending-data and resend requests become Welnerex ops,
    /// and the Protractor and ShopMonkey item callbacks are ignored.
    /// </summary>
    public sealed class WelnerexVelsaVelSignalREventsToOpDispatcher : IVelsaVelHubClient
    {
        /// <summary>
        /// Receives the pending-data check and work-order push ops.
        /// </summary>
        private readonly OpLoop<WelnerexOp> mainOpLoop;
        private readonly OpLoop<MetaOp> metaOpLoop;
        private readonly IReportingService reporting;

        public WelnerexVelsaVelSignalREventsToOpDispatcher(
            OpLoop<WelnerexOp> mainOpLoop,
            OpLoop<MetaOp> metaOpLoop,
            IReportingService reporting
        )
        {
            this.mainOpLoop = mainOpLoop ?? throw new ArgumentNullException(nameof(mainOpLoop));
            this.metaOpLoop = metaOpLoop ?? throw new ArgumentNullException(nameof(metaOpLoop));
            this.reporting = reporting ?? throw new ArgumentNullException(nameof(reporting));
        }

        /// <summary>
        /// Same connection logging as the legacy dispatcher.
        /// </summary>
        void IVelsaVelHubClient.DidConnectOK(int shopId, int? shopDbId)
        {
            if (shopDbId != null)
            {
                reporting.LogEvent($"DidConnectOK( shopId: {shopId}, shopDbId: {shopDbId} )");
            }
            else
            {
                reporting.LogNonfatal($"DidConnectOK( shopId: {shopId}, shopDbId: {shopDbId} ), but no ShopDb was matched. Two-way functionality will be unavailable");
            }

        }

        void IVelsaVelHubClient.DidNotConnectOK(string reason)
        {
            reporting.LogNonfatal($"DidNotConnectOK( reason: \"{reason}\" )");
        }

        void IVelsaVelHubClient.Ping(long token)
        {
            reporting.LogEvent($"Ping( token: \"{token}\" )");
            var pingPongMetaOp = new SignalRPingPongMetaOp(token);
            // Ping replies go to the meta loop rather than the main loop.
            metaOpLoop.TryEnqueue(pingPongMetaOp, reporting);
        }

        void IVelsaVelHubClient.NotifyNewPendingData(long asOfUnixTimeMS)
        {
            // asOfUnixTimeMS is logged both raw and formatted as a date, and it is used nowhere
            // else.
            reporting.LogEvent("NotifyNewPendingData( asOfUnixTimeMS: {0} ({1:yyyy-MM-dd HH:mm:ss.fff}) )".FmtInv(asOfUnixTimeMS, DateTime2.FromUnixTimeMilliseconds(asOfUnixTimeMS)));

            // The op carries no timestamp, so every notification queues the same singleton check.
            var pendingDataOp = PendingDataCheckWelnerexOp.Instance;
            mainOpLoop.TryEnqueue(pendingDataOp, reporting);
        }

        void IVelsaVelHubClient.RequestResend()
        {
            reporting.LogEvent($"RequestResend()");
            // A resend queues the shared op that pushes work orders.
            mainOpLoop.TryEnqueue(PushWorkOrdersWelnerexOp.Instance, reporting);
        }

        /// <summary>
        /// Item-level requests are not handled on the Welnerex path; full pushes come through
        /// RequestResend.
        /// </summary>
        void IVelsaVelHubClient.NotifyProtractorClientOfItemToGet(string protractorConnectionId, string itemType, string itemId)
        {
            // No-op here at least for now
        }

        /// <summary>
        /// Ignored on this path; none of the arguments are used.
        /// </summary>
        void IVelsaVelHubClient.NotifyShopMonkeyClientOfItemToGet(string dalrevoCompanyKey, string itemType, string itemId)
        {
        }
    }
}
