/*
 * Wraps a tenant-scoped REST API for tenants, shops, repair orders, vehicles and customers in
 * typed async calls. Each public method builds a relative URL, and CreateRequest resolves it
 * against baseUri and adds the partner id, the secret and a JSON Accept header. The request goes
 * out on the one HttpClient picked in the constructor. A helper then either deserializes a 200
 * JSON body or throws ShopWareClientException. Paged calls go through GetList for the page,
 * per_page and updated_after parameters, and stamp the elapsed time on the result.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VelsaVel.Data.WebServices.ShopWare.Dtos;
using Sfcd.Utility;

namespace VelsaVel.Data.WebServices.ShopWare
{
	public sealed class ShopWareClient
	{
		public const string HttpClientName = nameof(ShopWareClient);

		/// <summary>
		/// If either metrics object is given, the factory is bypassed. A new HttpClient is built
		/// over a WebServiceMetricsHandler that wraps a fresh HttpClientHandler and owns it through
		/// disposeHandler. Otherwise the named client from the factory is used.
		/// </summary>
		public ShopWareClient(IHttpClientFactory hcf, Uri baseUri, string partnerId, string secret, WebServiceApiMetrics? apiMetrics = null, WebServiceApiMetrics? aggregateMetrics = null)
		{
			if (hcf is null) throw new ArgumentNullException(nameof(hcf));
			if (baseUri is null) throw new ArgumentNullException(nameof(baseUri));
			// A relative base would make new Uri(baseUri, relativeUrl) in CreateRequest fail, so
			// it is rejected here rather than on the first call.
			if (!baseUri.IsAbsoluteUri) throw new ArgumentException($"BaseUri must be absolute, but only a non-absolute URI \"{baseUri}\" was specified.", nameof(baseUri));
			if (ArgEx.IsInvalid(partnerId, nameof(partnerId), out var exc)) throw exc;
			if (ArgEx.IsInvalid(secret, nameof(secret), out exc)) throw exc;

			this.baseUri = baseUri;
			this.partnerId = partnerId;
			this.secret = secret;

			if (apiMetrics != null || aggregateMetrics != null)
			{
				var httpClientHandler = new HttpClientHandler();

				var metricsHandler = new WebServiceMetricsHandler(apiMetrics, aggregateMetrics) {InnerHandler = httpClientHandler};
				httpClient = new HttpClient(metricsHandler, disposeHandler: true);
			}
			else httpClient = hcf.CreateClient(HttpClientName);
		}

		readonly HttpClient httpClient;
		readonly Uri baseUri;
		readonly string partnerId, secret;

		/// <summary>
		/// The body is read only when the response is JSON, so for a non-JSON reply the thrown
		/// exception carries a null body. A 200 that deserializes to null is turned into an error,
		/// so callers of this helper never receive null.
		/// </summary>
		private static async Task<T> ExpectHttp200JsonDtoAsync<T>(HttpResponseMessage res)
			where T : class
		{
			string? resBody = null;
			if (res.IsJsonResponse())
			{
				resBody = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
				if (res.StatusCode == HttpStatusCode.OK)
				{
					try
					{
						var dto = JsonConvert.DeserializeObject<T>(resBody);
						// For example, a body of the literal "null" deserializes to null and ends
						// up here, then gets wrapped by the catch below.
						if (dto == null) throw new JsonException("Deserialized JSON to null.").SetData("body", resBody);
						return dto;
					}
					catch (Exception ex) when (ex is JsonException || ex is ArgumentException)
					{
						throw new ShopWareClientException("Failed to deserialize response JSON.", ex, resBody);
					}
				}
			}
			// {0:D} and {0:G} print the status as number and name, for example "HTTP 500
			// InternalServerError".
			throw new ShopWareClientException("Expected HTTP 200 OK with Content-Type: application/json, but encountered HTTP {0:D} {0:G} with {1}".FmtInv(res.StatusCode, res.Content.Headers.ContentType),
			                                  responseBody: resBody);
		}

		/// <summary>
		/// The 404 check comes before the content-type check, so any 404 yields null whatever its
		/// body. Unlike the helper above, a null from the deserializer is passed through, and every
		/// exception type is wrapped.
		/// </summary>
		private static async Task<T?> ExpectHttp200Or404JsonDtoAsync<T>(HttpResponseMessage res)
			where T : class
		{
			if (res.StatusCode == HttpStatusCode.NotFound) return null;

			string? resBody = null;
			if (res.IsJsonResponse())
			{
				resBody = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
				if (res.StatusCode == HttpStatusCode.OK)
				{
					try
					{
						return JsonConvert.DeserializeObject<T>(resBody);
					}
					catch (Exception ex)
					{
						throw new ShopWareClientException("Failed to deserialize response JSON.", ex, resBody);
					}
				}
			}
			throw new ShopWareClientException("Expected HTTP 200 OK with Content-Type: application/json, but encountered HTTP {0:D} {0:G} with {1}".FmtInv(res.StatusCode, res.Content.Headers.ContentType),
			                                  responseBody: resBody);
		}

		private HttpRequestMessage Get(string relativeUrl) => CreateRequest(HttpMethod.Get, relativeUrl);

		private HttpRequestMessage GetList(RootRelativeUriBuilder ub, int pageIndex, int pageSize, UtcDateTime? updatedAfter)
		{
			// pageIndex is zero-based while the API's page is one-based, so pageIndex 0 is sent as
			// page=1. Replacing existing occurrences keeps a single value of each parameter in the
			// URL.
			ub.AddQueryParameter("page", (pageIndex + 1).FmtInv(), replaceExistingOccurences: true);
			ub.AddQueryParameter("per_page", pageSize.FmtInv(), replaceExistingOccurences: true);
			// The timestamp is written with second precision and a literal Z, and it is sent only
			// when a value is given.
			if (updatedAfter.HasValue) ub.AddQueryParameter("updated_after", updatedAfter.Value.FmtInv("yyyy-MM-dd'T'HH':'mm':'ss'Z'"), replaceExistingOccurences: true);

			var relativeUrl = ub.ToString();
			return CreateRequest(HttpMethod.Get, relativeUrl);
		}

		private HttpRequestMessage CreateRequest(HttpMethod method, string relativeUrl)
		{
			var uri = new Uri(baseUri, relativeUrl);
			// The two properties travel with the request through the handler pipeline. They mark
			// it as an explicit call on retry attempt 0.
			var req = new HttpRequestMessage(method, uri) {
				Properties = {
					{"WebService.IsExplicitCall", true},
					{"WebService.RetryAttemptNumber", 0},
				},
				Headers = {
					{"X-Api-Partner-Id", partnerId},
					{"X-Api-Secret", secret},
				}
			};
			// The Accept header is cleared first, so application/json is the only media type the
			// request asks for.
			req.Headers.Accept.Clear();
			req.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

			return req;
		}

		public async Task<ListDto<TenantDto>> GetTenantsAsync(CancellationToken cancellationToken = default)
		{
			// It fetches a single page with per_page=1000 and does not request further pages.
			using var req = Get(@"api/v1/tenants?per_page=1000");
			using var res = await httpClient.SendAsync(req, cancellationToken).ConfigureAwait(false);
			return await ExpectHttp200JsonDtoAsync<ListDto<TenantDto>>(res).ConfigureAwait(false);
		}

		public async Task<ListDto<ShopDto>> GetShopsAsync(int tenantId, CancellationToken cancellationToken = default)
		{
			using var req = Get("api/v1/tenants/{0:D}/shops".FmtInv(tenantId));
			using var res = await httpClient.SendAsync(req, cancellationToken).ConfigureAwait(false);
			return await ExpectHttp200JsonDtoAsync<ListDto<ShopDto>>(res).ConfigureAwait(false);
		}

		public async Task<ListDto<RepairOrderDto>> GetRepairOrdersAsync(int pageIndex, int pageSize, int tenantId, int? shopId, int? customerId = null, int? vehicleId = null, UtcDateTime? updatedAfterUtc = null, CancellationToken cancellationToken = default)
		{
			var ub = new RootRelativeUriBuilder("api/v1/tenants/{0:D}/repair_orders".FmtInv(tenantId));
			if (shopId.HasValue) ub.AddQueryParameter("shop_id", shopId.FmtInv(), replaceExistingOccurences: true);
			if (customerId.HasValue) ub.AddQueryParameter("customer_id", customerId.FmtInv(), replaceExistingOccurences: true);
			if (vehicleId.HasValue) ub.AddQueryParameter("vehicle_id", vehicleId.FmtInv(), replaceExistingOccurences: true);

			// The stopwatch starts before the request is built. TimeTaken therefore covers URL
			// building, the round trip and deserialization.
			var sw = Stopwatch.StartNew();
			using var req = GetList(ub, pageIndex, pageSize, updatedAfterUtc);
			using var res = await httpClient.SendAsync(req, cancellationToken).ConfigureAwait(false);
			var result = await ExpectHttp200JsonDtoAsync<ListDto<RepairOrderDto>>(res).ConfigureAwait(false);
			result.TimeTaken = sw.Elapsed;
			return result;
		}

		public async Task<VehicleDto?> GetVehicleAsync(int tenantId, int vehicleId, CancellationToken cancellationToken = default)
		{
			var url = "api/v1/tenants/{0:D}/vehicles/{1:D}".FmtInv(tenantId, vehicleId);
			using var req = Get(url);
			using var res = await httpClient.SendAsync(req, cancellationToken).ConfigureAwait(false);
			// A missing vehicle (404) comes back as null instead of an exception.
			return await ExpectHttp200Or404JsonDtoAsync<VehicleDto>(res).ConfigureAwait(false);
		}

		public async Task<ListDto<VehicleDto>> GetVehiclesAsync(int pageIndex, int pageSize, int tenantId, UtcDateTime? updatedAfterUtc = null, CancellationToken cancellationToken = default)
		{
			var ub = new RootRelativeUriBuilder("api/v1/tenants/{0:D}/vehicles".FmtInv(tenantId));

			var sw = Stopwatch.StartNew();
			using var req = GetList(ub, pageIndex, pageSize, updatedAfterUtc);
			using var res = await httpClient.SendAsync(req, cancellationToken).ConfigureAwait(false);
			var result = await ExpectHttp200JsonDtoAsync<ListDto<VehicleDto>>(res).ConfigureAwait(false);
			result.TimeTaken = sw.Elapsed;
			return result;
		}

		public async Task<CustomerDto?> GetCustomerAsync(int tenantId, int customerId, CancellationToken cancellationToken = default)
		{
			var url = "api/v1/tenants/{0:D}/customers/{1:D}".FmtInv(tenantId, customerId);
			using var req = Get(url);
			using var res = await httpClient.SendAsync(req, cancellationToken).ConfigureAwait(false);
			// This uses the 200-only helper, so a 404 throws ShopWareClientException, and despite
			// the nullable return type null is never returned.
			return await ExpectHttp200JsonDtoAsync<CustomerDto>(res).ConfigureAwait(false);
		}

		public async Task<ListDto<CustomerDto>> GetCustomersAsync(int pageIndex, int pageSize, int tenantId, UtcDateTime? updatedAfterUtc = null, CancellationToken cancellationToken = default)
		{
			var ub = new RootRelativeUriBuilder("api/v1/tenants/{0:D}/customers".FmtInv(tenantId));

			var sw = Stopwatch.StartNew();
			using var req = GetList(ub, pageIndex, pageSize, updatedAfterUtc);
			using var res = await httpClient.SendAsync(req, cancellationToken).ConfigureAwait(false);
			var result = await ExpectHttp200JsonDtoAsync<ListDto<CustomerDto>>(res).ConfigureAwait(false);
			result.TimeTaken = sw.Elapsed;
			return result;
		}
	}
}
