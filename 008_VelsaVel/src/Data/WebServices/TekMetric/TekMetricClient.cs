/*
 * Obtains TekMetric bearer tokens on demand, sends API requests with them, and retries a request
 * once when the service rejects its token. Each public method builds a path and parameters and
 * passes a request delegate to RequireRequestResponseAsync or RequestMaybe404Async. Those ask
 * GetRequestActionForAttempt1 what to do, get a token through EnsureAuthenticatedAsync, and call
 * DoRequestFirstAttemptAsync. State and the token history are changed only under stateLock, so
 * concurrent callers authenticate one at a time while the rest wait on authenticationSignal.
 * Nothing here leaves AuthenticationFailed once it is set, so every later request throws.
 */
#nullable enable

using VelsaVel.Data.WebServices.TekMetric.Dtos;
using Meldanor.Utility;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data.WebServices.TekMetric
{
	public sealed class TekMetricClient
	{
		/// <summary>
		/// Named clients taken from the IHttpClientFactory, used only when the constructor gets no
		/// metrics objects.
		/// </summary>
		public const string TokenHttpClientName = "TekMetricClientForAuth";
		public const string MainHttpClientName = "TekMetricClient";

		private const string BearerSchemeName = "Bearer";

		/// <summary>
		/// mainHttpClient carries the shared Authorization header used by every API request;
		/// tokenHttpClient is used only by AuthenticateAsync to fetch tokens.
		/// </summary>
		private readonly HttpClient mainHttpClient, tokenHttpClient;
		private readonly TekMetricClientConfiguration config;

		private readonly object stateLock = new object();
		/// <summary>
		/// Callers that find authentication in progress await this signal, which AuthenticateAsync
		/// releases with the new token or with its exception.
		/// </summary>
		private readonly ReusableResetEvent authenticationSignal = new ReusableResetEvent();
		/// <summary>
		/// Keeps the current token apart from expired ones, so a retry can tell whether the token
		/// it failed with is still the current one.
		/// </summary>
		private readonly BearerTokenHistory tokens = new BearerTokenHistory();

		public TekMetricClient(IHttpClientFactory hcf, TekMetricClientConfiguration config, WebServiceApiMetrics? apiMetrics = null, WebServiceApiMetrics? aggregateMetrics = null)
		{
			if (hcf == null) { throw new ArgumentNullException(nameof(hcf)); }
			this.config = config ?? throw new ArgumentNullException(nameof(config));
			this.State = TekMetricClientState.Unauthenticated;
			// Given any metrics object, the client builds its own handler chains instead of using
			// the factory: API requests pass through rate limiting and then metrics, while token
			// requests pass through metrics only. hcf must still be non-null.
			if (apiMetrics != null || aggregateMetrics != null)
			{
				var rateConfig = TekmetricRateLimitConfig.Load();
				this.mainHttpClient = new HttpClient(new TekmetricRateLimitHandler(rateConfig)
				{
					InnerHandler = new WebServiceMetricsHandler(apiMetrics, aggregateMetrics)
					{
						InnerHandler = new HttpClientHandler(),
					}
				}, disposeHandler: true);

				this.tokenHttpClient = new HttpClient(new WebServiceMetricsHandler(apiMetrics, aggregateMetrics) { InnerHandler = new HttpClientHandler() }, disposeHandler: true);
			}
			else
			{
				this.mainHttpClient = hcf.CreateClient(MainHttpClientName);
				this.tokenHttpClient = hcf.CreateClient(TokenHttpClientName);
			}

			this.mainHttpClient.BaseAddress = this.config.BaseUri;
			this.tokenHttpClient.BaseAddress = this.config.BaseUri;

			// Only API requests get the ten-minute timeout; the token client keeps the timeout it
			// was created with.
			this.mainHttpClient.Timeout = TimeSpan.FromMinutes(10);
		}

		/// <summary>
		/// WARNING: This property is NOT thread-safe. It is only safe to use
		/// it for diagnostics or debugging, such as in unit tests of the fundamental
		/// behavior of the client (e.g. making sure the client can't authenticate
		/// more than once at a time).
		/// </summary>
		public TekMetricClientState State { get; private set; }

		#region Request methods (public API)

		public async Task<ListResponse<RepairOrder>> GetRepairOrdersAsync(int shopId, RepairOrderListParameters? parameters, CancellationToken cancellationToken)
		{
			// Merges the shopId argument into the parameters. For shopId 5: null parameters become
			// a new object with ShopId 5; ShopId null or 5 ends up as 5; ShopId 7 throws
			// ArgumentException.
			if (parameters == null) { parameters = new RepairOrderListParameters() { ShopId = shopId }; }
			else if (parameters.ShopId.HasValue && parameters.ShopId.GetValueOrDefault() != shopId) { throw new ArgumentException("ShopId specified twice with different values.", nameof(shopId)); }
			else { parameters.ShopId = shopId; }

			return await this.RequireRequestResponseAsync((httpClient, ct) => httpClient.DoTekMetricListRequestAsync<RepairOrder>(HttpMethod.Get, "/api/v1/repair-orders", parameters, ct), cancellationToken).ConfigureAwait(false);
		}

		public async Task<Customer?> GetCustomerAsync(int customerId, CancellationToken cancellationToken)
		{
			return await this.RequestMaybe404Async((httpClient, ct) => httpClient.DoTekMetricEntityRequestAsync<Customer>(HttpMethod.Get, "/api/v1/customers/" + customerId.FmtInv(), null, ct), cancellationToken).ConfigureAwait(false);
		}

		public async Task<ListResponse<Customer>> GetCustomersAsync(int shopId, CustomerListParameters? parameters, CancellationToken cancellationToken)
		{
			if (parameters == null) { parameters = new CustomerListParameters() { ShopId = shopId }; }
			else if (parameters.ShopId.HasValue && parameters.ShopId.GetValueOrDefault() != shopId) { throw new ArgumentException("ShopId specified twice with different values.", nameof(shopId)); }
			else { parameters.ShopId = shopId; }

			return await this.RequireRequestResponseAsync((httpClient, ct) => httpClient.DoTekMetricListRequestAsync<Customer>(HttpMethod.Get, "/api/v1/customers", parameters, ct), cancellationToken).ConfigureAwait(false);
		}

		public async Task<Vehicle?> GetVehicleAsync(int vehicleId, CancellationToken cancellationToken)
		{
			return await this.RequestMaybe404Async((httpClient, ct) => httpClient.DoTekMetricEntityRequestAsync<Vehicle>(HttpMethod.Get, "/api/v1/vehicles/" + vehicleId.FmtInv(), null, ct), cancellationToken).ConfigureAwait(false);
		}

		public async Task<ListResponse<Vehicle>> GetVehiclesAsync(int shopId, VehicleListParameters? parameters, CancellationToken cancellationToken)
		{
			if (parameters == null) { parameters = new VehicleListParameters() { ShopId = shopId }; }
			else if (parameters.ShopId.HasValue && parameters.ShopId.GetValueOrDefault() != shopId) { throw new ArgumentException("ShopId specified twice with different values.", nameof(shopId)); }
			else { parameters.ShopId = shopId; }

			return await this.RequireRequestResponseAsync((httpClient, ct) => httpClient.DoTekMetricListRequestAsync<Vehicle>(HttpMethod.Get, "/api/v1/vehicles", parameters, ct), cancellationToken).ConfigureAwait(false);
		}

		public async Task<IReadOnlyList<Dtos.Shop>> GetShopsAsync(CancellationToken cancellationToken)
		{
			return await this.RequireRequestResponseAsync((httpClient, ct) => httpClient.DoTekMetricArrayRequestAsync<Dtos.Shop>(HttpMethod.Get, "/api/v1/shops", null, ct), cancellationToken).ConfigureAwait(false);
		}

		/// <summary>
		/// Unlike the other list methods, takes no shopId, and the parameters object, which may be
		/// null, goes to the request unchanged.
		/// </summary>
		public async Task<ListResponse<Appointment>> GetAppointmentsAsync(AppointmentListParameters? parameters, CancellationToken cancellationToken)
		{
			return await this.RequireRequestResponseAsync((httpClient, ct) => httpClient.DoTekMetricListRequestAsync<Appointment>(HttpMethod.Get, "/api/v1/appointments/", parameters, ct), cancellationToken).ConfigureAwait(false);
		}

		#endregion

		#region Request methods (general-purpose)

		/// <summary>
		/// Use this method for API requests that always return a non-404 result,
		/// such as GET list methods.
		/// </summary>
		private async Task<T> RequireRequestResponseAsync<T>(Func<HttpClient, CancellationToken, Task<TekMetricResponse<T>>> requestFunc, CancellationToken cancellationToken)
			where T : class
		{
			// The order matters: the state check may make this caller the one that authenticates,
			// and only then can a token be fetched and the request sent.
			var action1 = this.GetRequestActionForAttempt1();
			string bearerToken = await this.EnsureAuthenticatedAsync(action1, cancellationToken).ConfigureAwait(false);
			var result = await this.DoRequestFirstAttemptAsync(bearerToken, requestFunc, cancellationToken).ConfigureAwait(false);

			// A NotFound or any other non-success result becomes an InvalidOperationException
			// here; RequestMaybe404Async is the variant that maps NotFound to null.
			if (result is TekMetricResponse<T>.Success success) { return success.Response; }
			else { throw new InvalidOperationException("Expected `TekMetricResponse<T>.Success` response but encountered " + result.GetType().FullName); }
		}

		/// <summary>
		/// Use this method for API requests that may return a 404 result instead of the expected 200 result,
		/// such as GET individual entity methods.
		/// </summary>
		private async Task<T?> RequestMaybe404Async<T>(Func<HttpClient, CancellationToken, Task<TekMetricResponse<T>>> requestFunc, CancellationToken cancellationToken)
			where T : class
		{
			var action1 = this.GetRequestActionForAttempt1();
			string bearerToken = await this.EnsureAuthenticatedAsync(action1, cancellationToken).ConfigureAwait(false);
			var result = await this.DoRequestFirstAttemptAsync(bearerToken, requestFunc, cancellationToken).ConfigureAwait(false);

			if (result is TekMetricResponse<T>.Success success) { return success.Response; }
			else if (result is TekMetricResponse<T>.NotFound) { return null; }
			else { throw new InvalidOperationException("This branch should never be taken."); }
		}

		#endregion

		#region Authentication

		/// <summary>
		/// Determines what to do before the first request attempt, starting
		/// authentication if the client is not yet authenticated.
		/// </summary>
		private TekMetricRequestAction GetRequestActionForAttempt1()
		{
			// Checking and changing State inside one lock means only the first of several
			// concurrent callers sees Unauthenticated and authenticates; the rest get
			// WaitForAuthentication.
			lock (this.stateLock)
			{
				switch (this.State)
				{
					case TekMetricClientState.Unauthenticated:
						this.State = TekMetricClientState.Authenticating;
						// The signal is blocked while the lock is still held, so any caller that
						// later sees Authenticating waits for this round's result.
						this.authenticationSignal.BlockAwaiters();
						return TekMetricRequestAction.FirstAuthenticateThenRequest;

					case TekMetricClientState.Authenticating:
						return TekMetricRequestAction.WaitForAuthentication;

					case TekMetricClientState.Authenticated:
						return TekMetricRequestAction.Proceed;

					case TekMetricClientState.AuthenticationFailed:
						return TekMetricRequestAction.CannotContinue;

					default: throw ExhaustiveMatching.ExhaustiveMatch.Failed(this.State);
				}
			}
		}

		private async Task<string> EnsureAuthenticatedAsync(TekMetricRequestAction action, CancellationToken cancellationToken)
		{
			switch (action)
			{
				case TekMetricRequestAction.FirstAuthenticateThenRequest: return await this.AuthenticateAsync(cancellationToken).ConfigureAwait(false);
				case TekMetricRequestAction.WaitForAuthentication:
					// A waiter gets the token that the authenticating caller hands to the signal,
					// or fails if it does not arrive within 30 seconds.
					var signalTask = this.authenticationSignal.AsTask;
					var timeoutTask = Task.Delay(TimeSpan.FromSeconds(30), cancellationToken);
					var completedFirst = await Task.WhenAny(signalTask, timeoutTask).ConfigureAwait(false);
					if (completedFirst == signalTask) { return await signalTask.ConfigureAwait(false); } else { throw new TimeoutException("The authenticationSignal Task failed to complete within 30 seconds."); }
				case TekMetricRequestAction.Proceed:
					// Proceed assumes State is Authenticated, in which case the history should
					// hold a current token.
					if (this.tokens.TryGetCurrentToken(out var bearerToken)) { return bearerToken; } else { throw new InvalidOperationException("Could not get currentToken even though client should be authenticated."); }
				case TekMetricRequestAction.CannotContinue: throw new UserReadableException("TekMetric authentication failed. Requests to the service cannot be made without restarting the application with updated saved client credentials.");
				default: throw ExhaustiveMatching.ExhaustiveMatch.Failed(action);
			}
		}

		/// <summary>
		/// Cheap check: returns `true` if the given bearer token is already equal to the
		/// `Authorization` header of the given `HttpClient`.
		/// 
		/// Does not create a copy or clone.
		/// </summary>
		private static bool BearerTokenEquals(HttpClient httpClient, string token)
		{
			var authHeaderValue = httpClient.DefaultRequestHeaders.Authorization;
			return authHeaderValue != null
				&& StringComparer.Ordinal.Equals(authHeaderValue.Scheme, BearerSchemeName)
				&& StringComparer.Ordinal.Equals(authHeaderValue.Parameter, token);
		}

		private async Task<TekMetricResponse<T>> DoRequestFirstAttemptAsync<T>(string bearerToken, Func<HttpClient, CancellationToken, Task<TekMetricResponse<T>>> requestFunc, CancellationToken cancellationToken)
			where T : class
		{
			// The Authorization header is replaced only when it differs from the token, so
			// repeated requests with the same token leave the header object as it is.
			if (!BearerTokenEquals(this.mainHttpClient, bearerToken))
			{
				this.mainHttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(BearerSchemeName, bearerToken);
			}
			var result = await requestFunc(this.mainHttpClient, cancellationToken).ConfigureAwait(false);
			// An invalid-token reply gets exactly one retry after reauthentication; every other
			// result, including NotFound, is returned as it is.
			if (result is TekMetricResponse<T>.InvalidAccessToken)
			{
				var action2 = this.GetRequestActionForAttempt2(bearerToken);
				string newBearerToken = await this.EnsureAuthenticatedAsync(action2, cancellationToken).ConfigureAwait(false);
				return await this.DoRequestSecondAttemptAsync(newBearerToken, requestFunc, cancellationToken).ConfigureAwait(false);
			}
			else
			{
				return result;
			}
		}

		private TekMetricRequestAction GetRequestActionForAttempt2(string? bearerTokenUsed)
		{
			lock (this.stateLock)
			{
				// Compared before ExpireToken runs, because expiring the token may change which
				// token is current.
				var tokenUsedIsCurrentToken = this.tokens.TryGetCurrentToken(out var token) && token == bearerTokenUsed;
				var expireResult = this.tokens.ExpireToken(bearerTokenUsed);

				switch (this.State)
				{
					case TekMetricClientState.Authenticated:
						// Example: two requests both fail with token A. The first finds A current,
						// expires it, and reauthenticates. The second finds State Authenticating,
						// or finds a newer token B current, and waits for the signal instead of
						// authenticating again.
						if (tokenUsedIsCurrentToken)
						{
							if (expireResult == ExpireTokenResult.TokenNowExpired)
							{
								this.State = TekMetricClientState.Authenticating;
								this.authenticationSignal.BlockAwaiters();
								return TekMetricRequestAction.FirstAuthenticateThenRequest;
							}
							else
							{
								// Just in case this arises, it will make the unit tests fail so we can investigate.
								throw new InvalidOperationException("tokenUsedIsCurrentToken == true && expireResult == " + expireResult);
							}
						}
						else
						{
							// This means that another task has already triggered reauthentication ahead of us
							return TekMetricRequestAction.WaitForAuthentication;
						}

					case TekMetricClientState.Authenticating:
						// This means that another task has already triggered reauthentication ahead of us
						return TekMetricRequestAction.WaitForAuthentication;

					// Both states make EnsureAuthenticatedAsync throw, so the request is abandoned
					// without a second attempt.
					case TekMetricClientState.Unauthenticated:
					case TekMetricClientState.AuthenticationFailed:
						return TekMetricRequestAction.CannotContinue;

					default: throw ExhaustiveMatching.ExhaustiveMatch.Failed(this.State);
				}
			}
		}

		private async Task<TekMetricResponse<T>> DoRequestSecondAttemptAsync<T>(string bearerToken, Func<HttpClient, CancellationToken, Task<TekMetricResponse<T>>> requestFunc, CancellationToken cancellationToken)
			where T : class
		{
			// The header is set unconditionally because the token normally changed since the first
			// attempt.
			this.mainHttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(BearerSchemeName, bearerToken);
			var result = await requestFunc(this.mainHttpClient, cancellationToken).ConfigureAwait(false);
			if (result is TekMetricResponse<T>.InvalidAccessToken)
			{
				lock (this.stateLock)
				{
					// A second invalid-token reply is terminal: State moves to
					// AuthenticationFailed under the lock, and every later request throws.
					this.State = TekMetricClientState.AuthenticationFailed;
					if (this.tokens.TryGetCurrentToken(out var newToken) && newToken == bearerToken)
					{
						this.tokens.ExpireToken(newToken);
						throw new InvalidOperationException("TekMetric request failed with another invalid_token even after renewing Bearer Token.").SetData("Token", newToken);
					}
					else
					{
						throw new InvalidOperationException("TekMetric request failed with another invalid_token, though the second request was not using the current token. This should never happen.");
					}
				}
			}
			else
			{
				return result;
			}
		}

		private async Task<string> AuthenticateAsync(CancellationToken cancellationToken)
		{
			try
			{
				var response = await this.tokenHttpClient.GetAccessTokenAsync(this.config.ClientId, this.config.ClientSecret, cancellationToken).ConfigureAwait(false);
				// The token is stored and State set together under the lock, before the signal is
				// released, so a caller that then sees Authenticated can read the current token.
				lock (this.stateLock)
				{
					this.tokens.SetNewCurrentToken(response.AccessToken);
					this.State = TekMetricClientState.Authenticated;
				}
				this.authenticationSignal.UnblockAwaiters(response.AccessToken);
				return response.AccessToken;
			}
			catch (Exception exception)
			{
				// Any failure, including cancellation, ends in AuthenticationFailed, and the
				// exception is handed to the signal so waiting callers end with it too before it
				// is rethrown.
				lock (this.stateLock)
				{
					this.State = TekMetricClientState.AuthenticationFailed;
				}
				this.authenticationSignal.Cancel(exception);
				throw;
			}
		}

		#endregion
	}
}
