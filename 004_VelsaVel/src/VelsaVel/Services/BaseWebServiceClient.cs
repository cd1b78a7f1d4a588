using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using Newtonsoft.Json;

using Meldanor.Utility;
using VelsaVel.Services.Reporting;
using System.Diagnostics.CodeAnalysis;

namespace VelsaVel.Services {
	/// <summary>
	/// Base class for any of this library's web service client implementations.
	/// </summary>
	public abstract class BaseWebServiceClient {

		/// <summary>
		/// Receives every logged request and response; it is only called when HttpLogging is true.
		/// </summary>
		private readonly IReportingService	reporting;

		protected BaseWebServiceClient(IReportingService reporting, bool httpLogging)
		{
			this.reporting = reporting ?? throw new ArgumentNullException(nameof(reporting));
			HttpLogging = httpLogging;
		}

		public bool HttpLogging {get; set;}

		private void LogRequest(HttpRequestMessage request)
		{
			if (this.HttpLogging) this.reporting.LogOutgoingHttpRequest(request, true, true);
		}

		private void LogResponse(HttpResponseMessage response, string body)
		{
			if (this.HttpLogging) {

				var request = response.RequestMessage;
				if (request != null) {

					TimeSpan? delta = null;
					// Timing is only known for requests sent through SendRequestAsync, which
					// records the start; other requests are logged with no elapsed time.
					if (this.attachedData.TryGetValue(request, out var state)) {

						var endTimestamp = Stopwatch.GetTimestamp();
						var ticks = endTimestamp - state.TicksAtStart;
						// Stopwatch ticks are converted to TimeSpan ticks via the timer frequency,
						// e.g. 3,000,000 ticks at a frequency of 10,000,000 gives 0.3 seconds.
						delta = TimeSpan.FromTicks(ticks * TimeSpan.TicksPerSecond / Stopwatch.Frequency);
					}

					this.reporting.LogIncomingHttpResponse(
							response
						,	delta
						,	true
						,	body
						);
				}
			}
		}

		/// <summary>
		/// Timing marks for one request, kept by reference in attachedData; the body timestamp is
		/// never set here.
		/// </summary>
		private class RequestState {

			public RequestState(long ticksAtStart)
			{
				this.TicksAtStart = ticksAtStart;
			}

			public long							TicksAtStart						{get;}
			public long?						TicksAtResponseHeaders	{get; set;}
			public long?						TicksAtResponseBody			{get; set;}
		}

		/// <summary>
		/// Keyed weakly on the request, so entries go away with the request and need no manual
		/// removal.
		/// </summary>
		private readonly ConditionalWeakTable<HttpRequestMessage, RequestState> attachedData
			= new ConditionalWeakTable<HttpRequestMessage, RequestState>()
			;

		protected static string SerializeToJson(object value)
		{
			using (var sw = new StringWriter()) {

				// The JSON writer is disposed before reading the StringWriter so that all buffered
				// output has been written.
				using (JsonWriter jw = new JsonTextWriter(sw))
					HttpClientUtility.DefaultJsonSerializer.Serialize(jw, value);

				sw.Flush();
				return sw.ToString();
			}
		}

		/// <summary>
		/// Serializes with the default (non camel case) contract resolver, so property names keep
		/// their declared casing.
		/// </summary>
		protected static HttpRequestMessage CreateUnauthenticatedPostJsonRequest<T>(Uri uri, T requestBodyDto)
			where T : class
		{
			var requestContentJson = SerializeToJson(requestBodyDto);

			var request = new HttpRequestMessage(HttpMethod.Post, uri) {
				Content = new StringContent(requestContentJson, Encoding2.Utf8NoBom, "application/json"),
			};

			return request;
		}

