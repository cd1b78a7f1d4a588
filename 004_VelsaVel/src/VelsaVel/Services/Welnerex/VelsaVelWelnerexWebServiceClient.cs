/*
 * Calls the Welnerex HTTP endpoints beneath a configured absolute base URI, sending and receiving
 * JSON DTOs. Each public method builds its request through CreateGetJsonRequest or
 * CreatePostJsonRequest, both ending in CreateRequest, which adds the bearer token as the
 * Authorization header. It then sends the request with the base class's SendRequestAsync over one
 * named HttpClient obtained at construction. Most methods pass the response to base-class helpers
 * named for the 200 JSON or 204 No Content reply they expect, while the identical-entities post
 * and the labor items read interpret status codes themselves. Authenticate2Async turns network
 * failures, 403 and other statuses into result values instead of throwing.
 */
using Newtonsoft.Json;
using Dalrevo.Welnerex.Dtos;
using VelsaVel.Data.WebServices;
using VelsaVel.Services.Reporting;
using Sfcd.Utility;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Dalrevo.Welnerex;

namespace VelsaVel.Services.Welnerex
{
    /// <summary>
    /// Client for backend service.
    /// </summary>
    public sealed class VelsaVelWelnerexWebServiceClient : BaseWebServiceClient, IVelsaVelWelnerexSvcClient
    {

        /// <summary>
        /// Name passed to IHttpClientFactory.CreateClient; handler or timeout settings registered
        /// for a named client reach this class only if registered under this exact string.
        /// </summary>
        public const string HttpClientName = "VelsaVelWelnerexWebServiceClient";

        private readonly HttpClient httpClient;


        /// <summary>
        /// Validates the base URI and the factory before creating the client; the reporting service
        /// and logging flag go to the base class unchecked here.
        /// </summary>
        public VelsaVelWelnerexWebServiceClient(
            Uri serviceBaseUri,
            IReportingService reporting,
            IHttpClientFactory hcf,
            bool httpLogging)
            : base(reporting, httpLogging)
        {
            if (serviceBaseUri is null)
                throw new ArgumentNullException(nameof(serviceBaseUri));

            // A relative base is rejected because every method resolves its endpoint with new
            // Uri(BaseAddress, path), which needs an absolute base.
            if (!serviceBaseUri.IsAbsoluteUri)
                throw new ArgumentException("URI must be absolute.", nameof(serviceBaseUri));

            if (hcf is null) 
                throw new ArgumentNullException(nameof(hcf));

            this.httpClient = hcf.CreateClient(HttpClientName);
            this.BaseAddress = serviceBaseUri;
        }


        /// <summary>
        /// The null check sits inside the first argument, so a null configuration throws
        /// ArgumentNullException before cfg.HttpLogging is read for the last argument.
        /// </summary>
        public VelsaVelWelnerexWebServiceClient(IWelnerexWebServiceClientConfiguration cfg, IReportingService reporting, 
            IHttpClientFactory hcf)
            : this((cfg ?? throw new ArgumentNullException(nameof(cfg))).ServiceBaseUri, reporting, hcf, cfg.HttpLogging)
        {
        }


        public Uri BaseAddress { get; }


        /// <summary>
        /// Sends the credentials without a bearer token and lets any failing reply surface as an
        /// exception from the response helper; Authenticate2Async posts the same request but
        /// reports outcomes as values.
        /// </summary>
        public async Task<WelnerexAuthenticate_DownDto>
            AuthenticateAsync(WelnerexAuthenticate_UpDto request, CancellationToken cancellationToken = default)
        {
            if (request is null) throw new ArgumentNullException(nameof(request));

            // The path begins with a slash, so it replaces the whole path of the base URI instead
            // of being appended: a base whose path is /api/ still resolves to
            // /VelsaVel/Welnerex/Authenticate at the host root. Every endpoint below is resolved
            // this way.
            var uri = new Uri(BaseAddress, "/VelsaVel/Welnerex/Authenticate");

            // The token is null because this call is the one that obtains a token, so
            // CreateRequest adds no Authorization header.
            using var req = CreatePostJsonRequest(uri, request, null);
            using var res = await SendRequestAsync(httpClient, req, cancellationToken).ConfigureAwait(false);
            return await RequireHttp200JsonDtoResponseAsync<WelnerexAuthenticate_DownDto>(res, cancellationToken).ConfigureAwait(false);
        }


