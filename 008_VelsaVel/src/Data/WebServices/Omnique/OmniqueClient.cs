/*
 * Calls the Omnique web service and returns typed results. The constructor checks its arguments,
 * builds the Basic authorization header once and picks an HttpClient. If either metrics object is
 * given, it builds a private client with a metrics handler; otherwise it takes the factory's named
 * client. Each public Get method passes a route name and a body to RequireAsync, which adds the
 * company id, sends the request, checks the reply and unwraps the result. The shop number goes
 * only into the GetShop and GetTicketList bodies.
 */
using VelsaVel.Data.WebServices.Omnique.Dtos;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data.WebServices.Omnique
{
    /// <summary>
    /// Omnique web service client: every call POSTs an <see cref="OmniReq{TBody}"/> (RequestHeader with the
    /// company, RequestBody with the call's parameters) to the route named after the request, with the user name
    /// and password as HTTP Basic credentials, and reads the reply's "ResponseBody" through
    /// <see cref="OmniqueResponseEnvelope"/>.
    /// </summary>
    public sealed class OmniqueClient
    {
        /// <summary>
        /// Name of the client taken from the factory; it is used only when no metrics object is
        /// passed.
        /// </summary>
        public const string HttpClientName = nameof(OmniqueClient);

        private const string ResponseBodyPropertyName = "ResponseBody";

        private readonly HttpClient httpClient;
        /// <summary>
        /// Built once in the constructor and set on every request, so the credentials stay fixed
        /// for the client's lifetime.
        /// </summary>
        private readonly AuthenticationHeaderValue authorization;

        public OmniqueClient(IHttpClientFactory hcf, Uri baseAddress, string userName, string password, int companyId, int shopNumber,
            WebServiceApiMetrics? apiMetrics = null, WebServiceApiMetrics? aggregateMetrics = null)
        {
            if (hcf == null) { throw new ArgumentNullException(nameof(hcf)); }
            this.BaseAddress = baseAddress ?? throw new ArgumentNullException(nameof(baseAddress));
            this.CompanyId = companyId;
            this.ShopNumber = shopNumber;

            // Basic credentials are "user:password", which is why OmniqueParameters refuses user names with colons.
            this.authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes((userName ?? throw new ArgumentNullException(nameof(userName))) + ":" + (password ?? throw new ArgumentNullException(nameof(password))))));

            // As the other web-service clients do: with metrics, the client gets its own handler chain that records them.
            if (apiMetrics != null || aggregateMetrics != null)
            {
                // On this path the factory is not used, so the settings registered under
                // HttpClientName do not apply; disposeHandler makes the client own and dispose the
                // handler chain.
                this.httpClient = new HttpClient(new WebServiceMetricsHandler(apiMetrics, aggregateMetrics) { InnerHandler = new HttpClientHandler() }, disposeHandler: true);
            }
            else
            {
                this.httpClient = hcf.CreateClient(HttpClientName);
            }
            // Set after either branch, so both kinds of client resolve request addresses against
            // the same base.
            this.httpClient.BaseAddress = baseAddress;
        }

        public Uri BaseAddress { get; }
        public int CompanyId { get; }
        public int ShopNumber { get; }

        public Task<CompanyDto> GetCompanyAsync(CancellationToken cancellationToken)
            => RequireAsync<EmptyRequest, CompanyDto>("GetCompany", EmptyRequest.Instance, cancellationToken);

        public Task<ShopDto> GetShopAsync(CancellationToken cancellationToken)
            => RequireAsync<GetShopRequest, ShopDto>("GetShop", new GetShopRequest(this.ShopNumber), cancellationToken);

        public Task<List<PhoneNumberTypeDto>> GetPhoneTypesAsync(CancellationToken cancellationToken)
            => RequireAsync<EmptyRequest, List<PhoneNumberTypeDto>>("GetPhoneNumberTypes", EmptyRequest.Instance, cancellationToken);

        /// <summary>Tickets of this client's shop between the two UTC times, without line items, estimates, repair orders or invoices.</summary>
        public Task<List<TicketDto>> GetTicketsAsync(DateTimeOffset beginDateUtc, DateTimeOffset endDateUtc, CancellationToken cancellationToken)
            => RequireAsync<GetTicketListRequest, List<TicketDto>>("GetTicketList", new GetTicketListRequest(this.ShopNumber, beginDateUtc, endDateUtc), cancellationToken);

        /// <summary>
        /// Returns the unwrapped result or throws; it never returns null. Each failure carries the
        /// request, the response, the sent body and the received text.
        /// </summary>
        private async Task<TDto> RequireAsync<TBody, TDto>(string path, TBody body, CancellationToken cancellationToken)
            where TBody : class
            where TDto : class
        {
            var omniReq = new OmniReq<TBody>(this.CompanyId, body, path);
            using HttpRequestMessage request = omniReq.CreateRequest(out string requestBody);
            request.Headers.Authorization = this.authorization;
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            using HttpResponseMessage response = await this.httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false);
            // A response with no content leaves responseBody null, which the check below turns
            // into an exception.
            string? responseBody = response.Content == null ? null : await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);

            // Checked before the general status test, so refused credentials get their own message
            // instead of the generic one.
            if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
            {
                throw HttpClientExtensions.CreateUnexpectedResponseException("Omnique refused the user name or password (HTTP " + (int)response.StatusCode + ").", request, response, requestBody, responseBody);
            }
            // Only status 200 with a JSON content type and a body is accepted; any other status,
            // such as 201 or 204, fails here.
            if (response.StatusCode != HttpStatusCode.OK || !response.IsJsonResponse() || responseBody == null)
            {
                throw HttpClientExtensions.CreateUnexpectedResponseHttpStatusAndTypeException(request, response, responseBody, messageExtra: "Omnique " + path);
            }

            TDto? dto;
            try
            {
                // Only JSON and invalid-operation errors from reading are wrapped; any other
                // exception passes through unchanged.
                dto = OmniqueResponseEnvelope.GetDtoOrNull<TDto>(responseBody, ResponseBodyPropertyName);
            }
            catch (Exception ex) when (ex is JsonException || ex is InvalidOperationException)
            {
                throw HttpClientExtensions.CreateUnexpectedResponseException("Omnique " + path + " returned JSON that could not be read.", request, response, requestBody, responseBody, ex);
            }
            // A null result becomes an exception, so callers never receive null.
            return dto ?? throw HttpClientExtensions.CreateUnexpectedResponseException("Omnique " + path + " returned no " + ResponseBodyPropertyName + ".", request, response, requestBody, responseBody);
        }
    }
}
