/*
 * Holds the hub name and hub event names as string constants, so code can register and raise hub
 * events without typing the strings by hand.
 */
namespace Dalrevo.Welnerex
{
    public static class VelsaVelHubEventNames
    {
        // Must match the hub class name on the .Net server
        public const string HubName = "VelsaVelHub";

        /// <summary>
        /// Each nameof gives the constant's own name, so each value equals the matching
        /// IVelsaVelHubClient method name, and renaming a constant changes the string it holds.
        /// </summary>
        public const string DidConnectOK = nameof(DidConnectOK);
        public const string DidNotConnectOK = nameof(DidNotConnectOK);
        public const string Ping = nameof(Ping);
        public const string NotifyNewPendingData = nameof(NotifyNewPendingData);
        public const string RequestResend = nameof(RequestResend);
        public const string NotifyProtractorClientOfItemToGet = nameof(NotifyProtractorClientOfItemToGet);
        public const string NotifyShopMonkeyClientOfItemToGet = nameof(NotifyShopMonkeyClientOfItemToGet);
    }
}
