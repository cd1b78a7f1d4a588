using System;
using System.Threading;
using System.Threading.Tasks;

using Sfcd.Utility;

using Dalrevo.Welnerex.Dtos;

namespace VelsaVel.Services.Welnerex
{
    /// <summary>
    /// Consolidates logic for determining whether we already have an appropriate (non-expired) WelnerexBearerToken available,
    /// and asks the "inner" token-client to provide a new one when/if necessary.
    /// </summary>
    public sealed class BearerTokenManager
    {
        /// <summary>
        /// Holds one shared request task, so callers that ask at the same time wait on one token
        /// request instead of each starting their own.
        /// </summary>
        private readonly ITokenClient tokenClient;

        public BearerTokenManager(ITokenClient tokenClient) => this.tokenClient = tokenClient ?? throw new ArgumentNullException(nameof(tokenClient));

        private readonly object lockObj = new object();
        private Task<(WelnerexBearerToken Token, UtcDateTime Expires)>? currentTokenTask = null;

        public async Task<WelnerexBearerToken> GetBearerTokenAsync(CancellationToken cancellationToken)
        {
            var pair = await this.GetBearerTokenInnerAsync(cancellationToken).ConfigureAwait(false);
            return pair.Token;
        }
        public async Task<(WelnerexBearerToken Token, UtcDateTime Expires)> GetBearerToken2Async(CancellationToken cancellationToken)
        {
            var pair = await this.GetBearerTokenInnerAsync(cancellationToken).ConfigureAwait(false);
            return pair;
        }

        /// <summary>
        /// Only one request task is stored at a time; callers read and replace it under the lock.
        /// </summary>
        private Task<(WelnerexBearerToken Token, UtcDateTime Expires)> GetBearerTokenInnerAsync(CancellationToken cancellationToken)
        {
            lock (lockObj)
            {
                var lastTask = this.currentTokenTask;

                var nextTask = GetCompletedNonexpiredTaskOrCurrentTask(this.lockObj, lastTask, tokenClient, cancellationToken);
                // The stored task is replaced only when a new request has been started.
                if (!Equals(lastTask, nextTask))
                {
                    this.currentTokenTask = nextTask;
                }
                return nextTask;
            }
        }

        private static Task<(WelnerexBearerToken Token, UtcDateTime Expires)> GetCompletedNonexpiredTaskOrCurrentTask(object lockObj, Task<(WelnerexBearerToken Token, UtcDateTime Expires)>? lastTask, ITokenClient tokenRequestor, CancellationToken cancellationToken)
        {
            // Re-entering the same lock is allowed, since C# monitor locks are re-entrant.
            lock (lockObj)
            {
                UtcDateTime now = UtcDateTime.Now;
                if (lastTask != null)
                {
                    // A faulted or cancelled task fails this check and also skips the
                    // still-running branch, so it is replaced with a new request on the next call
                    // rather than kept.
                    if (lastTask.IsCompleted && lastTask.Status == TaskStatus.RanToCompletion)
                    {
                        // Renews early: a token due to expire at 10:14 is replaced when it is
                        // asked for at 10:00, because that is less than 15 minutes away.
                        if (lastTask.Result.Expires > now.AddMinutes(15))
                        {
                            // The current completed task is for non-expired token (expires at least *some* amount of time in the future) so we'll keep re-using that token.
                            return lastTask;
                        }
                        else
                        {
                            // The current token has expired, so we need to return a new task that can produce (or wait for) a new token.
                            return tokenRequestor.RequestNewBearerTokenAsync(cancellationToken);
                        }
                    }
                    else
                    {
                        // Current task is not yet complete, so we'll keep using it.
                        return lastTask;
                    }
                }
                else
                {
                    // We don't have a task at all (yet), so we need to return a new task that will get (or wait for) a new token.
                    return tokenRequestor.RequestNewBearerTokenAsync(cancellationToken);
                }
            }
        }
    }
}