        /// <summary>
        /// Maps outcomes to result cases: filtered transport failures to NetworkError, 200 to
        /// Success, 403 to Unauthorized, any other status to UnexpectedResponse. Exceptions outside
        /// these cases, such as a failure inside the 200 JSON helper, still propagate.
        /// </summary>
        public async Task<DalrevoWelnerexAuthenticateResult>
            Authenticate2Async(WelnerexAuthenticate_UpDto request, CancellationToken cancellationToken = default)
        {
            if (request is null) throw new ArgumentNullException(nameof(request));

            var uri = new Uri(BaseAddress, "/VelsaVel/Welnerex/Authenticate");

            using var req = CreatePostJsonRequest(uri, request, null);

            HttpResponseMessage res;
            try
            {
                // Only exceptions accepted by the base-class filters IsNetworkError and
                // IsHttpClientTimeoutError are converted; because a filter runs before its catch
                // is entered, any exception they reject propagates unchanged.
                var hc = SendRequestAsync(httpClient, req, cancellationToken).ConfigureAwait(false);
                res = await hc;
            }
            catch (HttpRequestException ex) when (IsNetworkError(ex))
            {
                var ex2 = ex.AddHttpRequestData(req);
                return new DalrevoWelnerexAuthenticateResult.NetworkError(ex2);
            }
            catch (TaskCanceledException ex) when (IsHttpClientTimeoutError(ex))
            {
                var httpEx = ex.AddHttpRequestData(req);
                return new DalrevoWelnerexAuthenticateResult.NetworkError(httpEx);
            }


            if (res.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var hc = RequireHttp200JsonDtoResponseAsync<WelnerexAuthenticate_DownDto>(res, cancellationToken).ConfigureAwait(false);
                var r = await hc;

                // The company key comes from the request, not the response, so Success records the
                // key the caller authenticated with.
                return new DalrevoWelnerexAuthenticateResult.Success(request.DalrevoCompanyKey, r);
            }
            else if (res.StatusCode == System.Net.HttpStatusCode.Forbidden)
            {
                // The 403 body is read as text whatever its content type and kept whole as the
                // Unauthorized message; an empty body gives an empty string, which that
                // constructor accepts.
                var hc = res.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                return new DalrevoWelnerexAuthenticateResult.Unauthorized(await hc);
            }
            else 
            {
                // The body is read for the report only when IsTextFriendlyResponse allows it;
                // otherwise null is passed on.
                string? resBodyForErrorReportingPurposes = null;
                if (res.IsTextFriendlyResponse())
                {
                    var hc = res.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                    resBodyForErrorReportingPurposes = await hc;
                }

                // Throwing the created exception and catching it at once gives it a stack trace
                // before it is wrapped in UnexpectedResponse; only HttpRequestException is caught,
                // so any other type would escape.
                try
                {
                    throw CreateUnexpectedResponseException("200 OK JSON or 403 Forbidden", res, resBodyForErrorReportingPurposes);
                }
                catch (HttpRequestException ex)
                {
                    return new DalrevoWelnerexAuthenticateResult.UnexpectedResponse(ex);
                }
            }

        }


        /// <summary>
        /// Rejects a null dto before any request is built, then leaves the reply check to
        /// RequireHttpNoContentResponseAsync.
        /// </summary>
        public async Task PostShopDbContextAsync(WelnerexBearerToken token, WelnerexShopDbContext_UpDto dto,
            CancellationToken cancellationToken = default)
        {
            if (dto is null) throw new ArgumentNullException(nameof(dto));

            var uri = new Uri(BaseAddress, "/VelsaVel/Welnerex/ShopDbContext");

            using var req = CreatePostJsonRequest(uri, dto, token);
            using var res = await SendRequestAsync(httpClient, req, cancellationToken).ConfigureAwait(false);
            await RequireHttpNoContentResponseAsync(res, cancellationToken).ConfigureAwait(false);
        }


        /// <summary>
        /// Unlike the neighbouring posts this overload does not check dto for null, and it shares
        /// the WorkOrders endpoint with the overload below, which returns a status instead of
        /// throwing.
        /// </summary>
        public async Task PostEntitiesGraphAsync(WelnerexBearerToken token, WelnerexEntities_UpDto dto, CancellationToken cancellationToken = default)
        {
            var uri = new Uri(BaseAddress, "/VelsaVel/Welnerex/WorkOrders");

            using var req = CreatePostJsonRequest(uri, dto, token);
            using var res = await SendRequestAsync(httpClient, req, cancellationToken).ConfigureAwait(false);
            await RequireHttpNoContentResponseAsync(res, cancellationToken).ConfigureAwait(false);
        }
        

