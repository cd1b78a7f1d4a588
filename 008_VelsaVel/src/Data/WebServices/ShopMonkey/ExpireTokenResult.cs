namespace VelsaVel.Data.WebServices.ShopMonkey;

/// <summary>Result of a successful response from an API call to expire a token.</summary>
/// <seealso cref="DataServiceOperationResult{TResult}.ExpireTokenAsync(string?, CancellationToken)"/>
internal enum ExpireTokenResult
{
    /// <summary>
    /// Expected when the token is not bound to an active token provider, or cannot be found in the token collection.
    /// This could indicate that an invalid/obsolete access/refresh token was specified.
    /// </summary>
    TokenNotFound = 0,

    /// <summary>This token was likely reported as the access token, this token provider has already expired.</summary>
    TokenAlreadyExpired = 1,

    /// <summary>Token successfully located in the token collection, marked unavailable and expired.</summary>
    TokenNowExpired = 2,
}
