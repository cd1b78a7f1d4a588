/*
 * Turns SignalR hub callbacks into queued ops. Ping goes to the meta loop, while data
 * notifications, resend requests and item requests go to the shop-database loop. Each callback
 * logs its arguments first. An enqueue that TryEnqueue refuses is logged as nonfatal rather than
 * thrown back to the hub client.
 */
using System;
using System.Threading.Channels;
using VelsaVel.Model;
using VelsaVel.Services.Welnerex;
using VelsaVel.Services.Reporting;
using Dalrevo.Welnerex.SignalR;
using Sfcd.Utility;

namespace VelsaVel.Service
{
    public sealed class VelsaVelSignalREventsToOpDispatcher : IVelsaVelHubClient
    {
        /// <summary>
        /// Both loops are set once in the constructor and shared with VelsaVelLoop, which runs
        /// them.
        /// </summary>
        private readonly OpLoop<WelnerexShopDbOp> shopDbOpLoop;
        private readonly OpLoop<WelnerexMetaOp> metaOpLoop;
        private readonly IReportingService reporting;

        public VelsaVelSignalREventsToOpDispatcher(OpLoop<WelnerexShopDbOp> shopDbOpLoop, OpLoop<WelnerexMetaOp> metaOpLoop, IReportingService reporting)
        {
            this.shopDbOpLoop = shopDbOpLoop ?? throw new ArgumentNullException(nameof(shopDbOpLoop));
            this.metaOpLoop = metaOpLoop ?? throw new ArgumentNullException(nameof(metaOpLoop));
            this.reporting = reporting ?? throw new ArgumentNullException(nameof(reporting));
        }

        #region IVelsaVelHubClient Impl

        /// <summary>
        /// A connection with no matched shop database is logged as nonfatal, since two-way features
        /// are then unavailable.
        /// </summary>
        void IVelsaVelHubClient.DidConnectOK(int shopId, int? shopDbId)
        {
            if (shopDbId.HasValue)
            {
                reporting.LogEvent( "DidConnectOK( shopId: {0}, shopDbId: {1} )".FmtInv(shopId, shopDbId) );
            }
            else
            {
                reporting.LogNonfatal("DidConnectOK( shopId: {0}, shopDbId: {1} ), but no ShopDb was matched. Two-way functionality will be unavailable".FmtInv(shopId, shopDbId));
            }
        }

        void IVelsaVelHubClient.DidNotConnectOK(string reason)
        {
            reporting.LogNonfatal("DidNotConnectOK( reason: \"{0}\" )".FmtInv(reason));
        }

        void IVelsaVelHubClient.Ping(long token)
        {
            reporting.LogEvent("Ping( token: \"{0}\" )".FmtInv(token));
            // The token travels with the op. Unlike the other callbacks, a refused enqueue here is
            // not logged.
            metaOpLoop.TryEnqueue(new PingPongWelnerexSignalROp(token));
        }

        void IVelsaVelHubClient.NotifyNewPendingData(long asOfUnixTimeMS)
        {
            // The timestamp is only logged; the op queued is the shared pending-data check with no
            // time attached.
            reporting.LogEvent("NotifyNewPendingData( asOfUnixTimeMS: {0} ({1:yyyy-MM-dd HH:mm:ss.fff}) )".FmtInv(asOfUnixTimeMS, DateTime2.FromUnixTimeMilliseconds(asOfUnixTimeMS)));
            if (!shopDbOpLoop.TryEnqueue(PendingDataCheckWelnerexShopDbOp.Instance))
            {
                reporting.LogNonfatal("Failed to enque PendingDataCheckWelnerexShopDbOp.");
            }
        }

