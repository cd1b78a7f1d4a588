/*
 * Sends requests to the TekMetric API through HttpClient and maps each reply to a typed result or
 * an exception. GetAccessTokenAsync posts client credentials under Basic auth and returns the
 * parsed token reply, throwing a readable exception for JSON error bodies. The three request
 * helpers all funnel into DoTekMetricRequestImplAsync, which builds the relative URI, sends the
 * request and sorts the reply into Success, NotFound or InvalidAccessToken through the Handle
 * methods, throwing for every other outcome. The list and array helpers throw a NotFound result's
 * exception, while the entity helper hands it back.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Data.WebServices.TekMetric.Dtos;
using Meldanor.Utility;


namespace VelsaVel.Data.WebServices.TekMetric
{
  public static class TekMetricHttpClientExtensions
  {
    /// <summary>
    /// Do a POST request to <see cref="TekMetricUris.SandboxServiceUri"/> (sandbox) or <see
    /// cref="TekMetricUris.ProductionServiceUri"/> (production) with relative path <c>/api/v1/oauth/token</c>
    /// (<paramref name="httpClient"/>'s <see cref="HttpClient.BaseAddress"/> must be set to the
    /// prefix described) and auth via HTTP "Basic".
    /// </summary>
    public static async Task<AuthResponse> GetAccessTokenAsync(this HttpClient httpClient, string clientId,
      string clientSecret, CancellationToken cancellationToken)
    {
      if (httpClient == null)
        throw new ArgumentNullException(nameof(httpClient));
      if (clientId == null)
        throw new ArgumentNullException(nameof(clientId));
      if (clientSecret == null)
        throw new ArgumentNullException(nameof(clientSecret));

      // Only grant_type goes in the form body; the client id and secret travel in the
      // Authorization header instead.
      var kvs = new Dictionary<string, string>() {
        { "grant_type", "client_credentials" }
      };

      // Basic credentials are the Base64 of the UTF-8 text "id:secret"; for example id "a" and
      // secret "b" give "a:b", encoded as "YTpi".
      string base64String = Convert.ToBase64String(Encoding.UTF8.GetBytes("{0}:{1}".FmtInv(clientId, clientSecret)));

      // The leading slash resolves against the root of BaseAddress, so any path on BaseAddress is
      // replaced rather than extended.
      using (var request = new HttpRequestMessage(HttpMethod.Post, "/api/v1/oauth/token")) // Prefixed with BaseAddress
      using (var content = new FormUrlEncodedContent(kvs))
      {
        // Set on this request rather than on the client, so the Basic header affects the token
        // call only.
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic", base64String);
        request.Content = content;

        // ResponseContentRead buffers the whole body before SendAsync completes, so the read below
        // needs no further network wait.
        using (var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead,
          cancellationToken).ConfigureAwait(false))
        {
          // The body is read before the status is checked so that every error path below can
          // attach it.
          string body = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);

          // A 2xx reply without a JSON content type is not accepted here and ends at the generic
          // exception below.
          if (response.IsSuccessStatusCode
          && response.IsJsonResponse())
            return JsonConvert.DeserializeObject<AuthResponse>(body) ?? throw new JsonException(
              "Deserialized body to null.").SetData("body", body);

          // Any JSON reply that isn't a success throws in one of these two branches; when both
          // "timestamp" and "message" keys are present the status/error/message/path shape is
          // used, otherwise the error-code/description/scope shape.
          if (response.IsJsonResponse())
            if (body.ContainsOrd("\"timestamp\"") && body.ContainsOrd("\"message\""))
            {
              var otherErrorResponse = JsonConvert.DeserializeObject<OtherErrorResponse>(body) ?? throw new JsonException(
                "Deserialized body to null.").SetData("body", body);

              throw new UserReadableException(
                ("TekMetric Authentication failed (HTTP {0} {1}), status: {2}, error: \"{3}\", message: " +
                "\"{4}\", path: \"{5}\".").FmtInv((int)response.StatusCode, response.StatusCode,
                otherErrorResponse.Status, otherErrorResponse.Error, otherErrorResponse.Message,
                otherErrorResponse.Path))
                  .SetData("body", body)
                  .SetData("dto", otherErrorResponse);
            }
            else
            {
              ErrorResponse errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(body) ?? throw new JsonException(
                "Deserialized body to null.").SetData("body", body);
              throw new UserReadableException(
                ("TekMetric Authentication failed (HTTP {0} {1}), reason: {2}: \"{3}\", scope: " +
                "\"{4}\".").FmtInv((int)response.StatusCode, response.StatusCode, errorResponse.ErrorCode,
                errorResponse.ErrorDescription, errorResponse.Scope));
            }

          // Only non-JSON replies reach this point; the request body text is included when the
          // content yields a string.
          var requestBody = content.TryGetStringContent(out string? stringBody) ? stringBody : null;

          throw HttpClientExtensions.CreateUnexpectedResponseException("TekMetric request failed.", request, response,
            requestBody, body);
        }
      }
    }

    /// <summary>
    /// Callers get only Success or InvalidAccessToken back, because a NotFound result is thrown
    /// here as its prepared UserReadableException.
    /// </summary>
    internal static async Task<TekMetricResponse<ListResponse<TExpected>>>
    DoTekMetricListRequestAsync<TExpected>(this HttpClient c, HttpMethod method, string path,
      RequestQueryParameters? parameters = null, CancellationToken cancellationToken = default)
      where TExpected :
      class
    {
      if (c == null)
        throw new ArgumentNullException(nameof(c));
      if (method == null)
        throw new ArgumentNullException(nameof(method));
      if (path == null)
        throw new ArgumentNullException(nameof(path));

      var response = await c.DoTekMetricRequestImplAsync<ListResponse<TExpected>>(method, path, parameters,
        cancellationToken).ConfigureAwait(false);

      if (response is TekMetricResponse<ListResponse<TExpected>>.NotFound notFoundResponse)
        throw notFoundResponse.AsException;

      return response;
    }

    /// <summary>
    /// Same as the list helper but for a bare JSON array; its only own null check is the one on c
    /// inside the shared method.
    /// </summary>
    internal static async Task<TekMetricResponse<List<TExpected>>> DoTekMetricArrayRequestAsync<TExpected>(
      this HttpClient c, HttpMethod method, string path,
      RequestQueryParameters? parameters = null, CancellationToken cancellationToken = default)
      where TExpected :
      class
    {
      var response = await c.DoTekMetricRequestImplAsync<List<TExpected>>(method, path, parameters,
        cancellationToken).ConfigureAwait(false);

      if (response is TekMetricResponse<List<TExpected>>.NotFound notFoundResponse)
        throw notFoundResponse.AsException;

      return response;
    }

    /// <summary>
    /// Unlike the list and array helpers, a NotFound result is returned, so callers can treat a
    /// missing entity as an ordinary outcome.
    /// </summary>
    internal static async Task<TekMetricResponse<TExpected>> DoTekMetricEntityRequestAsync<TExpected>(
      this HttpClient c, HttpMethod method, string path,
      RequestQueryParameters? parameters = null, CancellationToken cancellationToken = default)
      where TExpected :
      class
    {
      return await c.DoTekMetricRequestImplAsync<TExpected>(method, path, parameters, cancellationToken)
        .ConfigureAwait(false);
    }

    private static async Task<TekMetricResponse<TExpected>> DoTekMetricRequestImplAsync<TExpected>(
      this HttpClient c, HttpMethod method, string path,
      RequestQueryParameters? parameters = null, CancellationToken cancellationToken = default)
      where TExpected :
      class
    {
      if (c == null)
        throw new ArgumentNullException(nameof(c));

      // Query parameters are appended straight after path; with null parameters the relative URI
      // is just path, e.g. "/api/v1/shops" stays unchanged.
      string relativeUriStr = $"{path}{parameters?.ToQueryString(convertTimeZones: true)}";

      using (var request = new HttpRequestMessage(method, relativeUriStr))
      {
        // Marks the call as explicit and as attempt 0; TekmetricRateLimitHandler copies these
        // properties into each retry clone and overwrites the attempt number.
        request.Properties["WebService.IsExplicitCall"] = true;
        request.Properties["WebService.RetryAttemptNumber"] = 0;

        using (var response = await c.SendAsync(request, HttpCompletionOption.ResponseContentRead,
          cancellationToken).ConfigureAwait(false))
        {
          string body = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);

          // Branch order matters: 2xx with JSON first, then any 404 whatever its content type,
          // then 401 split by JSON or XML content; everything else, including a 2xx that isn't
          // JSON, throws.
          if (response.IsSuccessStatusCode
            && response.IsJsonResponse())
          {
            try
            {
              // A body of the JSON literal null deserializes to null and is thrown as a
              // JsonException, which the catch below wraps like any parse failure.
              return JsonConvert.DeserializeObject<TExpected>(body) is TExpected expected
                ? new TekMetricResponse<TExpected>.Success(expected)
                : throw new JsonException("Deserialized body to null.").SetData("body", body);
            }
            catch (JsonException ex)
            {
              throw HttpClientExtensions.CreateUnexpectedResponseException("JSON parse error. See InnerException.",
                request, response, default, body, ex);
            }
          }
          else if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            return HandleTekMetric404<TExpected>(request, response, body);
          else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized
          && response.IsJsonResponse())
            return HandleTekMetric401Json<TExpected>(request, response, body);
          else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized
          && response.IsXmlResponse())
            return HandleTekMetric401Xml<TExpected>(request, response, body);
          else
            // TekMetric doesn't always properly wrap its errors in JSON. - We know this here because all other
            // if-cases return
            throw HttpClientExtensions.CreateUnexpectedResponseHttpStatusAndTypeException(request, response, body);
        }
      }
    }

    /// <summary>
    /// Returns NotFound only when the 404 body parses and its Type is exactly "ERROR"; the result
    /// carries a ready exception for callers that choose to throw it.
    /// </summary>
    private static TekMetricResponse<TExpected> HandleTekMetric404<TExpected>(HttpRequestMessage request,
      HttpResponseMessage response, string body)
      where TExpected :
      class
    {
      try
      {
        var dto = JsonConvert.DeserializeObject<NotFoundResponse>(body) ?? throw new JsonException(
          "Deserialized body to null.").SetData("body", body);

        if (dto.Type == "ERROR")
        {
          var exception = HttpClientExtensions.CreateUnexpectedResponseException(
            "Unexpected TekMetric 'ERROR' response.", request, response, default, body);

          return new TekMetricResponse<TExpected>.NotFound(dto, exception);
        }
        else
          throw HttpClientExtensions.CreateUnexpectedResponseHttpStatusAndTypeException(request, response, body);
      }
      catch (JsonException ex)
      {
        // Covers both malformed JSON and a body that deserializes to null.
        throw HttpClientExtensions.CreateUnexpectedResponseException(
          "JSON parse error for 404 response. See InnerException.", request, response, default, body, ex);
      }
    }

    /// <summary>
    /// Reads the error code and description from a JSON 401 body and leaves the decision to
    /// HandleTekMetric401Both.
    /// </summary>
    private static TekMetricResponse<TExpected> HandleTekMetric401Json<TExpected>(HttpRequestMessage request,
      HttpResponseMessage response, string body)
      where TExpected :
      class
    {
      try
      {
        var dto = JsonConvert.DeserializeObject<ErrorResponse>(body) ?? throw new JsonException(
          "Deserialized body to null.").SetData("body", body);

        return HandleTekMetric401Both<TExpected>(request, response, body, dto.ErrorCode, dto.ErrorDescription);
      }
      catch (JsonException ex)
      {
        throw HttpClientExtensions.CreateUnexpectedResponseException("JSON parse error. See InnerException.",
          request, response, default, body, ex);
      }
    }

    private static TekMetricResponse<TExpected> HandleTekMetric401Xml<TExpected>(HttpRequestMessage request,
      HttpResponseMessage response, string body)
      where TExpected :
      class
    {
      // The XML body supplies the same error and description pair; a body that doesn't deserialize
      // throws instead.
      if (InvalidTokenExceptionResponse.TryDeserialize(body, out var dto))
        return HandleTekMetric401Both<TExpected>(request, response, body, dto.Error, dto.ErrorDescription);
      else
        throw HttpClientExtensions.CreateUnexpectedResponseException("Failed to deserialize XML response body.",
          request, response, default, body);
    }

    /// <summary>
    /// Shared by the JSON and XML 401 paths so both formats apply the same token test.
    /// </summary>
    private static TekMetricResponse<TExpected> HandleTekMetric401Both<TExpected>(HttpRequestMessage request,
      HttpResponseMessage response, string body, string error, string? errorDescription)
      where TExpected :
      class
    {
      // Only error "invalid_token" with a description starting "Invalid access token: " in any
      // letter case yields InvalidAccessToken, e.g. "invalid access token: abc" matches while
      // "Token revoked" throws; the result carries this request's Authorization parameter, or null
      // when none is set.
      if (error == "invalid_token" && errorDescription?.StartsWith("Invalid access token: ", StringComparison.OrdinalIgnoreCase) == true)
        return new TekMetricResponse<TExpected>.InvalidAccessToken(request.Headers.Authorization?.Parameter);

      else
        throw HttpClientExtensions.CreateUnexpectedResponseHttpStatusAndTypeException(request, response, body, default,
          $"Unexpected Error: \"{error}\" or ErrorDescription: \"{errorDescription}\"");
    }
  }
}
