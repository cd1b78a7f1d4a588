/*
 * Sends requests to the remote REST service over a caller-supplied HttpClient and turns its JSON
 * replies into typed results. GetAccessTokenAsync posts credentials to the login route and either
 * returns the parsed token or throws. Both entity-request overloads forward to
 * DoShopMonkeyRequestImplAsync, which puts the parameters in the URL or in a JSON body, sends the
 * request and passes any JSON reply to MatchShopMonkeyJsonResponse. That matcher tries known
 * response shapes in a fixed order and wraps the first hit in a ShopMonkeyResponse subclass, so
 * callers branch on the result type rather than on status codes.
 */
using Newtonsoft.Json.Linq;
using VelsaVel.Data.WebServices.ShopMonkey.Dtos;
using VelsaVel.Data.WebServices.ShopMonkey.Types;
using Sfcd.Utility;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace VelsaVel.Data.WebServices.ShopMonkey {
	public static class ShopMonkeyHttpClientExtensions {
		/// <summary>
		/// The path is relative, so the client must have a BaseAddress. Unlike the entity requests,
		/// this has no typed failure result: any reply that is not a 2xx JSON body matching the
		/// success shape ends in an exception.
		/// </summary>
		public static async Task<AuthResponse> GetAccessTokenAsync(this HttpClient c, string email, string password, System.Threading.CancellationToken cancellationToken) {
			if(c == null) {
				throw new ArgumentNullException(nameof(c));
			}
			if(email == null) {
				throw new ArgumentNullException(nameof(email));
			}
			if(password == null) {
				throw new ArgumentNullException(nameof(password));
			}

			var requestBodyData = new AuthRequest(email, password, "api");

			var requestBodyJson = Newtonsoft.Json.JsonConvert.SerializeObject(requestBodyData);

			using(HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, "/v3/auth/login")) {

				request.Content = new StringContent(requestBodyJson, Encoding.UTF8, "application/json");

				using(HttpResponseMessage response = await c.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false)) {
					var responseBodyString = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);

					// Both checks must pass before parsing. A non-JSON success or any error status
					// falls through to the exception below, with the raw body attached.
					if(response.IsSuccessStatusCode && response.IsJsonResponse()) {
						var responseBodyJson = JObject.Parse(responseBodyString);

						if(KnownShopMonkeyResponses.Success.TryMatchToDeserialize<AuthResponse>(response.StatusCode, responseBodyJson, out var d1)) {
							// A reply that matches the success shape but cannot be read into
							// AuthResponse gets its own error, carrying the inner exception's type
							// and message.
							if(d1.Value.TryDeserializeNonNullObject(out var d, out var deserializationException)) {
								return d;
							}
							throw new UserReadableException("The authentication request succeeded, but JSON response deserialization failed: [{0}]: \"{1}\".".FmtInv(deserializationException.GetType().FullName, deserializationException.Message), deserializationException);
						}
					}
					throw HttpClientExtensions.CreateUnexpectedResponseHttpStatusAndTypeException(request, response, responseBodyString, null, null);
				}
			}
		}

		//There's no point in HttpMethod.Get having RequestBodyData, but there's nothing technically preventing it, so we won't explicitly prevent it.
		internal static Task<ShopMonkeyResponse<TExpected>> DoShopMonkeyEntityRequestAsync<TExpected>(
			this HttpClient c,
			HttpMethod method,
			string path,
			System.Threading.CancellationToken cancellationToken = default
		) where TExpected : class => DoShopMonkeyRequestImplAsync<TExpected>(
			c,
			method,
			path,
			null,
			useRequestBody: false,
			allowNotFound: true,
			cancellationToken
		);

		/// <summary>
		/// useEntityQueryOr is passed on as useRequestBody: true sends the parameters as a JSON
		/// body, false appends them to the URL. Both overloads let a not-found reply come back as a
		/// NotFound result.
		/// </summary>
		internal static Task<ShopMonkeyResponse<TExpected>> DoShopMonkeyEntityRequestAsync<TExpected>(
			this HttpClient c,
			HttpMethod method,
			string path,
			RequestQueryParameters parameters,
			bool useEntityQueryOr,
			System.Threading.CancellationToken cancellationToken = default
		) where TExpected : class => DoShopMonkeyRequestImplAsync<TExpected>(
			c,
			method,
			path,
			parameters,
			useEntityQueryOr,
			allowNotFound: true,
			cancellationToken
		);

		/// <summary>
		/// The matcher is called with allowForbidden false, so forbidden replies are never turned
		/// into AccessDenied here.
		/// </summary>
		private static async Task<ShopMonkeyResponse<TExpected>> DoShopMonkeyRequestImplAsync<TExpected>(
			this HttpClient c,
			HttpMethod method,
			string path,
			RequestQueryParameters parameters,
			bool useRequestBody,
			bool allowNotFound,
			System.Threading.CancellationToken cancellationToken = default
		) where TExpected : class {
			if(c == null) {
				throw new ArgumentNullException(nameof(c));
			}

			var pathWithParameters = path;
			// A null parameters object adds nothing, because appending null to a string leaves it
			// unchanged.
			if(!useRequestBody) {
				pathWithParameters += parameters?.ToQueryString(true);
			}

			using(HttpRequestMessage request = new HttpRequestMessage(method, pathWithParameters)) {

				// These markers travel with the request to handlers in the pipeline; the
				// rate-limit handler overwrites the attempt number on each copy it sends.
				request.Properties["WebService.IsExplicitCall"] = true;
				request.Properties["WebService.RetryAttemptNumber"] = 0;

				if(useRequestBody && parameters != null) {
					var requestBodyJson = parameters.ToJsonRequestBody();
					request.Content = new StringContent(requestBodyJson, Encoding2.Utf8NoBom, "application/json");
				}

				using(HttpResponseMessage response = await c.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false)) {
					// Only JSON replies are classified, whatever their status. Any other reply
					// throws, with the body text attached only when it can be read.
					if(response.IsJsonResponse()) {
						var responseBodyJson = JObject.Parse(await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false));

						return MatchShopMonkeyJsonResponse<TExpected>(request, response, responseBodyJson, allowNotFound, false);
					}
					var responseBodyStringIfAvailable = response.Content.TryGetStringContent(out var c2) ? c2 : null;
					throw HttpClientExtensions.CreateUnexpectedResponseHttpStatusAndTypeException(request, response, responseBodyStringIfAvailable, null, null);
				}
			}
		}

		/// <summary>
		/// Order matters: the list shape is tried before the single-object shape, and token expiry
		/// before forbidden and not-found, so a reply that matches several patterns gets the
		/// earliest result. A reply that matches nothing is returned as Unexpected, but a matched
		/// success that fails to deserialize throws.
		/// </summary>
		internal static ShopMonkeyResponse<TExpected> MatchShopMonkeyJsonResponse<TExpected>(HttpRequestMessage request, HttpResponseMessage response, JObject root, bool allowNotFound, bool allowForbidden = false)
			where TExpected : class {

			if(KnownShopMonkeyResponses.ListSuccess.TryMatchToDeserialize<TExpected>(response.StatusCode, root, out var meta, out var d2)) {
				if(d2.Value.TryDeserializeNonNullObject(out var d, out var deserializationException)) {
					return new ShopMonkeyResponse<TExpected>.ListSuccess(d, meta, request.RequestUri, response.StatusCode, root);
				}
				throw new UserReadableException("The {0} {1} request succeeded, but JSON List response deserialization failed: [{2}]: \"{3}\".".FmtInv(request.Method, request.RequestUri.PathAndQuery, deserializationException.GetType().FullName, deserializationException.Message), deserializationException);
			}

			if(KnownShopMonkeyResponses.Success.TryMatchToDeserialize<TExpected>(response.StatusCode, root, out var d3)) {
				if(d3.Value.TryDeserializeNonNullObject(out var d, out var deserializationException)) {
					return new ShopMonkeyResponse<TExpected>.Success(d, request.RequestUri, response.StatusCode, root);
				}
				throw new UserReadableException("The {0} {1} request succeeded, but JSON Object response deserialization failed: [{2}]: \"{3}\".".FmtInv(request.Method, request.RequestUri.PathAndQuery, deserializationException.GetType().FullName, deserializationException.Message), deserializationException);
			}

			if(KnownShopMonkeyResponses.AccessTokenExpired.IsMatch(response.StatusCode, root)) {

				// Returns the token that was sent, or null when the request had no Authorization
				// header, so a caller can compare it with the token it now holds.
				var currentBearerToken = request.Headers.Authorization?.Parameter;
				return new ShopMonkeyResponse<TExpected>.ExpiredAccessToken(request.RequestUri, response.StatusCode, root, currentBearerToken);
			}

			if(allowForbidden && KnownShopMonkeyResponses.AuthBadLoginOrResourceUnauthorized.IsMatch(response.StatusCode, root)) {

				var currentBearerToken = request.Headers.Authorization?.Parameter;
				return new ShopMonkeyResponse<TExpected>.AccessDenied(request.RequestUri, currentBearerToken, response.StatusCode, root);
			}

			if(allowNotFound && KnownShopMonkeyResponses.ResourceNotFound.IsMatch(response.StatusCode, root)) {
				return new ShopMonkeyResponse<TExpected>.NotFound(request.RequestUri, root);
			}

			if(KnownShopMonkeyResponses.RouteNotFound.IsMatch(response.StatusCode, root)) {
				return new ShopMonkeyResponse<TExpected>.RouteNotFound(request.RequestUri, root, response.StatusCode);
			}

			return new ShopMonkeyResponse<TExpected>.Unexpected(request.RequestUri, response.StatusCode, root);
		}
	}
}
