/*
 * Keeps each bearer token seen, keyed by its text, and tracks which one is current; every read or
 * change of the dictionary and the current key happens under a lock on the dictionary. Setting a
 * new token expires the previous current one, expiring only stamps the time, and cleanup drops
 * expired tokens acquired more than a day ago.
 */
namespace VelsaVel.Data.WebServices.TekMetric;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Sfcd.Utility;

internal class BearerTokenHistory
{
    private readonly Dictionary<string, BearerToken> tokens = new Dictionary<string, BearerToken>();
    private string? currentToken;

    public ExpireTokenResult ExpireToken(string token)
    {
        lock (this.tokens)
        {
            if (this.tokens.TryGetValue(token, out BearerToken? bt))
            {
                if (bt.IsExpired)
                {
                    return ExpireTokenResult.TokenAlreadyExpired;
                }

                bt.Expired = DateTime.UtcNow;
                return ExpireTokenResult.TokenNowExpired;
            }

            return ExpireTokenResult.TokenNotFound;
        }
    }

    public bool TryGetCurrentToken([NotNullWhen(true)] out string? token)
    {
        if (this.TryGetCurrentToken(out BearerToken? bt))
        {
            token = bt.AccessToken;
            // The text is handed out even for an expired current token, but the result is then
            // false.
            return !bt.Expired.HasValue;
        }

        token = null;
        return false;
    }

    /// <summary>
    /// Monitor locks are reentrant, so SetNewCurrentToken can call this while it already holds the
    /// lock.
    /// </summary>
    private bool TryGetCurrentToken([NotNullWhen(true)] out BearerToken? token)
    {
        lock (this.tokens)
        {
            if (StringExtensions.IsSet(this.currentToken))
            {
                return this.tokens.TryGetValue(this.currentToken, out token);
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

        lock (this.tokens)
        {
            DateTime now = DateTime.UtcNow;
            if (this.TryGetCurrentToken(out BearerToken? bt))
            {
                // Setting the current token again returns early, which keeps Dictionary.Add from
                // being called with a key it already holds.
                if (bt.AccessToken == token)
                {
                    return;
                }

                bt.Expired = now;
            }

            this.currentToken = token;
            this.tokens.Add(token, new BearerToken(token, now, null));
        }
    }

    public void CleanupExpired()
    {
        lock (this.tokens)
        {
            DateTime threshold = DateTime.UtcNow.Subtract(TimeSpan.FromDays(1));
            // Matching keys are copied to a list first so that removing them does not change the
            // dictionary while it is being enumerated.
            foreach (string token in
                this.tokens.Values
                    .Where(bt => bt.IsExpired && bt.Acquired < threshold)
                    .Select(bt => bt.AccessToken)
                    .ToList())
            {
                this.tokens.Remove(token);
            }

            // Drops the current key if its token was just removed, so later lookups report no
            // current token.
            if ((this.currentToken != null) && !this.tokens.ContainsKey(this.currentToken))
            {
                this.currentToken = null;
            }
        }
    }
}