		/// <summary>
		/// Invokes <see cref="HttpClient.SendAsync(HttpRequestMessage, HttpCompletionOption, CancellationToken)"/>
		/// with the specified <c>httpClient</c>, <c>request</c>, and <c>cancellationToken</c> while also
		/// using the <see cref="HttpCompletionOption.ResponseHeadersRead"/> value for the
		/// <em>HttpCompletionOption</em> argument.&#32;This is to ensure that we obtain the HTTP response headers
		/// but do not buffer or read the response body.
		/// <para>
		/// For more information, see the following links:
		/// </para>
		/// <list type="bullet">
		/// <item><para>for HttpCompletionOption.ResponseHeadersRead: how response headers and body read
		/// progresses: <a href="https://docs.microsoft.com/en-us/dotnet/api/system.net.http.httpcompletionoption#fields">
		///  https://docs.microsoft.com/en-us/dotnet/api/system.net.http.httpcompletionoption#fields</a></para></item>
		/// <item><para>Microsoft&#59; .NET Framework (current version): SendAsync: A method invoked to start an
		/// asynchronous HTTP & web service request</para>
		/// <list type="bullet">
		/// <item><para><a href="https://docs.microsoft.com/en-us/dotnet/api/system.net.http.httpclient.sendasync">
		/// https://docs.microsoft.com/en-us/dotnet/api/system.net.http.httpclient.sendasync</a></para></item>
		/// </list></item>
		/// </list>
		/// </summary>
		protected async Task<HttpResponseMessage> SendRequestAsync(
				HttpClient							httpClient
			,	HttpRequestMessage			request
			,	CancellationToken				cancellationToken
			)
		{
			if (httpClient == null) throw new ArgumentNullException(nameof(httpClient));
			if (request == null) throw new ArgumentNullException(nameof(request));

			// Add throws if the same request instance is sent twice, because a key may only be
			// added once.
			this.attachedData.Add(
					request
				,	new RequestState(Stopwatch.GetTimestamp())
				);

			// Only the headers are awaited; the caller owns the response and must read the body
			// and dispose it.
			var response = await httpClient.SendAsync(
					request
				,	HttpCompletionOption.ResponseHeadersRead
				,	cancellationToken
				)
				.ConfigureAwait(false);

			try {

				if (this.attachedData.TryGetValue(request, out var state)) {

					state.TicksAtResponseHeaders = Stopwatch.GetTimestamp();
				}

			} catch (Exception inner) {

				inner.AddHttpRequestData(request);
				response.Dispose();
				throw;
			}

			return response;
		}

		/// <summary>
		/// Reads the response body text via <c>HttpResponseMessage.Content.ReadAsStringAsync</c> (using the
		/// <see cref="MiscExtensions.ReadAsStringAsync(HttpContent, CancellationToken)"/> polyfill) and logs the read HTTP
		/// response to the <see cref="IReportingService"/> configured for this client instance.
		/// <para>Returns the <c>string</c> body, if any was read, or <see langword="null"/>.</para>
		/// </summary>
		protected async Task<string> LogResponseAsync(
				HttpResponseMessage response
			,	CancellationToken cancellationToken
			)
		{
			if (response == null) throw new ArgumentNullException(nameof(response));

			// Non-text bodies are not read at all, so binary payloads are never buffered for
			// logging and null is returned.
			string body = null;
			if (HttpClientUtility.IsText(response.Content.Headers.ContentType))
				body = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);

			this.LogResponse(response, body);
			return body;
		}

		/// <summary>
		/// Checks that an HTTP response was produced with the status code of <c>204 No Content</c> and,
		/// otherwise, throws an exception.
		/// </summary>
		protected async Task RequireHttpNoContentResponseAsync(
				HttpResponseMessage response
			,	CancellationToken cancellationToken
			)
		{
			if (response == null) throw new ArgumentNullException(nameof(response));

			// The body is read and logged before the status check, so failures carry the response
			// text.
			var responseBody = await this.LogResponseAsync(response, cancellationToken).ConfigureAwait(false);

			if (response.StatusCode == HttpStatusCode.NoContent)
				return;

			throw CreateUnexpectedResponseException(
					"204 \"No Content\""
				,	response
				,	responseBody
				);
		}

		/// <summary>
		/// Checks that an HTTP response was produced with the status code of <c>200 OK</c>,
		/// checks that the response's <em>content media type</em> is <c>application/json</c>,
		/// obtains the response body, decodes the JSON in the response body into the specified
		/// DTO type, and returns the created DTO instance, or throws an exception.
		/// </summary>
		protected async Task<T> RequireHttp200JsonDtoResponseAsync<T>(
				HttpResponseMessage response
			,	CancellationToken cancellationToken
			)
		{
			if (response == null) throw new ArgumentNullException(nameof(response));

			string responseBody;

			// A non-text response cannot be valid JSON, so it is logged without its body and
			// rejected after this branch.
			if (HttpClientUtility.IsText(response.Content.Headers.ContentType)) {

				responseBody = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);

				this.LogResponse(response, responseBody);

				// Both a 200 status and an application/json media type are required; any other 2xx
				// or a text/json type is rejected.
				if (
							response.StatusCode == HttpStatusCode.OK
					&&	HttpClientUtility.IsJson(response.Content.Headers.ContentType)
					) {

					return BaseWebServiceClient.DeserializeJsonOrThrowWrappedExecption<T>(
							response
						,	responseBody
						);
				}

				throw CreateUnexpectedResponseException(
						"200 OK with Content-Type: application/json"
					,	response
					,	responseBody
					);

			} else {

				this.LogResponse(response, null);
			}

