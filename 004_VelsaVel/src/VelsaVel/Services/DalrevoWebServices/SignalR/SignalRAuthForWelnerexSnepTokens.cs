/*
 * Keeps a current bearer token for SignalR authentication, fetched through the shared
 * BearerTokenManager. EnsureCurrentAsync fetches a token at once and must complete before
 * GetCurrentHttpAuthHeader is called, because that method throws until a token is stored. A
 * background loop started in the constructor repeats the fetch every 30 minutes while the host
 * stop token is not cancelled. The manager reuses a token with more than 15 minutes left, so many
 * of these passes get the cached token back. Both writers store the token and its expiry together
 * under one lock.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using System.Net.Http.Headers;

using Sfcd.Utility;

using Dalrevo.Welnerex.Dtos;

using VelsaVel.Services.Reporting;
using VelsaVel.Services.Welnerex;

namespace VelsaVel.Services.DalrevoWebServices.SignalR
{
    public sealed class SignalRAuthForWelnerexSnepTokens : ISignalRAuthHack
    {
        private readonly BearerTokenManager tokenManager;
        private readonly IReportingService reporting;
        /// <summary>
        /// This token governs both the refresh loop and every token request made by this class.
        /// </summary>
        private readonly CancellationToken hostStopToken;

        private static readonly TimeSpan _period = TimeSpan.FromMinutes(30);

        private readonly Task refreshLoopTask;

        public SignalRAuthForWelnerexSnepTokens(BearerTokenManager tokenManager, IReportingService reporting, CancellationToken hostStopToken)
        {
            this.tokenManager = tokenManager ?? throw new ArgumentNullException(nameof(tokenManager));
            this.reporting = reporting ?? throw new ArgumentNullException(nameof(reporting));

            reporting.LogEvent(nameof(SignalRAuthForWelnerexSnepTokens) + " constructed.");

            this.hostStopToken = hostStopToken;
            // Passing CancellationToken.None lets the loop task start even if the host is already
            // stopping; the loop then ends at its first check.
            this.refreshLoopTask = Task.Run(LoopToRefreshTokenWhenNecessaryAsync, CancellationToken.None);
        }

        private readonly object lockObj = new object();
        private WelnerexBearerToken? currentToken = null;
        private UtcDateTime? currentTokenExpires = null;

        /// <summary>
        /// With the 30-minute period and the manager's 15-minute margin, a token that expires 60
        /// minutes after it was obtained is kept at the 30-minute pass (60 &gt; 45) and replaced at
        /// the 60-minute pass.
        /// </summary>
        private async Task LoopToRefreshTokenWhenNecessaryAsync()
        {
            while (!this.hostStopToken.IsCancellationRequested)
            {
                await Task.Delay(_period).ConfigureAwait(false);
                reporting.LogEvent(nameof(SignalRAuthForWelnerexSnepTokens) + "." + nameof(LoopToRefreshTokenWhenNecessaryAsync) + " - Refreshing...");

                var result = await this.tokenManager.GetBearerToken2Async(hostStopToken).ConfigureAwait(false);
                // The token and its expiry are written in one locked step, so the two fields are
                // updated as a pair.
                lock (this.lockObj)
                {
                    this.currentToken = result.Item1;
                    this.currentTokenExpires = result.Item2;
                }

                reporting.LogEvent(nameof(SignalRAuthForWelnerexSnepTokens) + "." + nameof(LoopToRefreshTokenWhenNecessaryAsync) + " - Refreshed. Expires: " + currentTokenExpires);
            }
        }

        public async Task EnsureCurrentAsync(CancellationToken cancellationToken)
        {
            this.reporting.LogEvent($"{nameof(SignalRAuthForWelnerexSnepTokens)}.{nameof(EnsureCurrentAsync)} - Entered");

            try
            {
                var result = await this.tokenManager.GetBearerToken2Async(hostStopToken).ConfigureAwait(false);
                lock (this.lockObj)
                {
                    this.currentToken = result.Item1;
                    this.currentTokenExpires = result.Item2;
                }
                this.reporting.LogEvent($"{nameof(SignalRAuthForWelnerexSnepTokens)}.{nameof(EnsureCurrentAsync)} - Success. Returning.");
            }
            catch (Exception ex)
            {
                // Failure is logged as fatal and rethrown, so the caller sees the original
                // exception and the previously stored token is left as it was.
                reporting.LogFatal($"{nameof(SignalRAuthForWelnerexSnepTokens)}.{nameof(EnsureCurrentAsync)} - Exception: {ex.Message}", ex);
                throw;
            }
        }
        public AuthenticationHeaderValue GetCurrentHttpAuthHeader()
        {
            this.reporting.LogEvent($"{nameof(SignalRAuthForWelnerexSnepTokens)}.{nameof(GetCurrentHttpAuthHeader)} - Entered");
            try
            {
                // This stays null until EnsureCurrentAsync or a loop pass has stored a token.
                if (this.currentToken == null)
                {
                    throw new InvalidOperationException(nameof(this.EnsureCurrentAsync) + " has not been called prior to calling " + nameof(this.GetCurrentHttpAuthHeader));
                }

                var hdr = new AuthenticationHeaderValue("SomewhatBetter", this.currentToken.Value.Value);
                return hdr;
            }
            finally
            {
                // This runs whether the header is returned or the exception above is thrown.
                this.reporting.LogEvent($"{nameof(SignalRAuthForWelnerexSnepTokens)}.{nameof(GetCurrentHttpAuthHeader)} - Returning");
            }
        }
    }
}