        public async Task<WelnerexEntitiesIdenticalResponse> PostEntitiesGraphAsync(WelnerexBearerToken token, WelnerexEntitiesIdentical_UpDto dto, CancellationToken cancellationToken = default)
        {
            var uri = new Uri(BaseAddress, "/VelsaVel/Welnerex/WorkOrders");

            using var req = CreatePostJsonRequest(uri, dto, token);

            using HttpResponseMessage response = await SendRequestAsync(httpClient, req, cancellationToken).ConfigureAwait(false);
            // The body is read and logged before the status is examined, so it is available to the
            // exception in the default case.
            string resBody = await LogResponseAsync(response, cancellationToken).ConfigureAwait(false);

            // Three statuses map to results: 204 to Accepted, 409 to UnexpectedPreviousToken, 400
            // to ClientMustSendFullData. Any other status, 200 included, throws
            // HttpRequestException carrying the response and its body.
            switch (response.StatusCode)
            {
                case System.Net.HttpStatusCode.NoContent: 
                    return WelnerexEntitiesIdenticalResponse.Accepted;
                
                case System.Net.HttpStatusCode.Conflict: 
                    return WelnerexEntitiesIdenticalResponse.UnexpectedPreviousToken;
                
                case System.Net.HttpStatusCode.BadRequest: 
                    return WelnerexEntitiesIdenticalResponse.ClientMustSendFullData;

                default: 
                    throw new HttpRequestException("Unexpected response status: " + response.StatusCode + ". Expected 204, 409, or 400.").
                        AddHttpResponseData(response, resBody);
            }
        }


        public async Task PostLaborOpsGraphAsync(WelnerexBearerToken token, WelnerexLaborOpsGraph_UpDto dto, CancellationToken cancellationToken = default)
        {
            var uri = new Uri(BaseAddress, "/VelsaVel/Welnerex/LaborOps");

            using var req = CreatePostJsonRequest(uri, dto, token);
            using var res = await SendRequestAsync(httpClient, req, cancellationToken).ConfigureAwait(false);
            await RequireHttpNoContentResponseAsync(res, cancellationToken).ConfigureAwait(false);
        }


        /// <summary>
        /// Checks the reply here instead of through the shared helper: it needs status 200 and a
        /// media type of exactly application/json, and otherwise throws InvalidOperationException
        /// naming both.
        /// </summary>
        public async Task<WelnerexLaborItemsList_DownDto> GetPendingLaborItemsAsync(WelnerexBearerToken token, CancellationToken cancellationToken = default)
        {
            var uri = new Uri(BaseAddress, "/VelsaVel/Welnerex/LaborItems");
            using var req = CreateGetJsonRequest(uri, token);
            using var res = await SendRequestAsync(httpClient, req, cancellationToken).ConfigureAwait(false);

            // MediaType excludes parameters, so a header of application/json; charset=utf-8 yields
            // application/json and passes the check below; a missing Content-Type becomes an empty
            // string and fails it.
            string contentType = res.Content.Headers.ContentType?.MediaType ?? string.Empty;

            if (res.StatusCode == System.Net.HttpStatusCode.OK && contentType == "application/json")
            {
                var body = await res.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
                var dto = JsonConvert.DeserializeObject<WelnerexLaborItemsList_DownDto>(body);
                // A body holding the JSON literal null deserializes to null, which becomes a
                // JsonException carrying the raw body.
                if (dto is null)
                    throw new JsonException("Deserialized body to null.").SetData(nameof(body), body);
                return dto;
            }
            else
            {
                throw new InvalidOperationException(
                    "Unexpected response status: " + res.StatusCode + " and Content-Type: " + contentType);
            }
        }


        public async Task PostLaborItemsReceiptsAsync(WelnerexBearerToken token, WelnerexLaborItemsList_ReceiptsDto dto,
            CancellationToken cancellationToken = default)
        {
            var uri = new Uri(BaseAddress, "/VelsaVel/Welnerex/LaborItemsReceipts");

            using var req = CreatePostJsonRequest(uri, dto, token);
            using var res = await SendRequestAsync(httpClient, req, cancellationToken).ConfigureAwait(false);
            await RequireHttpNoContentResponseAsync(res, cancellationToken).ConfigureAwait(false);
        }


        /// <summary>
        /// Like the other GetPending calls, this read has a matching receipts post to its own
        /// endpoint, here NotesReceipts.
        /// </summary>
        public async Task<WelnerexNotesList_DownDto> GetPendingNotesAsync(WelnerexBearerToken token, CancellationToken cancellationToken = default)
        {
            var uri = new Uri(BaseAddress, "/VelsaVel/Welnerex/Notes");

            using var req = CreateGetJsonRequest(uri, token);
            using var res = await SendRequestAsync(httpClient, req, cancellationToken).ConfigureAwait(false);
            return await RequireHttp200JsonDtoResponseAsync<WelnerexNotesList_DownDto>(res, cancellationToken).ConfigureAwait(false);
        }


