/*
 * Turns SignalR hub callbacks into work for the legacy path. Connection results are only logged,
 * pings become meta ops on the meta loop, and resend and item-fetch notifications become
 * repair-order push ops on the main loop. Handlers only enqueue and return, without waiting for
 * the ops to run.
 */
using System;

using Meldanor.Utility;

using VelsaVel.Model;
using VelsaVel.Service.Ops;
using VelsaVel.Services.Reporting;

using Dalrevo.Welnerex.SignalR;

namespace VelsaVel.Service
{
    /// <summary>
    /// The interface is implemented explicitly, so these handlers are reachable only through
    /// IVelsaVelHubClient.
    /// </summary>
    public sealed class LegacyVelsaVelSignalREventsToOpDispatcher : IVelsaVelHubClient
    {
        private readonly OpLoop<LegacyOp> mainOpLoop;
        /// <summary>
        /// Ping replies go to this loop rather than to mainOpLoop.
        /// </summary>
        private readonly OpLoop<MetaOp> metaOpLoop;
        private readonly IReportingService reporting;

        public LegacyVelsaVelSignalREventsToOpDispatcher(
            OpLoop<LegacyOp> mainOpLoop,
            OpLoop<MetaOp> metaOpLoop,
            IReportingService reporting
        )
        {
            this.mainOpLoop = mainOpLoop ?? throw new ArgumentNullException(nameof(mainOpLoop));
            this.metaOpLoop = metaOpLoop ?? throw new ArgumentNullException(nameof(metaOpLoop));
            this.reporting = reporting ?? throw new ArgumentNullException(nameof(reporting));
        }

        /// <summary>
        /// The connection succeeded in both branches; only the log level differs, with a missing
        /// shopDbId logged as nonfatal.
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
            // The token is carried unchanged into the meta op.
            var pingPongMetaOp = new SignalRPingPongMetaOp(token);
            metaOpLoop.TryEnqueue(pingPongMetaOp, reporting);
        }

        /// <summary>
        /// Pending-data notifications are ignored on this path.
        /// </summary>
        void IVelsaVelHubClient.NotifyNewPendingData(long asOfUnixTimeMS)
        {
            // No-op
        }

        void IVelsaVelHubClient.RequestResend()
        {
            reporting.LogEvent($"RequestResend()");
            // Each resend enqueues the same shared op instance.
            mainOpLoop.TryEnqueue(PushLegacyRepairOrdersOp.Instance, reporting);
        }

        void IVelsaVelHubClient.NotifyProtractorClientOfItemToGet(string protractorConnectionId, string itemType, string itemId)
        {
            reporting.LogEvent($"NotifyProtractorClientOfItemToGet(protractorConnectionId: {protractorConnectionId}, itemType: {itemType}, itemId: {itemId})");

            // WorkOrder pushes one repair order; Contact and ServiceItem push every repair order
            // matching the id for the Protractor target; any other type is logged and dropped.
            // protractorConnectionId is used only in the log.
            if (itemType.EqualsIns("WorkOrder"))
            {
                // itemId is parsed as a number, a GUID or text; "0" and "null" give no identifier.
                var dalrevoId = DalrevoIdentifier.FromText(itemId, allowZero: false);
                // No check follows FromText, so an itemId of "0" still produces an op built from
                // whatever FromText returns.
                var singlePushOp = new PushLegacyRepairOrderOp(dalrevoId);
                mainOpLoop.TryEnqueue(singlePushOp, reporting);
            }
            else if (itemType.EqualsIns("Contact"))
            {
                var dalrevoId = DalrevoIdentifier.FromText(itemId, allowZero: false);
                // The item type string goes to the op with the target system, telling the op which
                // kind of id dalrevoId holds.
                var multiPushOp = new PushMatchingLegacyRepairOrdersOp(TargetSystem.Protractor, "Contact", dalrevoId);
                mainOpLoop.TryEnqueue(multiPushOp, reporting);
            }
            else if (itemType.EqualsIns("ServiceItem"))
            {
                var dalrevoId = DalrevoIdentifier.FromText(itemId, allowZero: false);
                var multiPushOp = new PushMatchingLegacyRepairOrdersOp(TargetSystem.Protractor, "ServiceItem", dalrevoId);
                mainOpLoop.TryEnqueue(multiPushOp, reporting);
            }
            else
            {
                reporting.LogNonfatal($"NotifyProtractorClientOfItemToGet: unknown item type {itemType}.");
            }
        }

        /// <summary>
        /// Same dispatch for ShopMonkey with lower-case types "order", "customer" and "vehicle";
        /// dalrevoCompanyKey is only logged.
        /// </summary>
        void IVelsaVelHubClient.NotifyShopMonkeyClientOfItemToGet(string dalrevoCompanyKey, string itemType, string itemId)
        {
            string evtMsg = nameof(IVelsaVelHubClient.NotifyShopMonkeyClientOfItemToGet) + $"(itemId: {itemId}, itemType: {itemType}, dalrevoCompanyKey: {dalrevoCompanyKey})";
            reporting.LogEvent(evtMsg);

            if (itemType.EqualsIns("order"))
            {
                var dalrevoId = DalrevoIdentifier.FromText(itemId, allowZero: false);
                var singlePushOp = new PushLegacyRepairOrderOp(dalrevoId);
                mainOpLoop.TryEnqueue(singlePushOp, reporting);
            }
            else if (itemType.EqualsIns("customer"))
            {
                // Send all of the customer's WOs
                var dalrevoId = DalrevoIdentifier.FromText(itemId, allowZero: false);
                // Same op type as the Protractor branch; TargetSystem.ShopMonkey is what separates
                // the two.
                var multiPushOp = new PushMatchingLegacyRepairOrdersOp(TargetSystem.ShopMonkey, "customer", dalrevoId);
                mainOpLoop.TryEnqueue(multiPushOp, reporting);
            }
            else if (itemType.EqualsIns("vehicle"))
            {
                // Send all WOs for the vehicle
                var dalrevoId = DalrevoIdentifier.FromText(itemId, allowZero: false);
                var multiPushOp = new PushMatchingLegacyRepairOrdersOp(TargetSystem.ShopMonkey, "vehicle", dalrevoId);
                mainOpLoop.TryEnqueue(multiPushOp, reporting);
            }
            else
            {
                // Unknown types change nothing beyond the log entry.
                reporting.LogNonfatal($"NotifyShopMonkeyClientOfItemToGet: unknown item type {itemType}.");
            }
        }
    }
}
