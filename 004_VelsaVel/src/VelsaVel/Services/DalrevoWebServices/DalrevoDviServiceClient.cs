/*
 * Sends repair orders to the Dalrevo web service and reads repair order links back, using one
 * HttpClient obtained from IHttpClientFactory under HttpClientName. Both push methods map
 * RepairOrder models to DTOs and wrap them in a PushRepairOrdersRequestBody with the machine name
 * and a service or desktop origin. They serialize it as camel-case JSON in CreateRequestBody and
 * POST it, differing only in endpoint and in sending many orders or one. GetRepairOrderLinksAsync
 * sends a GET built by CreateRequest and parses the reply through DeserializeJson.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

using Meldanor.Utility;
using VelsaVel.Data.WebServices;
using VelsaVel.Model;
using VelsaVel.Services.Reporting;

namespace VelsaVel.Services.DalrevoWebServices {

	public sealed class DalrevoDviServiceClient : IDalrevoDviWebServiceClient {

		/// <summary>
		/// Name passed to IHttpClientFactory.CreateClient; handlers, timeouts or default headers
		/// registered under this same name apply to every request sent here.
		/// </summary>
		public const string HttpClientName = "DalrevoDviServiceClient";

		private readonly HttpClient					httpClient;
		private readonly Uri									serviceBaseUri;
		private readonly string								machineName;
		private readonly IReportingService		reporting;
		private readonly bool									trafficLoggingEnabled;

		/// <summary>
		/// All three arguments are required; the base URI and traffic log flag are copied once,
		/// when the client is built.
		/// </summary>
		public DalrevoDviServiceClient(
				IHttpClientFactory						hcf
			,	IDalrevoWebServiceConfiguration		configuration
			,	IReportingService							reporting
			)
		{
			if (hcf == null) throw new ArgumentNullException(nameof(hcf));
			if (configuration == null) throw new ArgumentNullException(nameof(configuration));
			if (reporting == null) throw new ArgumentNullException(nameof(reporting));

			this.httpClient					= hcf.CreateClient(HttpClientName);
			this.serviceBaseUri			= configuration.ServiceBaseUri;
			this.reporting					= reporting;
			this.trafficLoggingEnabled	= configuration.TrafficLogEnabled;

			// The Welnerex client shares this client's base URI, reporting service, factory and
			// logging flag.
			this.WelnerexClient = new Services.Welnerex.VelsaVelWelnerexWebServiceClient(
					configuration.ServiceBaseUri
				,	reporting
				,	hcf
				,	this.trafficLoggingEnabled
				);

			// Environment.MachineName throws InvalidOperationException when the name cannot be
			// obtained; the placeholder keeps construction from failing and still gives push
			// bodies a value.
			try {
				this.machineName = Environment.MachineName;
			} catch (InvalidOperationException) {
				this.machineName = "(Unknown)";
			}
		}

		public Dalrevo.Welnerex.Dtos.IVelsaVelWelnerexSvcClient WelnerexClient {get;}

		/// <summary>
		/// Posts the whole list in one request to QuickCreateList. An empty list is sent as an
		/// empty array, while a null list throws; statusFilterText and listGroupKey go into the
		/// body unchecked.
		/// </summary>
		public async Task PushRepairOrdersAsync(
				string dalrevoCompanyKey
			,	string statusFilterText
			,	IReadOnlyList<RepairOrder> repairOrders
			,	bool isService
			,	string listGroupKey
			,	CancellationToken cancellationToken
			)
		{
			// A key that is empty or only whitespace also throws ArgumentNullException, not only
			// null.
			if (string.IsNullOrWhiteSpace(dalrevoCompanyKey))
				throw new ArgumentNullException(nameof(dalrevoCompanyKey));

			if (repairOrders == null)
				throw new ArgumentNullException(nameof(repairOrders));

			// NOTE: Step 1/3&#58; Map domain models to web service DTOs (for request body serialization)

			var body = new Dalrevo.Kanban.Dtos.PushRepairOrdersRequestBody(
					dalrevoCompanyKey
				,	statusFilterText
				,	repairOrders
						.Select(Dtos.DtoMapping.From_ROModel_to_RepairOrderDto)
						.ToList()
				,	this.machineName
				,	isService ? "service" : "desktop"
				,	listGroupKey
				);

			// NOTE: Step 2/3&#58; Create HTTP request and insert JSON-serialized request body.

			var requestUri = new Uri(this.serviceBaseUri, "/VelsaVel/QuickCreateList");
			using (var requestContent = CreateRequestBody(body)) {

				// NOTE: Step 3/3&#58; Send HTTP request and verify proper HTTP response status code.

				using (var response = await this.httpClient.PostAsync(requestUri, requestContent, cancellationToken).ConfigureAwait(continueOnCapturedContext: false)) {

					if (response.StatusCode.Is2xxResponse())
						return;

					// The body is read only on failure so it can travel with the exception.
					// Because {0:D} prints the status as a number, a 404 with reason Not Found
					// ends the message with 404 "Not Found".
					var responseBody = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
					throw new HttpRequestException(
							"Expected HTTP 2xx response but encountered HTTP "
						+	"{0:D} \"{1}\".".FmtInv(response.StatusCode, response.ReasonPhrase)
						)
						.AddHttpResponseData(response, responseBody);

				} // end using(HttpResponseMessage)

			} // end using(HttpContent)
		}

		/// <summary>
		/// Same flow as PushRepairOrdersAsync, but posts a one-element array to
		/// QuickCreateRepairOrder, so a single order still arrives in the list body shape.
		/// </summary>
		public async Task PushRepairOrderAsync(
				string dalrevoCompanyKey
			,	string statusFilterText
			,	RepairOrder repairOrder
			,	bool isService
			,	string listGroupKey
			,	CancellationToken cancellationToken
			)
		{
			if (string.IsNullOrWhiteSpace(dalrevoCompanyKey))
				throw new ArgumentNullException(nameof(dalrevoCompanyKey));

			if (repairOrder == null)
				throw new ArgumentNullException(nameof(repairOrder));

			// NOTE: Step 1/3&#58; Map domain models to web service DTOs (for request body serialization)

			var body = new Dalrevo.Kanban.Dtos.PushRepairOrdersRequestBody(
					dalrevoCompanyKey
				,	statusFilterText
				,	new[] { Dtos.DtoMapping.From_ROModel_to_RepairOrderDto(repairOrder) }
				,	this.machineName
				,	isService ? "service" : "desktop"
				,	listGroupKey
				);

			// NOTE: Step 2/3&#58; Create HTTP request and insert JSON-serialized request body.

			var requestUri = new Uri(this.serviceBaseUri, "/VelsaVel/QuickCreateRepairOrder");
			using (var requestContent = CreateRequestBody(body)) {

				// NOTE: Step 3/3&#58; Send HTTP request and verify proper HTTP response status code.

				using (var response = await this.httpClient.PostAsync(requestUri, requestContent, cancellationToken).ConfigureAwait(continueOnCapturedContext: false)) {

					if (response.StatusCode.Is2xxResponse())
						return;

					var responseBody = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
					throw new HttpRequestException(
							"Expected HTTP 2xx response but encountered "
						+	"{0:D} \"{1}\".".FmtInv(response.StatusCode, response.ReasonPhrase)
						)
						.AddHttpResponseData(response, responseBody);

				} // end using(HttpResponseMessage)

			} // end using(HttpContent)
		}

		/// <summary>
		/// Uses the camel-case serializer, so property names go out camelCased and indented. The
		/// JSON writer is disposed before the text is read so its output has reached the
		/// StringWriter. The caller disposes the returned content.
		/// </summary>
		private static StringContent CreateRequestBody(Dalrevo.Kanban.Dtos.PushRepairOrdersRequestBody body)
		{
			string bodyJson;
			using (var stringWriter = new StringWriter()) {

				using (JsonWriter jw = new JsonTextWriter(stringWriter))
					HttpClientUtility.CamelCaseJsonSerializer.Serialize(jw, body);

				stringWriter.Flush();
				bodyJson = stringWriter.ToString();
			}

			var requestContent = new StringContent(bodyJson, Encoding2.Utf8NoBom, "application/json");
			return requestContent;
		}

		public async Task<IReadOnlyList<RepairOrderLinks>> GetRepairOrderLinksAsync(
				string dalrevoCompanyKey
			,	CancellationToken cancellationToken = default
			)
		{
			if (string.IsNullOrWhiteSpace(dalrevoCompanyKey)) throw new ArgumentNullException(nameof(dalrevoCompanyKey));

			var uri = new Uri(this.serviceBaseUri, "/VelsaVel/RepairOrderLinks");
			using (var request = CreateRequest(HttpMethod.Get, uri, dalrevoCompanyKey))
			using (var response = await this.httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false)) {
				// Any status below 400, 1xx and 3xx included, counts as success only when the
				// media type, parameters excluded, is exactly application/json. A 200 with
				// application/json; charset=utf-8 is parsed, while a 200 with text/html or no
				// Content-Type falls through to the exception.
				if (response.StatusCode < System.Net.HttpStatusCode.BadRequest)
					if (response.Content.Headers.ContentType?.MediaType == HttpClientUtility.MEDIA_TYPE_APP_JSON)
						return DeserializeRepairOrderLinks(await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false));
				var output = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
				// The message holds the method, URI, numeric status, reason phrase and the raw
				// body between -- lines.
				throw new HttpRequestException("{0} {1} -> {2} {3}\r\n\r\n--\r\n{4}\r\n--".FmtInv(response.RequestMessage.Method, response.RequestMessage.RequestUri, (int)response.StatusCode, response.ReasonPhrase, output));
			}
		}

		/// <summary>
		/// Deserialize a JSON text to <see cref="RepairOrderLinks"/> by using <see cref="JsonConvert.DeserializeObject{T}(string)"/>.
		/// </summary>
		public static IReadOnlyList<RepairOrderLinks> DeserializeRepairOrderLinks(string jsonBody)
		{
			// Deserializes into a List returned as the read-only interface; being static, it needs
			// no client instance.
			return DeserializeJson<List<RepairOrderLinks>>(jsonBody);
		}

		/// <summary>
		/// Wraps all exceptions with <see cref="HttpRequestException"/> so that
		/// higher-level application libraries can handle <c>HttpRequestException</c>
		/// instead of <see cref="JsonException"/> in a more coarse level catch-all
		/// sort of thing.
		/// </summary>
		private static T DeserializeJson<T>(string jsonBody)
			where T : class
		{
			// Every exception is wrapped in HttpRequestException, including the JsonException
			// thrown when the text deserializes to null, as the JSON literal null does.
			try {
				var dto = JsonConvert.DeserializeObject<T>(jsonBody);
				if (dto == null) throw new JsonException("Deserialized to null.").SetData("jsonBody", jsonBody);
				return dto;
			} catch (Exception ex) {
				throw new HttpRequestException("Failed to read and/or deserialize DeserializeRepairOrderLinks response: " + ex.Message, ex).SetData("jsonBody", jsonBody);
			}
		}

		private static HttpRequestMessage CreateRequest(HttpMethod method, Uri uri, string dalrevoCompanyKey, HttpContent contentOrNull = default)
		{
			var request = new HttpRequestMessage(method, uri);
			// The company key travels as the Authorization credential under the scheme name
			// written here.
			request.Headers.Authorization = new AuthenticationHeaderValue("HorriblyInsecure", dalrevoCompanyKey);
			if (contentOrNull != null) request.Content = contentOrNull;
			return request;
		}
	}
}
