/*
 * Wraps a ShopMonkey REST API in typed async methods that all share one authentication state
 * machine. Each request first calls GetRequestActionForAttempt1 under stateLock. That decides
 * whether this caller authenticates, waits for another caller's authentication, proceeds with the
 * current token, or gives up. EnsureAuthenticatedAsync turns that decision into a bearer token,
 * and DoRequestFirstAttemptAsync sends the request. On an expired-token response the token is
 * expired in the history, one caller re-authenticates while others wait on authenticationSignal,
 * and the request is retried once. A second expiry puts the client into AuthenticationFailed,
 * after which requests throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Dalrevo.Welnerex.Dtos;
using Newtonsoft.Json;
using VelsaVel.Data.WebServices.ShopMonkey.Dtos;
using VelsaVel.Data.WebServices.ShopMonkey.Types;
using Meldanor.Utility;
#pragma warning disable 1591

namespace VelsaVel.Data.WebServices.ShopMonkey
{
	public sealed class ShopMonkeyClient
	{
		private readonly Uri baseAddress;
		private readonly string userName;
		private readonly string password;
		/// <summary>
		/// Last successful authentication response, or null before the first login or after a
		/// failed one. GetCurrentUserLocationsAsync reads it as a location cache.
		/// </summary>
		private AuthResponse lastAuthUserResponse;
		public const string MainHttpClientName = "ShopMonkeyClient";
		public const string TokenHttpClientName = "ShopMonkeyClientTokens";
		private readonly HttpClient mainHttpClient;
		private readonly HttpClient tokenHttpClient;
		private readonly object stateLock = new object();
		/// <summary>
		/// Waiting callers await AsTask. AuthenticateAsync completes it with the new token or
		/// cancels it with the login exception.
		/// </summary>
		private readonly ReusableResetEvent authenticationSignal = new ReusableResetEvent();
		/// <summary>
		/// Keeps past bearer tokens as well as the current one. This lets the retry logic tell
		/// whether the token that just expired is still current or was already replaced by another
		/// caller.
		/// </summary>
		internal readonly BearerTokenHistory tokens = new BearerTokenHistory();

		/// <summary>
		/// Throws on a null factory or base address, on invalid credentials, or on a relative base
		/// address. The client starts in Unauthenticated, so the first request triggers a login.
		/// </summary>
		public ShopMonkeyClient(
			IHttpClientFactory hcf,
			Uri baseAddress,
			string userName,
			string password,
			WebServiceApiMetrics? apiMetrics = null,
			WebServiceApiMetrics? aggregateMetrics = null
		) {
			if (hcf == null) throw new ArgumentNullException(nameof(hcf));
			if (ArgEx.IsInvalid(userName, nameof(userName), out var x1)) throw x1;
			if (ArgEx.IsInvalid(password, nameof(password), out var x2)) throw x2;
			this.baseAddress = baseAddress ?? throw new ArgumentNullException(nameof(baseAddress));
			this.userName = userName;
			this.password = password;
			// Must be absolute because every request passes a root-relative path such as
			// "/v3/order", which HttpClient resolves against BaseAddress.
			if (!baseAddress.IsAbsoluteUri) throw new ArgumentException("'baseAddress' must be an absolute URI.", nameof(baseAddress));
			
			State = ShopMonkeyClientState.Unauthenticated;

			// Custom handlers (fresh) — rate-limits and records API metrics.
			if (apiMetrics != null || aggregateMetrics != null) {
				// When either metrics sink is supplied, both clients are built on fresh handler
				// chains instead of the factory's named clients. Main requests go through the
				// rate-limit handler, then metrics, then the socket handler. Token requests go
				// through metrics only. With disposeHandler set, each HttpClient owns its chain.
				var sharedRl = ShopMonkeyRateLimitConfig.Load(null);
				var innerAuth = new WebServiceMetricsHandler(apiMetrics, aggregateMetrics) { InnerHandler = new HttpClientHandler() };
				var outerAuth = new ShopMonkeyRateLimitHandler(sharedRl) { InnerHandler = innerAuth };
				var innerMain = new WebServiceMetricsHandler(apiMetrics, aggregateMetrics) { InnerHandler = new HttpClientHandler() };
				mainHttpClient = new HttpClient(outerAuth, disposeHandler: true);
				tokenHttpClient = new HttpClient(innerMain, disposeHandler: true);
			} else {
				// Without metrics, both clients come from the factory under the two public name
				// constants.
				mainHttpClient = hcf.CreateClient(MainHttpClientName);
				tokenHttpClient = hcf.CreateClient(TokenHttpClientName);
			}

			mainHttpClient.BaseAddress = this.baseAddress;
			tokenHttpClient.BaseAddress = this.baseAddress;

			// Applies only to the main client; the token client keeps whatever timeout it was
			// created with.
			mainHttpClient.Timeout = TimeSpan.FromMinutes(10);
		}
		/// <summary>
		/// Lists orders, then fetches each one again individually, so one call costs 1 + N
		/// requests. An order whose single fetch returns 404 is dropped. For example, three listed
		/// ids with one 404 give two orders, while the original ListMeta is still returned.
		/// </summary>
		public async Task<ShopMonkeyResponse<SMRepairOrder>.ListSuccess> GetRepairOrdersAsync(
			SMLocationId locationId,
			RepairOrderListParameters parameters,
			CancellationToken cancellationToken = default
		) {
			// The caller's parameters object is mutated in place. A missing LocationId takes
			// locationId, and a different one throws (ordinal, case-sensitive comparison).
			if (parameters == null) {
				parameters = new RepairOrderListParameters { LocationId = locationId };
			} else {
				if (parameters.LocationId is null) parameters.LocationId = locationId;
				else if (!StringComparer.Ordinal.Equals(locationId.Value, (string)parameters.LocationId)) throw new ArgumentException("ShopId specified twice with different values: \"{0}\" vs \"{1}\".".FmtInv(parameters.LocationId, locationId), nameof(locationId));
			}
			// SortDirection is forced to Desc only when no sort field was given. An explicit Sort2
			// keeps the caller's direction.
			if (parameters.Sort2 is null) {
				parameters.Sort2 = RepairOrderOrderBy.CreatedDate;
				parameters.SortDirection = OrderByDir.Desc;
			}

			var result = await RequireListResponseAsync<SMRepairOrder>(
				(h, ct) => h.DoShopMonkeyEntityRequestAsync<SMRepairOrder>(
					HttpMethod.Get, "/v3/order", parameters, useEntityQueryOr: false, ct
				),
				cancellationToken
			).ConfigureAwait(false);

			var orders = new List<SMRepairOrder>();
			foreach (var order in result.Data) {
				// Runs sequentially; each fetch goes through the full authentication and retry
				// path.
				var full = await GetRepairOrderAsync((string)order.OrderId, cancellationToken).ConfigureAwait(false);
				if (full != null) orders.Add(full);
			}
			// The body, URI and status come from the list request, not from the individual
			// fetches.
			return new ShopMonkeyResponse<SMRepairOrder>.ListSuccess(orders, result.ListMeta, result.RequestUri, result.ResponseStatus, result.JsonResponseBody!);
		}

		/// <summary>
		/// Returns null on 404. orderId is appended to the path unescaped.
		/// </summary>
		public async Task<SMRepairOrder> GetRepairOrderAsync(
			string orderId,
			CancellationToken cancellationToken = default
		)
		 => await RequestMaybe404Async<SMRepairOrder>(
				(h, ct) => h.DoShopMonkeyEntityRequestAsync<SMRepairOrder>(HttpMethod.Get, "/v3/order/" + orderId, ct),
				cancellationToken
			).ConfigureAwait(false);
		/// <summary>
		/// Returns null when the customer is not found.
		/// </summary>
		public async Task<SMCustomer> GetCustomerAsync(
			string customerId,
			CancellationToken cancellationToken = default
		)
		 => await RequestMaybe404Async<SMCustomer>(
				(h, ct) => h.DoShopMonkeyEntityRequestAsync<SMCustomer>(HttpMethod.Get, "/v3/customer/" + customerId, ct),
				cancellationToken
			).ConfigureAwait(false);

		/// <summary>
		/// Search is a POST with useEntityQueryOr set. The location merge matches
		/// GetRepairOrdersAsync, but the exception message omits the two values.
		/// </summary>
		public async Task<ShopMonkeyResponse<SMCustomer>.ListSuccess> GetCustomersAsync(
			SMLocationId locationId,
			CustomerListParameters parameters,
			CancellationToken cancellationToken = default
		)
		{
			if (parameters == null) { parameters = new CustomerListParameters { LocationId = locationId }; }
			else {
				if (parameters.LocationId is null) parameters.LocationId = locationId;
				else if (!StringComparer.Ordinal.Equals((string)locationId, (string)parameters.LocationId)) throw new ArgumentException("ShopId specified twice with different values.", nameof(locationId));
			}

			return await RequireListResponseAsync<SMCustomer>(
				(h, ct) => h.DoShopMonkeyEntityRequestAsync<SMCustomer>(
					HttpMethod.Post, "/v3/customer/search", parameters, useEntityQueryOr: true, ct
				),
				cancellationToken
			).ConfigureAwait(false);
		}

		/// <summary>
		/// Returns null when the vehicle does not exist.
		/// </summary>
		public async Task<SMVehicle> GetVehicleAsync(
			SMVehicleId vehicleId,
			CancellationToken cancellationToken = default
		)
		 => await RequestMaybe404Async<SMVehicle>(
				(h, ct) => h.DoShopMonkeyEntityRequestAsync<SMVehicle>(HttpMethod.Get, "/v3/vehicle/" + (string)vehicleId, ct),
				cancellationToken
			).ConfigureAwait(false);

		/// <summary>
		/// Same location merge as the other list calls, sent as a GET with useEntityQueryOr off.
		/// </summary>
		public async Task<ShopMonkeyResponse<SMVehicle>.ListSuccess> GetVehiclesAsync(
			SMLocationId locationId,
			VehicleListParameters parameters,
			CancellationToken cancellationToken = default
		) {
			if (parameters == null) { parameters = new VehicleListParameters { LocationId = locationId }; }
			else {
				if (parameters.LocationId is null) parameters.LocationId = locationId;
				else if (!StringComparer.Ordinal.Equals((string)locationId, (string)parameters.LocationId)) throw new ArgumentException("ShopId specified twice with different values.", nameof(locationId));
			}

			return await RequireListResponseAsync<SMVehicle>(
				(h, ct) => h.DoShopMonkeyEntityRequestAsync<SMVehicle>(
					HttpMethod.Get, "/v3/vehicle", parameters, useEntityQueryOr: false, ct
				),
				cancellationToken
			).ConfigureAwait(false);
		}

		/// <summary>
		/// Gets ShopMonkey's list of locations for the current user.
		/// The "companyLocations" property is the first option used if it has any entries; otherwise the "locations" property is used.
		/// </summary>
		public async Task<IReadOnlyList<SMLocationInfo>> GetCurrentUserLocationsAsync(
			bool useCache,
			CancellationToken cancellationToken = default
		) {
			// The cache is used only if the last login response has a non-empty list. If it is
			// null or both lists are empty, the method falls through to a live "/v3/user/me" call.
			// ToList returns a copy, so callers cannot change the cached response.
			AuthResponse? lastAuthUserResponseLocal;
			if (useCache) {
				lock (stateLock) lastAuthUserResponseLocal = lastAuthUserResponse;

				if (lastAuthUserResponseLocal != null) {
					if (lastAuthUserResponseLocal.User.CompanyLocations?.Count > 0) return lastAuthUserResponseLocal.User.CompanyLocations.ToList();
					if (lastAuthUserResponseLocal.User.Locations?.Count > 0) return lastAuthUserResponseLocal.User.Locations.ToList();
				}
			}

			var user = await RequireRequestResponseAsync<SMUser>(
				(h, ct) => h.DoShopMonkeyEntityRequestAsync<SMUser>(HttpMethod.Get, "/v3/user/me", ct),
				cancellationToken
			).ConfigureAwait(false);

			if (user.CompanyLocations?.Count > 0) return user.CompanyLocations.ToList();
			if (user.Locations?.Count > 0) return user.Locations.ToList();
			// Neither list has entries. The user is re-serialized and attached to the exception's
			// Data for diagnosis.
			var userJsonString = JsonConvert.SerializeObject(user, Formatting.Indented);
			throw new UserReadableException("Unable to get ShopMonkey Shop List: User object lacks expected Locations properties. (See this exception's Data property for (reconstituted) JSON.")
				.SetData("SMUser", userJsonString);
		}

		/// <summary>
		/// Unlike the other list calls, no location is merged; parameters are sent as given.
		/// </summary>
		public async Task<ShopMonkeyResponse<Appointment>.ListSuccess> GetAppointmentsAsync(
			AppointmentListParameters parameters,
			CancellationToken cancellationToken = default
		)
		 => await RequireListResponseAsync<Appointment>(
				(h, ct) => h.DoShopMonkeyEntityRequestAsync<Appointment>(
					HttpMethod.Post, "/v3/appointment/search", parameters, useEntityQueryOr: true, ct
				),
				cancellationToken
			).ConfigureAwait(false);

		public async Task<ShopMonkeyResponse<WorkflowStatus>.ListSuccess> GetWorkflowStatusesAsync(
			CancellationToken cancellationToken = default
		)
		 => await RequireListResponseAsync<WorkflowStatus>(
				(h, ct) => h.DoShopMonkeyEntityRequestAsync<WorkflowStatus>(HttpMethod.Get, "/v3/workflow_status", ct),
				cancellationToken
			).ConfigureAwait(false);

		/// <summary>
		/// Written only under stateLock. The public getter reads without the lock, so a caller may
		/// see a state that is changing.
		/// </summary>
		public ShopMonkeyClientState State { get; private set; }

		/// <summary>
		/// Shared sequence: decide the action, obtain a token, send with one possible retry. Any
		/// variant other than Success, including NotFound, throws.
		/// </summary>
		private async Task<T> RequireRequestResponseAsync<T>(
			Func<HttpClient, CancellationToken, Task<ShopMonkeyResponse<T>>> requestFunc, CancellationToken cancellationToken
		) where T : class {
			var action = GetRequestActionForAttempt1();
			var bearerToken = await EnsureAuthenticatedAsync(action, cancellationToken).ConfigureAwait(false);
			var resp = await DoRequestFirstAttemptAsync(bearerToken, requestFunc, cancellationToken).ConfigureAwait(false);
			
			if (resp is ShopMonkeyResponse<T>.Success success) return success.Response;

			throw CreateUnexpectedResponseException(resp, "Success");
		}

		/// <summary>
		/// Like RequireRequestResponseAsync, but only a ListSuccess is accepted.
		/// </summary>
		private async Task<ShopMonkeyResponse<T>.ListSuccess> RequireListResponseAsync<T>(
			Func<HttpClient, CancellationToken, Task<ShopMonkeyResponse<T>>> requestFunc, CancellationToken cancellationToken
		) where T : class {
			var action = GetRequestActionForAttempt1();
			var bearerToken = await EnsureAuthenticatedAsync(action, cancellationToken).ConfigureAwait(false);
			var resp = await DoRequestFirstAttemptAsync(bearerToken, requestFunc, cancellationToken).ConfigureAwait(false);

			if (resp is ShopMonkeyResponse<T>.ListSuccess success) return success;

			throw CreateUnexpectedResponseException(resp, "ListSuccess");
		}

		/// <summary>
		/// For responses expected to return either success or 404, only.
		/// </summary>
		private async Task<T> RequestMaybe404Async<T>(
			Func<HttpClient, CancellationToken, Task<ShopMonkeyResponse<T>>> requestFunc, CancellationToken cancellationToken
		) where T : class {
			var action = GetRequestActionForAttempt1();
			var bearerToken = await EnsureAuthenticatedAsync(action, cancellationToken).ConfigureAwait(false);
			var resp = await DoRequestFirstAttemptAsync(bearerToken, requestFunc, cancellationToken).ConfigureAwait(false);

			if (resp is ShopMonkeyResponse<T>.Success success) return success.Response;
			if (resp is ShopMonkeyResponse<T>.NotFound) return null;

			throw CreateUnexpectedResponseException(resp, "Success or NotFound");
		}

		/// <summary>
		/// Builds the exception text from the response variant, URI, numeric and named status, and
		/// compact JSON body. A 1500-character body keeps its first 1000 characters plus the
		/// truncation marker.
		/// </summary>
		private static InvalidOperationException CreateUnexpectedResponseException<T>(ShopMonkeyResponse<T> resp, string expected) where T : class {
			const int kMaxValue = 1000;
			var jsonResponseStr = resp.JsonResponseBody?.ToString(Formatting.None) ?? "(no body)";
			if (jsonResponseStr.Length > kMaxValue) jsonResponseStr = jsonResponseStr.Substring(0, kMaxValue) + "… (truncated)";

			return new InvalidOperationException($"Expected ShopMonkey response of {expected} but got {resp.GetType().Name}. RequestUri: {resp.RequestUri}. ResponseStatus: {(int)resp.ResponseStatus} {resp.ResponseStatus}. ResponseBody: {jsonResponseStr}");
		}

		/// <returns>
		/// <see cref="ShopMonkeyRequestAction.FirstAuthenticateThenRequest"/> : This caller must authenticate first, then make the request.
		/// <see cref="ShopMonkeyRequestAction.WaitForAuthentication"/> : Another request is already performing authentication. Wait to receive the bearer token via the authentication signal.
		/// <see cref="ShopMonkeyRequestAction.Proceed"/> : The client is authenticated; the request uses the current bearer token.
		/// <see cref="ShopMonkeyRequestAction.CannotContinue"/> : Authentication has failed; no request can be made.
		/// </returns>
		private ShopMonkeyRequestAction GetRequestActionForAttempt1() {
			// Because the switch runs under the lock, only the first caller to see Unauthenticated
			// gets FirstAuthenticateThenRequest. Callers that arrive after it see Authenticating
			// and wait.
			lock (stateLock) switch (State) {
				case ShopMonkeyClientState.Unauthenticated:
					State = ShopMonkeyClientState.Authenticating;
					// Toggle the reset event's auto-reset status to "Blocking Awaiters" so that other threads/tasks requesting this method while we are authenticating will block until we're done.
					authenticationSignal.BlockAwaiters();
					return ShopMonkeyRequestAction.FirstAuthenticateThenRequest;

				case ShopMonkeyClientState.Authenticating:
					return ShopMonkeyRequestAction.WaitForAuthentication;

				case ShopMonkeyClientState.Authenticated:
					return ShopMonkeyRequestAction.Proceed;

				case ShopMonkeyClientState.AuthenticationFailed:
					return ShopMonkeyRequestAction.CannotContinue;
				default: throw ExhaustiveMatching.ExhaustiveMatch.Failed(State);
			}
		}

		/// <summary>
		/// Turns the action from either attempt into a bearer token, or throws when no token can be
		/// had.
		/// </summary>
		private async Task<string> EnsureAuthenticatedAsync(ShopMonkeyRequestAction action, CancellationToken cancellationToken) {
			switch (action) {
				case ShopMonkeyRequestAction.FirstAuthenticateThenRequest:
					return await AuthenticateAsync(cancellationToken).ConfigureAwait(false);

				case ShopMonkeyRequestAction.WaitForAuthentication:
					var signalTask = authenticationSignal.AsTask;
					// The delay carries the cancellation token. If cancellation fires, the delay
					// task finishes first and a TimeoutException is thrown instead of an
					// OperationCanceledException.
					const int waitSeconds = 30;
					var waitTask = Task.Delay(TimeSpan.FromSeconds(waitSeconds), cancellationToken);
					if (await Task.WhenAny(signalTask, waitTask).ConfigureAwait(false) == signalTask) return await signalTask.ConfigureAwait(false);
					throw new TimeoutException($"The {nameof(authenticationSignal)} Task failed to complete within {waitSeconds} seconds.");

				case ShopMonkeyRequestAction.Proceed:
					// Proceed is only returned in the Authenticated state, which AuthenticateAsync
					// sets together with a current token.
					if (tokens.TryGetCurrentToken(out string bearerToken)) return bearerToken;
					throw new InvalidOperationException($"Could not get currentToken even though client should be authenticated.");

				case ShopMonkeyRequestAction.CannotContinue:
					// Nothing in this class leaves AuthenticationFailed, so every later call ends
					// here.
					throw new UserReadableException($"ShopMonkey authentication failed. Requests to the service cannot be made without restarting the application with updated saved client credentials.");

				default: throw ExhaustiveMatching.ExhaustiveMatch.Failed(action);
			}
		}

		/// <summary>
		/// Sends once with the token the caller obtained. Only an ExpiredAccessToken response
		/// triggers the single retry; every other variant is returned for the caller to classify.
		/// </summary>
		private async Task<ShopMonkeyResponse<T>> DoRequestFirstAttemptAsync<T>(
			string bearerToken, Func<HttpClient, CancellationToken, Task<ShopMonkeyResponse<T>>> requestFunc, CancellationToken cancellationToken
		) where T : class {
			// Update mainHttpClient to use specific Bearer Token for this request, because other requests may be changing the client's state at the same time.
			mainHttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);

			var response = await requestFunc.Invoke(mainHttpClient, cancellationToken).ConfigureAwait(false);
			
			if (response is ShopMonkeyResponse<T>.ExpiredAccessToken) {
				var secondAttemptAction = GetRequestActionForAttempt2(bearerToken);
				var secondAttemptBearerToken = await EnsureAuthenticatedAsync(secondAttemptAction, cancellationToken).ConfigureAwait(false);
				return await DoRequestSecondAttemptAsync(secondAttemptBearerToken, requestFunc, cancellationToken).ConfigureAwait(false);
			}
			return response;
		}
		/// <summary>
		/// Decides under the lock how a caller whose token just expired gets a new one. Example:
		/// callers A and B both used token T1. A arrives first, expires T1, moves the state to
		/// Authenticating and re-authenticates. B then sees Authenticating, or after A finishes
		/// sees current token T2 ≠ T1, and waits.
		/// </summary>
		private ShopMonkeyRequestAction GetRequestActionForAttempt2(string bearerTokenUsed) {
			lock (stateLock) {
				var tokenUsedIsCurrentToken = tokens.TryGetCurrentToken(out var currentBearerToken) && currentBearerToken == bearerTokenUsed;
				// The used token is expired in the history in every branch, even when it is no
				// longer the current one.
				var expireResult = tokens.ExpireToken(bearerTokenUsed);

				switch (State) {
					case ShopMonkeyClientState.Authenticated:
						if (tokenUsedIsCurrentToken) {
							if (expireResult == ExpireTokenResult.TokenNowExpired) {
								State = ShopMonkeyClientState.Authenticating;
							// Toggle the reset event's auto-reset status to "Blocking Awaiters" so that other threads/tasks requesting this method while we are authenticating will block until we're done.
							authenticationSignal.BlockAwaiters();
								return ShopMonkeyRequestAction.FirstAuthenticateThenRequest;
							} else {
								// The current token was used but the history did not report it
								// newly expired; the state is left unchanged and the caller fails.
								throw new InvalidOperationException($"{nameof(tokenUsedIsCurrentToken)} == true && {nameof(expireResult)} == {expireResult}");
							}
						} else {
							return ShopMonkeyRequestAction.WaitForAuthentication;
						}
					case ShopMonkeyClientState.Authenticating:
						return ShopMonkeyRequestAction.WaitForAuthentication;

					// No login has happened, or the last one failed; retrying cannot succeed.
					case ShopMonkeyClientState.Unauthenticated:
					case ShopMonkeyClientState.AuthenticationFailed: // This probably can't ever happen.
						return ShopMonkeyRequestAction.CannotContinue;
						
					default: throw ExhaustiveMatching.ExhaustiveMatch.Failed(State);
				}
			}
		}
		/// <summary>
		/// Second and last try. If the refreshed token is also rejected, the whole client moves to
		/// AuthenticationFailed for all callers, not just this one.
		/// </summary>
		private async Task<ShopMonkeyResponse<T>> DoRequestSecondAttemptAsync<T>(
			string bearerToken, Func<HttpClient, CancellationToken, Task<ShopMonkeyResponse<T>>> requestFunc, CancellationToken cancellationToken
		) where T : class {
			// Update mainHttpClient to use specific Bearer Token for this request, because other requests may be changing the client's state at the same time.
			mainHttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);

			var response = await requestFunc.Invoke(mainHttpClient, cancellationToken).ConfigureAwait(false);

			if (response is ShopMonkeyResponse<T>.ExpiredAccessToken) {
				lock (stateLock) {
					State = ShopMonkeyClientState.AuthenticationFailed;

					// Expires the token only if it is still current. Both branches throw; the
					// messages only tell apart whether another caller had already replaced the
					// token.
					if (tokens.TryGetCurrentToken(out string currentBearerToken) && currentBearerToken == bearerToken) {
						tokens.ExpireToken(currentBearerToken);
						throw new InvalidOperationException("ShopMonkey request failed with another authX error even after renewing Bearer Token.");
					} else
						throw new InvalidOperationException("ShopMonkey request failed with another authX, though the second request was not using the current token. This should never happen.");
				}
			}
			return response;
		}

		/// <summary>
		/// Called only by the caller that moved the state to Authenticating. Every other caller
		/// depends on it to either release the signal or cancel it.
		/// </summary>
		private async Task<string> AuthenticateAsync(CancellationToken cancellationToken) {
			try {
				var authResponse = await tokenHttpClient.GetAccessTokenAsync(this.userName, this.password, cancellationToken).ConfigureAwait(false);
				lock (stateLock) {
					lastAuthUserResponse = authResponse;
					// The token, the cached response and the Authenticated state are set in one
					// lock. Attempt-2 logic therefore never sees Authenticated without the
					// matching current token.
					tokens.SetNewCurrentToken(authResponse.Token);
					State = ShopMonkeyClientState.Authenticated;
				}
				// Released outside the lock, after the state is Authenticated, so resumed waiters
				// and new callers both act on the new token.
				authenticationSignal.UnblockAwaiters(authResponse.Token);
				return authResponse.Token;
			} catch (Exception x) {
				// On failure the cached login response is cleared and the client becomes
				// AuthenticationFailed. The signal is cancelled with the exception so waiters do
				// not sit out their 30-second timeout, and the exception is rethrown to this
				// caller.
				lock (stateLock) {
					lastAuthUserResponse = null;
					State = ShopMonkeyClientState.AuthenticationFailed;
				}
				authenticationSignal.Cancel(x);
				throw;
			}
		}
	}
}
