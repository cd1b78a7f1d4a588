namespace Dalrevo.Welnerex;

// Allows type-checking of the client-side methods that a server could call
public interface IVelsaVelHubClient
{
    /// <summary>
    /// shopDbId is nullable, so a successful connect may carry no database id.
    /// </summary>
    void DidConnectOK(int shopId, int? shopDbId);
    void DidNotConnectOK(string reason);
    void Ping(long token);
    /// <summary>
    /// The time is Unix epoch milliseconds, held in a long because the value overflows an int.
    /// </summary>
    void NotifyNewPendingData(long asOfUnixTimeMS);
    void NotifyProtractorClientOfItemToGet(string protractorConnectionId, string itemType, string itemId);
    void NotifyShopMonkeyClientOfItemToGet(string dalrevoCompanyKey, string itemType, string itemId);
    void RequestResend();
}
