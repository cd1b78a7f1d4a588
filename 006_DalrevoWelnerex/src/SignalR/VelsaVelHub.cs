/*
 * Declares the contract of a real-time hub: calls the server makes on connected clients, the one
 * call clients make back, and the hub name, cookie names and event names both sides share by
 * string.
 */
using System.ComponentModel.DataAnnotations;

namespace Dalrevo.Welnerex.SignalR
{
    public interface IVelsaVelHubClient
    {
        /// <summary>
        /// A successful connection always reports a shop id, but shopDbId may be null.
        /// </summary>
        void DidConnectOK(int shopId, int? shopDbId);
        void DidNotConnectOK(string reason);
        void Ping(long token);
        /// <summary>
        /// A long is needed because Unix time in milliseconds exceeds int's maximum of
        /// 2,147,483,647.
        /// </summary>
        void NotifyNewPendingData(long asOfUnixTimeMS);
        /// <summary>
        /// The two item notifications address their target by the same kinds of value the cookies
        /// below carry: a connection id here, a company key next.
        /// </summary>
        void NotifyProtractorClientOfItemToGet(string protractorConnectionId, string itemType, string itemId);
        void NotifyShopMonkeyClientOfItemToGet(string dalrevoCompanyKey, string itemType, string itemId);
        void RequestResend();
    }

    public interface IVelsaVelHub
    {
        /// <summary>
        /// Pong takes a long token of the same type Ping sends, plus free-form extra data.
        /// </summary>
        System.Threading.Tasks.Task Pong(
            long token,
            string additionalData);
    }

    public static class VelsaVelHubValues
    {
        public const string HubName = "VelsaVelHub";

        public static class CookieNames
        {
            public const string ProtractorConnectionId = "ProtractorConnectionId";
            public const string ShopMonkeyDalrevoCompanyKey = "ShopMonkeyDalrevoCompanyKey";
        }

        public static class EventNames
        {
            /// <summary>
            /// These strings must match the method names on IVelsaVelHubClient. The server
            /// and clients look methods up by name, so a renamed method with a stale constant is
            /// never called.
            /// </summary>
            public const string DidConnectOK = "DidConnectOK";
            public const string DidNotConnectOK = "DidNotConnectOK";
            public const string Ping = "Ping";
            public const string NotifyNewPendingData = "NotifyNewPendingData";
            public const string RequestResend = "RequestResend";
            public const string NotifyProtractorClientOfItemToGet = "NotifyProtractorClientOfItemToGet";
            public const string NotifyShopMonkeyClientOfItemToGet = "NotifyShopMonkeyClientOfItemToGet";
        }
    }
}
