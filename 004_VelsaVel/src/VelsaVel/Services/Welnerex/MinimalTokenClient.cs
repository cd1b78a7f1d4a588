/*
 * Obtains a new Welnerex bearer token on every call, without caching. It reads the shop database
 * identifiers from the data source, logs them, and builds an authenticate request from a fresh
 * random nonce, the company key, the data source's target system and the RO-writer identifiers.
 * The response is matched on its result type: success yields the token with its UTC expiry, while
 * network, unauthorized and unexpected results are each turned into an InvalidOperationException.
 * BearerTokenManager is the caller that decides when a new token is needed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Sfcd.Utility;

using VelsaVel.Data;
using Dalrevo.Welnerex.Dtos;

using VelsaVel.Services.Reporting;

namespace VelsaVel.Services.Welnerex
{
    /// <summary>
    /// A lightweight (and privately-used) "inner" client to constrain its job to the act of requesting "tokens"
    /// (and not concern itself with retries, expiration management, state management, business logic, etcetera).
    /// </summary>
    public sealed class MinimalTokenClient : ITokenClient
    {
        private readonly string dalrevoCompanyKey;
        private readonly IVelsaVelWelnerexSvcClient rawClient;
        private readonly IWelnerexDataSource dataSource;
        private readonly IReportingService reporting;

        /// <summary>
        /// One generator per instance, used only to produce nonces.
        /// </summary>
        private readonly System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create();

        public MinimalTokenClient(string dalrevoCompanyKey, IVelsaVelWelnerexSvcClient rawClient, IWelnerexDataSource dataSource, IReportingService reporting)
        {
            this.dalrevoCompanyKey = dalrevoCompanyKey ?? throw new ArgumentNullException(nameof(dalrevoCompanyKey));
            this.rawClient = rawClient ?? throw new ArgumentNullException(nameof(rawClient));
            this.dataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
            this.reporting = reporting ?? throw new ArgumentNullException(nameof(reporting));
        }

        /// <summary>
        /// The cancellationToken flows to both the identifier lookup and the authenticate call.
        /// </summary>
        public async Task<(WelnerexBearerToken Token, UtcDateTime Expires)> RequestNewBearerTokenAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            var idents = await this.dataSource.GetShopDbIdentsAsync(cancellationToken).ConfigureAwait(false);
            var forRO = idents.FromROWriter;
            if (forRO != null)
            {
                this.reporting.LogEvent("Got WelnerexShopDbIdents for ROWriter: DalrevoTag: \"{0}\", ServiceBrokerGuid: \"{1}\", LicNo: \"{2}\".".FmtInv(forRO.DalrevoTagExtendedProperty, forRO.ServiceBrokerGuid, forRO.LicNo));
            }
            else
            {
                // This is logged as fatal without throwing, and the request below is still built
                // from the same FromROWriter value.
                reporting.LogFatal("GetShopDbIdentsAsync returned unsupported ShopDbIdents.");
            }

            var req = new WelnerexAuthenticate_UpDto(
                GetNextNonce(),
                this.dalrevoCompanyKey,
                this.dataSource.WelnerexTargetSystem,
                idents.FromROWriter
                );

            // This requires the injected client to be a VelsaVelWelnerexWebServiceClient at run
            // time; any other implementation makes the cast throw InvalidCastException.
            var _result = await ((VelsaVelWelnerexWebServiceClient)this.rawClient).Authenticate2Async(req, cancellationToken).ConfigureAwait(false);

            if (_result is DalrevoWelnerexAuthenticateResult.Success success)
            {
                var resp = success.Response;
                this.reporting.LogEvent("Got WelnerexAuthenticate_DownDto response: TargetShopDbId: \"{0}\", ShopBoundShopDbId: \"{1}\", Expires: \"{2}\" (UTC).".FmtInv(resp.TargetShopDbId, resp.ShopBoundShopDbId, resp.BearerTokenExpiresUtc));

                // The expiry returned here is what BearerTokenManager compares against the current
                // time plus 15 minutes.
                return (new WelnerexBearerToken(resp.BearerToken), new UtcDateTime(resp.BearerTokenExpiresUtc));
            }
            else if (_result is DalrevoWelnerexAuthenticateResult.NetworkError networkError)
            {
                throw new InvalidOperationException("Network error while attempting to get access-token", networkError.Exception);
            }
            else if (_result is DalrevoWelnerexAuthenticateResult.Unauthorized unauthorized)
            {
                throw new InvalidOperationException("Unauthorized/Forbidden response error while attempting to get access-token: " + unauthorized.Http403Message);
            }
            else if (_result is DalrevoWelnerexAuthenticateResult.UnexpectedResponse unexpected)
            {
                throw new InvalidOperationException("Unexpected response while attempting to get access-token", unexpected.Exception);
            }
            else
            {
                // Any other result type reaches this branch and is reported by its full type name.
                throw new InvalidOperationException("This branch will never be taken (Encountered `" + _result.GetType().FullName + "`).");
            }
        }

        /// <summary>
        /// Produces a nonce from 1 to 2^53 - 1. The mask clears the upper 11 bits, including the
        /// sign bit. The kept low 53 bits always contain six whole buffer bytes, each of them
        /// nonzero, so the result is never zero or negative.
        /// </summary>
        private long GetNextNonce()
        {
            var buffer = new byte[8];
            rng.GetNonZeroBytes(buffer);
            long val64 = BitConverter.ToInt64(buffer, 0);

            // JavaScript's "max safe integer" (2^53 - 1)
            return val64 & 9007199254740991;
        }
    }
}
