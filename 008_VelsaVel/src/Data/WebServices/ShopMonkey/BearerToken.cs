/*
 * Keeps a history of bearer access token strings shared between threads, keyed by the token text,
 * with one of them marked current. SetNewCurrentToken records a new token and stamps the previous
 * current one as expired, TryGetCurrentToken reads the current one back, ExpireToken stamps any
 * known token, and CleanupExpired drops old expired entries. Each public BearerTokenHistory method
 * takes the lock on the tokens dictionary, and SetNewCurrentToken re-enters that lock through the
 * private lookup, which C# Monitor locks allow.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Meldanor.Utility;

namespace VelsaVel.Data.WebServices.ShopMonkey
{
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

        /// <summary>
        /// A token counts as expired as soon as any expiry time is stamped on it; the stamped time
        /// is never compared with the clock.
        /// </summary>
        public bool IsExpired => Expired != null;
    }

    /// <summary>
    /// Performs token cache and token retrieval operations.
    /// All public methods are thread safe.
    /// </summary>
    internal class BearerTokenHistory
    {
        private string? currentToken; // Only write this while holding a lock on the tokens dictionary.
        /// <summary>
        /// Keyed by the access token string itself, so each string appears at most once.
        /// </summary>
        private readonly Dictionary<string, BearerToken> tokens = new Dictionary<string, BearerToken>();

        public ExpireTokenResult ExpireToken(string token)
        {
            lock (tokens)
            {
                if (tokens.TryGetValue(token, out BearerToken? bearerToken))
                {
                    if (bearerToken.IsExpired)
                    {
                        return ExpireTokenResult.TokenAlreadyExpired;
                    }
                    bearerToken.Expired = DateTime.UtcNow;
                    return ExpireTokenResult.TokenNowExpired;
                }
                return ExpireTokenResult.TokenNotFound;
            }
        }

        public bool TryGetCurrentToken([NotNullWhen(true)] out string? token)
        {
            if (TryGetCurrentToken(out BearerToken? bearerToken))
            {
                token = bearerToken.AccessToken;
                // The out value is filled even when this returns false for an expired current
                // token, so callers must check the result before using it.
                return !bearerToken.IsExpired;
            }
            token = null;
            return false;
        }

        private bool TryGetCurrentToken([NotNullWhen(true)] out BearerToken? token)
        {
            lock (tokens)
            {
                if (currentToken.IsSet())
                {
                    return tokens.TryGetValue(currentToken, out token);
                }
            }
            token = null;
            return false;
        }

        public void SetNewCurrentToken(string token)
        {
            if (token == null)
            {
                throw new ArgumentNullException(nameof(token));
            }

            lock (tokens)
            {
                DateTime utcNow = DateTime.UtcNow;
                if (TryGetCurrentToken(out BearerToken? existingToken))
                {
                    if (existingToken.AccessToken == token)
                    {
                        //the new token provided is the same as current token, nothing to do here.
                        return;
                    }
                    existingToken.Expired = utcNow;
                }
                currentToken = token;
                // Dictionary.Add throws ArgumentException if this string is still in the history
                // from an earlier round, even when it is no longer current.
                tokens.Add(token, new BearerToken(token, utcNow, expired: null));
            }
        }

        public void CleanupExpired()
        {
            lock (tokens)
            {
                DateTime threshold = DateTime.UtcNow.Subtract(TimeSpan.FromDays(1d));
                // Age is measured from Acquired, not from the expiry stamp: a token acquired 30
                // hours ago and expired 2 hours ago is removed. The keys are copied with ToList
                // first, because removing from a dictionary while enumerating it throws.
                foreach (string expiredToken in tokens.Values.Where(bt => (bt.IsExpired) && (bt.Acquired < threshold)).Select(bt => bt.AccessToken).ToList())
                {
                    tokens.Remove(expiredToken);
                }
                if (currentToken != null && !tokens.ContainsKey(currentToken))
                {
                    currentToken = null;
                }
            }
        }
    }
}