			throw CreateUnexpectedResponseException(
					"200 OK with Content-Type: application/json"
				,	response
				,	responseBody: null
				);
		}

		protected static T DeserializeJsonOrThrowWrappedExecption<T>(
				HttpResponseMessage response
			,	string responseBodyJson
			)
		{
			try {

				var resultDto = JsonConvert.DeserializeObject<T>(responseBodyJson);

				// A literal JSON null deserializes to null, which is treated as a failure rather
				// than returned.
				if (resultDto == null) {
					throw new JsonException("Deserialized JSON body to null.")
						.AddHttpResponseData(response, responseBodyJson);
				}

				return resultDto;

			} catch (ArgumentException ex) {

				var dtoTypeName = typeof(T).FullName ?? "(Unknown type name)";
				throw new HttpRequestException(
							"Unable to deserialize JSON response to `" + dtoTypeName + "` "
						+	"due to unexpected " + ex.GetType().Name + " citing invalid "
						+	"`" + ex.ParamName + "` value: " + ex.Message
						,	ex
						)
					.AddHttpResponseData(response, responseBodyJson);

			} catch (JsonException ex) {

				var dtoTypeName = typeof(T).FullName ?? "(Unknown type name)";
				throw new HttpRequestException(
							"Unable to deserialize JSON response to `" + dtoTypeName + "` "
						+	"due to unexpected " + ex.GetType().Name + ": " + ex.Message
						,	ex
						)
					.AddHttpResponseData(response, responseBodyJson);

			}
		}

		protected static HttpRequestException CreateUnexpectedResponseException(
				string							expected
			,	HttpResponseMessage	response
			,	string							responseBody
			)
		{
			if (expected == null) throw new ArgumentNullException(nameof(expected));
			if (response == null) throw new ArgumentNullException(nameof(response));

			string exceptionMessage;

			var request = response.RequestMessage;
			if (request != null) {

				// Format {3:d} prints the status as its number, e.g. 404 instead of NotFound.
				exceptionMessage = string.Format(
						(
							"For {0} \"{1}\", expected HTTP {2}, but encountered HTTP {3:d} \"{4}\""
						+	" with Content-Type {5}."
						)
					,	request.Method
					,	request.RequestUri
					,	expected
					,	response.StatusCode
					,	response.ReasonPhrase
					,	response.Content?.Headers.ContentType
					);

			} else {

				exceptionMessage = string.Format(
						"Expected HTTP {0}, but encountered HTTP {1:d} \"{2}\" with Content-Type {3}."
					,	expected
					,	response.StatusCode
					,	response.ReasonPhrase
					,	response.Content?.Headers.ContentType
					);
			}

			return new HttpRequestException(exceptionMessage)
				.AddHttpResponseData(response, responseBody);
		}

		protected static bool IsNetworkError(HttpRequestException httpEx)
		{
			if (httpEx == null) throw new ArgumentNullException(nameof(httpEx));

			// Only a socket failure under a WebException counts as a network error; any other
			// inner exception yields false.
			return !(httpEx.InnerException is WebException webEx)
					? false
					: webEx.InnerException is System.Net.Sockets.SocketException;
		}

		/// <summary>
		/// This method is often used in catch clauses.&#32; It returns <c>false</c> when the
		/// <see cref="TaskCanceledException"/> carries a cancellation token on which cancellation was
		/// requested, i.e. when the operation was cancelled by means of an application-supplied
		/// cancellation token&#59; otherwise it returns <c>true</c>, treating the exception as an
		/// <see cref="HttpClient"/> timeout.
		/// <para>See also: Microsoft .NET Framework&#59; <c>CancellationToken</c> Struct</para>
		/// <list type="bullet">
		/// <item><para><a href="https://learn.microsoft.com/en-us/dotnet/api/system.threading.cancellationtoken" target="_blank">
		/// https://learn.microsoft.com/en-us/dotnet/api/system.threading.cancellationtoken</a></para></item>
		/// </list>
		/// </summary>
		protected static bool IsHttpClientTimeoutError(TaskCanceledException ex)
		{
			if (ex == null) throw new ArgumentNullException(nameof(ex));

			// If the exception's cancellation token has been cancelled,
			// it is *NOT* a case of an HTTP client *TIMEOUT*, it is instead
			// a "legit" exception thrown as a result of the calling application
			// having cancelled the associated operation by means of a cancellation token.
			return !ex.CancellationToken.IsCancellationRequested;
		}
	}
}
