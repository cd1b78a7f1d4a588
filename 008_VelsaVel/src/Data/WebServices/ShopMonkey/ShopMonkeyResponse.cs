/*
 * Represents the outcome of one service call as a closed family of nested result types, each
 * keeping the request URI, HTTP status and raw JSON body. The base constructor is private, so only
 * the nested classes can derive from it, and callers can switch over a known set of cases: list or
 * single success, not found, access denied, expired token, unknown route and unexpected.
 */
using Newtonsoft.Json.Linq;
using VelsaVel.Data.WebServices.ShopMonkey.Dtos;
using VelsaVel.Data.WebServices.ShopMonkey.Types;
using System;
using System.Collections.Generic;
using System.Net;

namespace VelsaVel.Data.WebServices.ShopMonkey {
	public abstract class ShopMonkeyResponse<TExpected> : IShopMonkeyResponse where TExpected : class { //class constraint needed because of nullable deserialized response struct.
		/// <summary>
		/// Taken in local time when the result object is built, not when the request was sent.
		/// </summary>
		public DateTimeOffset Now { get; } = DateTimeOffset.Now;

		/// <summary>
		/// A null request URI throws; a null body is accepted.
		/// </summary>
		private ShopMonkeyResponse(Uri requestUri, HttpStatusCode responseStatus, JToken responseBody) {
			this.RequestUri = requestUri ?? throw new ArgumentNullException(nameof(requestUri));
			this.ResponseStatus = responseStatus;
			this.JsonResponseBody = responseBody;
		}

		public Uri RequestUri { get; }
		public HttpStatusCode ResponseStatus { get; }
		public JToken? JsonResponseBody { get; }

		public sealed class Success : ShopMonkeyResponse<TExpected>, IShopMonkeySuccessResponse {
			public Success(TExpected response, Uri requestUri, HttpStatusCode responseStatus, JToken responseBody) : base(requestUri, responseStatus, responseBody) {
				this.Response = response ?? throw new ArgumentNullException(nameof(response));
			}

			public TExpected Response { get; }
		}

		public sealed class ListSuccess : ShopMonkeyResponse<TExpected>, IShopMonkeySuccessResponse {
			public ListSuccess(IReadOnlyList<TExpected> data, SMListMeta listMeta, Uri requestUri, HttpStatusCode responseStatus, JToken responseBody) : base(requestUri, responseStatus, responseBody) {
				//Here we don't check the if meta value is redundant or conflicting with the meta values in the body (if available).
				this.Data = data ?? throw new ArgumentNullException(nameof(data));
				this.ListMeta = listMeta ?? throw new ArgumentNullException(nameof(listMeta));
			}

			//The list of resources returned from the service.
			public IReadOnlyList<TExpected> Data { get; }

			public SMListMeta ListMeta { get; }

			/// <summary>
			/// TotalCount and HasMore come from ListMeta, not from Data, so Data may hold fewer
			/// items than TotalCount.
			/// </summary>
			public long TotalCount { get => this.ListMeta.Total; }

			public bool HasMore { get => this.ListMeta.HasMore; }
		}

		public sealed class NotFound : ShopMonkeyResponse<TExpected> {
			/// <summary>
			/// The status defaults to 404. The matcher builds NotFound without passing a status, so
			/// its ResponseStatus reads 404 whatever the reply code was.
			/// </summary>
			public NotFound(Uri requestUri, JToken? responseBody, HttpStatusCode responseStatus = HttpStatusCode.NotFound) : base(requestUri, responseStatus, responseBody) {
			}
			//If the HTTP request GET route is not valid/known, it's a different schemed response body.
		}

		public sealed class AccessDenied : ShopMonkeyResponse<TExpected>, IShopMonkeyErrorResponse {
			public AccessDenied(Uri requestUri, string currentBearerToken, HttpStatusCode responseStatus, JToken? responseBody) : base(requestUri, responseStatus, responseBody) {
				this.CurrentBearerToken = currentBearerToken;
			}

			public string? CurrentBearerToken { get; }
		}

		public sealed class ExpiredAccessToken : ShopMonkeyResponse<TExpected>, IShopMonkeyInvalidAccessTokenResponse {
			public ExpiredAccessToken(Uri requestUri, HttpStatusCode responseStatus, JToken? responseBody, string currentBearerToken) : base(requestUri, responseStatus, responseBody) {
				this.CurrentBearerToken = currentBearerToken;
			}

			/// <summary>
			/// The bearer token taken from the rejected request's Authorization header.
			/// </summary>
			public string CurrentBearerToken { get; }
		}

		public sealed class RouteNotFound : ShopMonkeyResponse<TExpected> {
			/// <summary>
			/// Kept apart from NotFound: both default to 404, but an unknown route returns a
			/// differently shaped body than a missing resource.
			/// </summary>
			public RouteNotFound(Uri requestUri, JToken? responseBody, HttpStatusCode responseStatus = HttpStatusCode.NotFound) : base(requestUri, responseStatus, responseBody) {
			}
		}

		public sealed class Unexpected : ShopMonkeyResponse<TExpected> {
			public Unexpected(Uri requestUri, HttpStatusCode responseStatus, JToken? responseBody) : base(requestUri, responseStatus, responseBody) {
			}
		}
	}
}
