/*
 * Holds one access token with its acquisition time; it counts as expired once any expiry time is
 * set, whether that time is past or future.
 */
namespace VelsaVel.Data.WebServices.TekMetric;

using System;

internal class BearerToken
{
    public BearerToken(string accessToken, DateTime acquired, DateTime? expired)
    {
        AccessToken = accessToken ?? throw new ArgumentNullException(nameof(accessToken));
        Acquired = acquired;
        Expired = expired;
    }

    public string AccessToken { get; }
    public DateTime Acquired { get; }
    public DateTime? Expired { get; set; }
    public bool IsExpired => Expired.HasValue;
}