        public async Task<WelnerexEntityUpdates_DownDto> GetPendingEntityUpdatesAsync(WelnerexBearerToken token, CancellationToken cancellationToken = default)
        {
            var uri = new Uri(BaseAddress, "/VelsaVel/Welnerex/WorkOrderStatus");

            using var req = CreateGetJsonRequest(uri, token);
            using var res = await SendRequestAsync(httpClient, req, cancellationToken).ConfigureAwait(false);
            return await RequireHttp200JsonDtoResponseAsync<WelnerexEntityUpdates_DownDto>(res, cancellationToken).ConfigureAwait(false);
        }


        public async Task PostEntityUpdatesReceiptsAsync(WelnerexBearerToken token, WelnerexEntityUpdates_ReceiptsDto dto,
            CancellationToken cancellationToken = default)
        {
            var uri = new Uri(BaseAddress, "/VelsaVel/Welnerex/WorkOrderStatusReceipts");

            using var req = CreatePostJsonRequest(uri, dto, token);
            using var res = await SendRequestAsync(httpClient, req, cancellationToken).ConfigureAwait(false);
            await RequireHttpNoContentResponseAsync(res, cancellationToken).ConfigureAwait(false);
        }


        public async Task<WelnerexEntityInserts_DownDto> GetPendingEntityInsertsAsync(WelnerexBearerToken token, CancellationToken cancellationToken = default)
        {
            var uri = new Uri(BaseAddress, "/VelsaVel/Welnerex/PendingInserts");

            using var req = CreateGetJsonRequest(uri, token);
            using var res = await SendRequestAsync(httpClient, req, cancellationToken).ConfigureAwait(false);
            return await RequireHttp200JsonDtoResponseAsync<WelnerexEntityInserts_DownDto>(res, cancellationToken).ConfigureAwait(false);
        }


        public async Task PostEntityInsertsReceiptsAsync(WelnerexBearerToken token, WelnerexEntityInserts_ReceiptsDto dto,
            CancellationToken cancellationToken = default)
        {
            var uri = new Uri(BaseAddress, "/VelsaVel/Welnerex/InsertsReceipts");

            using var req = CreatePostJsonRequest(uri, dto, token);
            using var res = await SendRequestAsync(httpClient, req, cancellationToken).ConfigureAwait(false);
            await RequireHttpNoContentResponseAsync(res, cancellationToken).ConfigureAwait(false);
        }


        public async Task PostNotesReceiptsAsync(WelnerexBearerToken token, WelnerexNotesList_ReceiptsDto dto,
            CancellationToken cancellationToken = default)
        {
            var uri = new Uri(BaseAddress, "/VelsaVel/Welnerex/NotesReceipts");

            using var req = CreatePostJsonRequest(uri, dto, token);
            using var res = await SendRequestAsync(httpClient, req, cancellationToken).ConfigureAwait(false);
            await RequireHttpNoContentResponseAsync(res, cancellationToken).ConfigureAwait(false);
        }

        #region Helpers

        /// <summary>
        /// GET requests carry no body, and the token parameter here is not declared nullable.
        /// </summary>
        private static HttpRequestMessage CreateGetJsonRequest(Uri uri, WelnerexBearerToken token)
        {
            return CreateRequest(HttpMethod.Get, uri, token, content: null);
        }


        /// <summary>
        /// Serializes the DTO with the base class's SerializeToJson and sends it as UTF-8 text
        /// without a byte order mark; StringContent sets Content-Type to application/json with a
        /// charset parameter taken from the encoding.
        /// </summary>
        private static HttpRequestMessage
            CreatePostJsonRequest<T>(Uri uri, T requestBodyDto, WelnerexBearerToken? token)
            where T: class
        {
            var body = SerializeToJson(requestBodyDto);
            var request = CreateRequest(HttpMethod.Post, uri, token);
            request.Content = new StringContent(body, Encoding2.Utf8NoBom, "application/json");
            return request;
        }


        /// <summary>
        /// Sets the Authorization header, with the scheme SomewhatBetter and the token's string as
        /// its parameter, only when a token is given, and attaches content only when it is not
        /// null.
        /// </summary>
        private static HttpRequestMessage CreateRequest(HttpMethod method, Uri uri, WelnerexBearerToken? token, HttpContent content = null)
        {
            if (method is null) throw new ArgumentNullException(nameof(method));
            if (uri is null) throw new ArgumentNullException(nameof(uri));

            var req = new HttpRequestMessage(method, uri);

            if (token != null)
                req.Headers.Authorization = new AuthenticationHeaderValue("SomewhatBetter", token.Value.Value);

            if (content != null)
                req.Content = content;

            return req;
        }


        #endregion

    }
}