        /// <summary>
        /// Queues the context, labor-ops graph and full repair-order pushes, and tries each enqueue
        /// even when an earlier one is refused.
        /// </summary>
        void IVelsaVelHubClient.RequestResend()
        {
            reporting.LogEvent("RequestResend()");
            if (!shopDbOpLoop.TryEnqueue( PushShopDbContextWelnerexShopDbOp.Instance))
            {
                reporting.LogNonfatal("Failed to enque PushShopDbContextWelnerexShopDbOp.");
            }
            if (!shopDbOpLoop.TryEnqueue(PushLaborOpsGraphWelnerexShopDbOp.Instance))
            {
                reporting.LogNonfatal("Failed to enque PushLaborOpsGraphWelnerexShopDbOp.");
            }
            
            if (!shopDbOpLoop.TryEnqueue(PushRepairOrdersWelnerexShopDbOp.Instance))
            {
                reporting.LogNonfatal("Failed to enque PushRepairOrdersWelnerexShopDbOp.");
            }
        }

        /// <summary>
        /// The connection id is only logged. Item types match case-insensitively: WorkOrder queues
        /// a push of that single order, Contact and ServiceItem queue the full repair-order push,
        /// and anything else is logged as unknown.
        /// </summary>
        void IVelsaVelHubClient.NotifyProtractorClientOfItemToGet(string protractorConnectionId, string itemType, string itemId)
        {
            reporting.LogEvent("NotifyProtractorClientOfItemToGet(protractorConnectionId: {0}, itemType: {1}, itemId: {2})".FmtInv(protractorConnectionId, itemType, itemId));
            if (StringExtensions.EqualsIns(itemType, "WorkOrder") )
            {
                // Each work-order request gets its own op instance carrying the id parsed from
                // itemId.
                var pushRepairOrderWelnerexShopDbOp = new PushRepairOrderWelnerexShopDbOp(DalrevoIdentifier.FromText(itemId, allowNull: false));
                if (!shopDbOpLoop.TryEnqueue(pushRepairOrderWelnerexShopDbOp))
                {
                    reporting.LogNonfatal("Failed to enque PushRepairOrderWelnerexShopDbOp.");
                }
            }
            else if (StringExtensions.EqualsIns(itemType, "Contact") || StringExtensions.EqualsIns(itemType, "ServiceItem") )
            {
                if (!shopDbOpLoop.TryEnqueue(PushRepairOrdersWelnerexShopDbOp.Instance))
                {
                    reporting.LogNonfatal("Failed to enque PushRepairOrdersWelnerexShopDbOp.");
                }
            }
            else
            {
                reporting.LogNonfatal("NotifyProtractorClientOfItemToGet: unknown item type {0}.".FmtInv(itemType));
            }
        }

        /// <summary>
        /// Same routing under other type names: order pushes the single order and customer the full
        /// repair-order push, while the company key is only logged.
        /// </summary>
        void IVelsaVelHubClient.NotifyShopMonkeyClientOfItemToGet(string dalrevoCompanyKey, string itemType, string itemId)
        {
            string logMsg = nameof(IVelsaVelHubClient.NotifyShopMonkeyClientOfItemToGet) + "(itemId: {0}, itemType: {1}, dalrevoCompanyKey: {2})".FmtInv(itemId, itemType, dalrevoCompanyKey);
            reporting.LogEvent(logMsg);

            if (StringExtensions.EqualsIns(itemType, "order") )
            {
                var pushRepairOrderWelnerexShopDbOp = new PushRepairOrderWelnerexShopDbOp(DalrevoIdentifier.FromText(itemId, allowNull: false));
                if (!shopDbOpLoop.TryEnqueue(pushRepairOrderWelnerexShopDbOp))
                {
                    reporting.LogNonfatal("Failed to enque PushRepairOrderWelnerexShopDbOp.");
                }
            }
            else if (StringExtensions.EqualsIns(itemType, "customer") )
            {
                if (!shopDbOpLoop.TryEnqueue(PushRepairOrdersWelnerexShopDbOp.Instance))
                {
                    reporting.LogNonfatal("Failed to enque PushRepairOrdersWelnerexShopDbOp.");
                }
            }
            else
            {
                reporting.LogNonfatal("NotifyShopMonkeyClientOfItemToGet: unknown item type {0}.".FmtInv(itemType));
            }
        }

        #endregion


    }
}
