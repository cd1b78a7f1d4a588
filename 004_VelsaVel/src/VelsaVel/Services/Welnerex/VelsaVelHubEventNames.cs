/*
 * Defines a client callback contract and string constants whose values equal its method names, so
 * the callbacks can be named as text.
 */
namespace VelsaVel.Services.Welnerex
{
    public interface IVelsaVelHubClient
    {
        void DidConnectOK(int shopId, int? shopDbId);
        void DidNotConnectOK(string reason);

        void Ping(long token);

        void NotifyNewPendingData(long asOfUnixTimeMS);
        void RequestResend();
    }

    public static class VelsaVelHubEventNames
    {
        public const string HubName = "VelsaVelHub";

        /// <summary>
        /// Each nameof gives the constant's own name, so its value matches the interface method of
        /// the same name; renaming only one side breaks that match.
        /// </summary>
        public const string DidConnectOK = nameof(DidConnectOK);
        public const string DidNotConnectOK = nameof(DidNotConnectOK);

        public const string Ping = nameof(Ping);

        public const string NotifyNewPendingData = nameof(NotifyNewPendingData);
        public const string RequestResend = nameof(RequestResend);
    }
}
