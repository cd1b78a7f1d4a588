/*
 * Sends and fetches Welnerex data for a company, attaching a bearer token to every call on the
 * inner service client. The constructor builds a MinimalTokenClient over the same inner client and
 * data source and wraps it in a BearerTokenManager. The manager hands out the cached token while
 * it has more than 15 minutes left, shares one pending request among concurrent callers, and
 * otherwise asks for a new token. Every public method follows the same two steps: await the token,
 * then forward it with the DTO and the cancellation token to the matching inner-client call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using VelsaVel.Data;
using VelsaVel.Services.Reporting;

using Dalrevo.Welnerex.Dtos;

namespace VelsaVel.Services.Welnerex
{
    /// <summary>
    /// Capable of making requests and handling/automatically requesting/renewing "access tokens" as necessary.
    /// Wraps/contains an inner `VelsaVelWelnerexWebServiceClient` instance.
    /// </summary>
    public class ConfiguredWelnerexSvcClient
    {
        /// <summary>
        /// The same inner client is used for the data calls here and, through MinimalTokenClient,
        /// for authentication.
        /// </summary>
        private readonly IVelsaVelWelnerexSvcClient client;
        /// <summary>
        /// Created by this instance; its cached token is shared by every call, and TokenManager
        /// exposes this same object.
        /// </summary>
        private readonly BearerTokenManager tokenManager;

        public ConfiguredWelnerexSvcClient(string dalrevoCompanyKey, IVelsaVelWelnerexSvcClient client, IWelnerexDataSource dataSource, IReportingService reporting)
        {
            // All four arguments are checked before anything is built, so a null fails fast under
            // the argument name used by this constructor.
            if (dalrevoCompanyKey == null) throw new ArgumentNullException(nameof(dalrevoCompanyKey));
            if (client == null) throw new ArgumentNullException(nameof(client));
            if (dataSource == null) throw new ArgumentNullException(nameof(dataSource));
            if (reporting == null) throw new ArgumentNullException(nameof(reporting));

            // The token client is not kept as a field; the manager is its only holder.
            var tokenRequester = new MinimalTokenClient(dalrevoCompanyKey, client, dataSource, reporting);
            this.client = client;
            this.tokenManager = new BearerTokenManager(tokenRequester);
        }

        /// <summary>
        /// Mostly exposed for unit testing, I think.
        /// </summary>
        public BearerTokenManager TokenManager => this.tokenManager;

        /// <summary>
        /// Gets an "access token" that can be used to authenticate requests against protected API resources.
        /// 
        /// NOTE: There are some cases where this *may* need to wait for an active "token renewal" request to complete.
        /// Under normal conditions, that should not take very long.  But be aware, in case latency could be an issue.
        /// </summary>
        private async Task<WelnerexBearerToken> GetBearerTokenAsync(CancellationToken cancellationToken)
        {
            // If the cached token expires 20 minutes from now it is reused; at 10 minutes, a new
            // authentication request is made first and this call waits for it.
            var bearerToken = await this.tokenManager.GetBearerTokenAsync(cancellationToken).ConfigureAwait(false);
            return bearerToken;
        }

        public async Task PostShopDbContextAsync(WelnerexShopDbContext_UpDto dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The token is obtained before the post, so if getting the token fails, the DTO is
            // never sent.
            var bearerToken = await this.GetBearerTokenAsync(cancellationToken).ConfigureAwait(false);

            await this.client.PostShopDbContextAsync(bearerToken, dto, cancellationToken).ConfigureAwait(false);
        }

        public async Task PostLaborOpsGraphAsync(WelnerexLaborOpsGraph_UpDto dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            var bearerToken = await this.GetBearerTokenAsync(cancellationToken).ConfigureAwait(false);

            await this.client.PostLaborOpsGraphAsync(bearerToken, dto, cancellationToken).ConfigureAwait(false);
        }

        public async Task PostEntitiesAsync(WelnerexEntities_UpDto dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            var bearerToken = await this.GetBearerTokenAsync(cancellationToken).ConfigureAwait(false);

            await this.client.PostEntitiesGraphAsync(bearerToken, dto, cancellationToken).ConfigureAwait(false);
        }
        /// <summary>
        /// This overload takes the identical-entities DTO and, unlike the other post, returns the
        /// server's response.
        /// </summary>
        public async Task<WelnerexEntitiesIdenticalResponse> PostEntitiesAsync(WelnerexEntitiesIdentical_UpDto identicalDto, CancellationToken cancellationToken = default(CancellationToken))
        {
            var bearerToken = await this.GetBearerTokenAsync(cancellationToken).ConfigureAwait(false);

            var rslt = await this.client.PostEntitiesGraphAsync(bearerToken, identicalDto, cancellationToken).ConfigureAwait(false);
            return rslt;
        }


        public async Task<WelnerexLaborItemsList_DownDto> GetPendingLaborItemsAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // The pending-item reads send only the token and return the inner client's DTO
            // unchanged.
            var bearerToken = await this.GetBearerTokenAsync(cancellationToken).ConfigureAwait(false);

            var rslt = await this.client.GetPendingLaborItemsAsync(bearerToken, cancellationToken).ConfigureAwait(false);
            return rslt;
        }
        public async Task<WelnerexNotesList_DownDto> GetPendingNotesAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            var bearerToken = await this.GetBearerTokenAsync(cancellationToken).ConfigureAwait(false);

            var rslt = await this.client.GetPendingNotesAsync(bearerToken, cancellationToken).ConfigureAwait(false);
            return rslt; 
        }
        public async Task<WelnerexEntityUpdates_DownDto> GetPendingEntityUpdatesAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            var bearerToken = await this.GetBearerTokenAsync(cancellationToken).ConfigureAwait(false);

            var rslt = await this.client.GetPendingEntityUpdatesAsync(bearerToken, cancellationToken).ConfigureAwait(false);
            return rslt;
        }
        public async Task<WelnerexEntityInserts_DownDto> GetPendingEntityInsertsAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            var bearerToken = await this.GetBearerTokenAsync(cancellationToken).ConfigureAwait(false);

            var rslt = await this.client.GetPendingEntityInsertsAsync(bearerToken, cancellationToken).ConfigureAwait(false);
            return rslt;
        }

        public async Task PostLaborItemsReceiptsAsync(WelnerexLaborItemsList_ReceiptsDto dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Receipt posts return nothing; any failure surfaces as an exception from the token
            // fetch or from the inner call.
            var bearerToken = await this.GetBearerTokenAsync(cancellationToken).ConfigureAwait(false);

            await this.client.PostLaborItemsReceiptsAsync(bearerToken, dto, cancellationToken).ConfigureAwait(false);
        }
        public async Task PostNotesReceiptsAsync(WelnerexNotesList_ReceiptsDto dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            var bearerToken = await this.GetBearerTokenAsync(cancellationToken).ConfigureAwait(false);

            await this.client.PostNotesReceiptsAsync(bearerToken, dto, cancellationToken).ConfigureAwait(false);
        }
        /// <summary>
        /// Forwards to the inner client's entity-updates receipts call.
        /// </summary>
        public async Task PostWorkOrderStatusUpdateReceiptsAsync(WelnerexEntityUpdates_ReceiptsDto dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            var bearerToken = await this.GetBearerTokenAsync(cancellationToken).ConfigureAwait(false);

            await this.client.PostEntityUpdatesReceiptsAsync(bearerToken, dto, cancellationToken).ConfigureAwait(false);
        }
        public async Task PostEntityInsertReceiptsAsync(WelnerexEntityInserts_ReceiptsDto dto, CancellationToken cancellationToken = default(CancellationToken))
        {
            var bearerToken = await this.GetBearerTokenAsync(cancellationToken).ConfigureAwait(false);

            await this.client.PostEntityInsertsReceiptsAsync(bearerToken, dto, cancellationToken).ConfigureAwait(false);
        }
    }
}
