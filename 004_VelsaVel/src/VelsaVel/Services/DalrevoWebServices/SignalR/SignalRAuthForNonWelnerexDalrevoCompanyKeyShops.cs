/*
 * Supplies SignalR authentication from the configured company key alone. The key is read once at
 * construction and sent unchanged as the parameter of every auth header, so no refresh step
 * exists.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using System.Net.Http.Headers;

using Microsoft.AspNetCore.SignalR.Client;

using VelsaVel.Services.Reporting;

namespace VelsaVel.Services.DalrevoWebServices.SignalR
{
    public sealed class SignalRAuthForNonWelnerexDalrevoCompanyKeyShops : ISignalRAuthHack
    {
        private readonly string dalrevoCompanyKey;
        private readonly IReportingService reporting;

        public SignalRAuthForNonWelnerexDalrevoCompanyKeyShops(ISignalRClientConfig cfg, IReportingService reporting)
        {
            if (cfg == null)
                throw new ArgumentNullException(nameof(cfg));

            this.reporting = reporting ?? throw new ArgumentNullException(nameof(reporting));
            // The key is read once, so later changes to the configuration object are not seen by
            // this instance.
            this.dalrevoCompanyKey = cfg.DalrevoCompanyKey;

            this.reporting.LogEvent(nameof(SignalRAuthForNonWelnerexDalrevoCompanyKeyShops) + " constructed.");
        }

        /// <summary>
        /// Nothing here expires, so there is nothing to bring up to date.
        /// </summary>
        Task ISignalRAuthHack.EnsureCurrentAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
        public AuthenticationHeaderValue GetCurrentHttpAuthHeader()
        {
            return new AuthenticationHeaderValue("HorriblyInsecure", this.dalrevoCompanyKey);
        }
    }
}
