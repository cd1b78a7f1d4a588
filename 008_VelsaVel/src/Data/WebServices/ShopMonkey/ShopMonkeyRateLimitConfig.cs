/*
 * Reads throttling settings from an optional JSON file and applies them in a DelegatingHandler
 * that limits outgoing requests with one sliding-window limiter shared across the process.
 * SendAsync passes login requests straight through. For other requests it waits up to
 * MaxWaitSeconds for a permit and turns a timeout or a full queue into a synthetic 503 rather than
 * an exception. With a permit held, SendWithRetryAsync sends fresh copies of the request and backs
 * off exponentially on each 429.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.RateLimiting;
using System.Threading.Tasks;

namespace VelsaVel.Data.WebServices.ShopMonkey {
	public sealed class ShopMonkeyRateLimitConfig {
		public int RequestsPerMinute { get; set; } = 200;
		public int MaxWaitSeconds { get; set; } = 60;
		public bool RetryOn429 { get; set; } = true;
		public int MaxRetries { get; set; } = 3;
		public int MaxBackoffSeconds { get; set; } = 60;
		public int SegmentsPerWindow { get; set; } = 6; // Sliding window segments (tune for smoothness)
		public int QueueLimit { get; set; } = 100;      // Max requests waiting for a permit

		/// <summary>
		/// Uses the given directory, or the application base directory if none is given. A missing
		/// file, an unreadable file, bad JSON or a JSON null all yield the defaults, and properties
		/// absent from the file keep their initializer values.
		/// </summary>
		public static ShopMonkeyRateLimitConfig Load(string? directoryPath = null) {
			string path = Path.Combine(directoryPath ?? AppDomain.CurrentDomain.BaseDirectory, "ShopMonkeyRateLimitConfig.json");
			if(File.Exists(path)) {
				try {
					var json = File.ReadAllText(path);
					return JsonConvert.DeserializeObject<ShopMonkeyRateLimitConfig>(json) ?? new ShopMonkeyRateLimitConfig();
				} catch {
					return new ShopMonkeyRateLimitConfig();
				}
			}
			return new ShopMonkeyRateLimitConfig();
		}
	}

	public sealed class ShopMonkeyRateLimitHandler : DelegatingHandler {
		private static readonly object _initLock = new object();
		/// <summary>
		/// This field is static, so every handler shares one limiter. It is built once, under
		/// double-checked locking, from the first handler's config; the limiter settings of later
		/// configs have no effect.
		/// </summary>
		private static RateLimiter? _rateLimiter;

		private readonly ShopMonkeyRateLimitConfig _config;

		public ShopMonkeyRateLimitHandler(ShopMonkeyRateLimitConfig config) {
			_config = config ?? throw new ArgumentNullException(nameof(config));
			if(_rateLimiter == null) {
				lock(_initLock) {
					if(_rateLimiter == null) {
						// With the defaults, 200 permits per one-minute window split into 6
						// segments of 10 seconds: permits used in a segment come back when the
						// window slides past it.
						_rateLimiter = new SlidingWindowRateLimiter(new SlidingWindowRateLimiterOptions {
							PermitLimit = _config.RequestsPerMinute,
							Window = TimeSpan.FromMinutes(1),
							SegmentsPerWindow = _config.SegmentsPerWindow,
							QueueLimit = _config.QueueLimit,
							QueueProcessingOrder = QueueProcessingOrder.OldestFirst
						});
					}
				}
			}
		}

		protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken) {
			// Rate limit is for resource requests only; do not count the authentication request.
			if(request.RequestUri?.AbsolutePath.Contains("/v3/auth/login") == true) {
				return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
			}

			// The linked token fires when the caller cancels or after MaxWaitSeconds. The catch
			// filter below separates the two cases, so only the timeout becomes a 503 and a
			// caller's cancellation still propagates.
			using var waitCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
			waitCts.CancelAfter(TimeSpan.FromSeconds(_config.MaxWaitSeconds));

			var waitTimer = System.Diagnostics.Stopwatch.StartNew();
			RateLimitLease lease;
			try {
				lease = await _rateLimiter!.AcquireAsync(1, waitCts.Token).ConfigureAwait(false);
			} catch(OperationCanceledException) when(!cancellationToken.IsCancellationRequested) {
				waitTimer.Stop();
				LogToEventLog($"ShopMonkey rate limit: timed out waiting {waitTimer.ElapsedMilliseconds}ms for a permit. URI: {request.RequestUri}");
				return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable) {
					ReasonPhrase = "Rate limit wait timeout",
					Content = new StringContent("", Encoding.UTF8, "text/plain")
				};
			}

			waitTimer.Stop();
			// The permit is held until the whole retry loop ends, so one permit covers every
			// attempt, including the backoff delays.
			using(lease) {
				if(!lease.IsAcquired) {
					LogToEventLog($"ShopMonkey rate limit: request rejected (queue full) after waiting {waitTimer.ElapsedMilliseconds}ms. URI: {request.RequestUri}");
					return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable) {
						ReasonPhrase = "Rate limit queue full",
						Content = new StringContent("", Encoding.UTF8, "text/plain")
					};
				}

				// The flag is set on the original request before cloning, so every attempt copy
				// carries it.
				if(waitTimer.ElapsedMilliseconds > 50) {
					request.Properties["WebService.WasThrottled"] = true;
				}

				if(waitTimer.ElapsedMilliseconds > 500) {
					LogToEventLog($"ShopMonkey rate limit: request waited {waitTimer.ElapsedMilliseconds}ms for a permit. URI: {request.RequestUri}");
				}

				return await SendWithRetryAsync(request, cancellationToken).ConfigureAwait(false);
			}
		}

		private async Task<HttpResponseMessage> SendWithRetryAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken) {
			// maxRetries counts extra attempts. The defaults allow up to 4 sends; with RetryOn429
			// false there is exactly one.
			int maxRetries = _config.RetryOn429 ? _config.MaxRetries : 0;
			int attempt = 0;

			while(attempt <= maxRetries) {
				var clone = await CloneRequestAsync(request).ConfigureAwait(false);
				clone.Properties["WebService.RetryAttemptNumber"] = attempt;

				var response = await base.SendAsync(clone, cancellationToken).ConfigureAwait(false);

				if(response.StatusCode != (HttpStatusCode)429) {
					return response;
				}

				// The final 429 is returned to the caller unchanged.
				if(attempt == maxRetries) {
					return response;
				}

				int jitter;
				// Random is not thread-safe, so the shared instance is used only under a lock on
				// itself.
				lock(_jitterRandom) jitter = _jitterRandom.Next(1000);
				// The delay is 2^(attempt+1) seconds plus 0–999 ms of jitter, capped at
				// MaxBackoffSeconds. Attempt 0 waits 2.0–2.999 s, attempt 1 waits 4.0–4.999 s and
				// attempt 2 waits 8.0–8.999 s.
				var delay = TimeSpan.FromMilliseconds(
					Math.Min(
						Math.Pow(2, attempt + 1) * 1000 + jitter,
						_config.MaxBackoffSeconds * 1000
					)
				);

				await Task.Delay(delay, cancellationToken).ConfigureAwait(false);
				attempt++;
			}

			// Defensive fallback. Should be unreachable because loop always returns earlier.
			return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable) {
				Content = new StringContent("", Encoding.UTF8, "text/plain")
			};
		}

		/// <summary>
		/// Any failure to write the entry is swallowed, so logging never affects the request.
		/// </summary>
		private static void LogToEventLog(string message) {
			try {
				using(var eventLog = new System.Diagnostics.EventLog("DALREVO Connector", ".", "VelsaVelService")) {
					eventLog.WriteEntry(message, System.Diagnostics.EventLogEntryType.Warning);
				}
			} catch {
			}
		}

		/// <summary>
		/// Each attempt gets its own message. The content is buffered to bytes so it can be copied
		/// again for every attempt, and its headers, such as Content-Type, are copied separately
		/// because ByteArrayContent starts without them.
		/// </summary>
		private static async Task<HttpRequestMessage> CloneRequestAsync(HttpRequestMessage original) {
			var clone = new HttpRequestMessage(original.Method, original.RequestUri) {
				Version = original.Version
			};

			foreach(var header in original.Headers) {
				clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
			}

			if(original.Content != null) {
				var bytes = await original.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				clone.Content = new ByteArrayContent(bytes);

				foreach(var header in original.Content.Headers) {
					clone.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}

			foreach(var kvp in original.Properties) {
				clone.Properties[kvp.Key] = kvp.Value;
			}

			return clone;
		}

		private static readonly Random _jitterRandom = new Random();
	}
}
