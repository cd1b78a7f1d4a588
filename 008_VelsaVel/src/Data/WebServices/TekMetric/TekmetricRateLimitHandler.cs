/*
 * Throttles outgoing TekMetric requests with a process-wide sliding-window limiter and retries
 * replies with status 429 using exponential backoff. SendAsync lets token requests bypass the
 * limiter, waits up to MaxWaitSeconds for one permit, returns a synthetic 503 on timeout or a full
 * queue, flags and logs slow waits, and then hands off to SendWithRetryAsync. Each attempt sends a
 * clone of the request so it can be resent, with the attempt number stored in the clone's
 * properties.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.RateLimiting;
using System.Threading.Tasks;

namespace VelsaVel.Data.WebServices.TekMetric
{
  public sealed class TekmetricRateLimitHandler : DelegatingHandler
  {
    private readonly TekmetricRateLimitConfig _config;
    /// <summary>
    /// Static, so every handler instance shares one limiter; the first constructed instance's
    /// RequestsPerMinute, SegmentsPerWindow and QueueLimit fix it for the process, while later
    /// configs still govern waits and retries.
    /// </summary>
    private static RateLimiter? _rateLimiter;
    private static readonly object _initLock = new object();
    private static readonly Random _jitterRandom = new Random();

    public TekmetricRateLimitHandler(TekmetricRateLimitConfig config)
    {
      _config = config ?? throw new ArgumentNullException(nameof(config));

      if (_rateLimiter == null)
      {
        lock (_initLock)
        {
          // Checked again inside the lock so two handlers constructed at once don't both create a
          // limiter.
          if (_rateLimiter == null)
          {
            // With the defaults, 200 permits per minute over 6 segments means the window slides
            // every 10 seconds.
            _rateLimiter = new SlidingWindowRateLimiter(new SlidingWindowRateLimiterOptions
            {
              PermitLimit = _config.RequestsPerMinute,
              Window = TimeSpan.FromMinutes(1),
              SegmentsPerWindow = _config.SegmentsPerWindow, //6 -- More segments smooths the window sliding (default is 2)
              QueueLimit = _config.QueueLimit,               // Large read queues per client instance are possible
              QueueProcessingOrder = QueueProcessingOrder.OldestFirst
            });
          }
        }
      }
    }

    /// <summary>
    /// Token requests, such as those from GetAccessTokenAsync, bypass both the limiter and the
    /// retry loop.
    /// </summary>
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
      // Skip rate limiting for the token endpoint
      if (request.RequestUri?.AbsolutePath.Contains("/api/v1/oauth/token") ?? false)
        return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

      // Link a timeout into the wait. If no permit is granted within MaxWaitSeconds,
      // the wait is cancelled and a 503 is returned rather than queuing forever.
      using var waitCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
      waitCts.CancelAfter(TimeSpan.FromSeconds(_config.MaxWaitSeconds));

      var waitTimer = Stopwatch.StartNew();

      RateLimitLease lease;
      // Only the timeout is caught; when the caller's own token was cancelled, the
      // OperationCanceledException propagates unchanged.
      try
      {
        lease = await _rateLimiter!.AcquireAsync(1, waitCts.Token).ConfigureAwait(false);
      }
      catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
      {
        // Timed out waiting for a permit — caller gets a 503, not an unhandled exception
        waitTimer.Stop();
        LogToEventLog($"TekMetric rate limit: timed out waiting {waitTimer.ElapsedMilliseconds}ms for a permit. URI: {request.RequestUri}");
        return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)
        {
          ReasonPhrase = "Rate limit wait timeout",
          Content = new StringContent("", Encoding.UTF8, "text/plain")
        };
      }

      waitTimer.Stop();

      // One permit covers the first send and all of its retries.
      using (lease)
      {
        // If the queue was full, the lease is invalid — return 503 rather than proceeding
        if (!lease.IsAcquired)
        {
          LogToEventLog($"TekMetric rate limit: request rejected (queue full) after waiting {waitTimer.ElapsedMilliseconds}ms. URI: {request.RequestUri}");
          return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)
          {
            ReasonPhrase = "Rate limit queue full",
            Content = new StringContent("", Encoding.UTF8, "text/plain")
          };
        }

        // WasThrottled: true only if we waited > 50ms (not clock jitter)
        // SLA: log any request that waited over 500ms
        if (waitTimer.ElapsedMilliseconds > 50)
          request.Properties["WebService.WasThrottled"] = true;

        if (waitTimer.ElapsedMilliseconds > 500)
          LogToEventLog($"TekMetric rate limit: request waited {waitTimer.ElapsedMilliseconds}ms for a permit. URI: {request.RequestUri}");

        return await SendWithRetryAsync(request, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// MaxRetries counts extra sends, so the default of 3 allows up to 4; with RetryOn429 false
    /// exactly one send is made.
    /// </summary>
    private async Task<HttpResponseMessage> SendWithRetryAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
      int maxRetries = _config.RetryOn429 ? _config.MaxRetries : 0;
      int attempt = 0;

      while (attempt <= maxRetries)
      {
        // A fresh clone per attempt, because an HttpRequestMessage can't be sent twice.
        var cloned = await CloneRequestAsync(request).ConfigureAwait(false);
        cloned.Properties["WebService.RetryAttemptNumber"] = attempt;

        var response = await base.SendAsync(cloned, cancellationToken).ConfigureAwait(false);

        if (response.StatusCode != (HttpStatusCode)429)
          return response;

        if (attempt == maxRetries)
          return response;

        int jitterMs;
        // Locked because Random isn't safe for concurrent use and this instance is shared by all
        // handlers.
        lock (_jitterRandom)
          jitterMs = _jitterRandom.Next(1000);

        // Backoff is 2^(attempt+1) seconds plus 0–999 ms jitter, capped at MaxBackoffSeconds:
        // attempt 0 waits 2000–2999 ms, attempt 1 4000–4999 ms, attempt 2 8000–8999 ms; with a
        // 5-second cap attempt 2 would wait 5000 ms.
        double delayMs = Math.Min((Math.Pow(2, attempt + 1) * 1000) + jitterMs, _config.MaxBackoffSeconds * 1000);

        await Task.Delay(TimeSpan.FromMilliseconds(delayMs), cancellationToken).ConfigureAwait(false);

        attempt++;
      }

      // Reached only when maxRetries is negative, e.g. MaxRetries of -1 in the config file, since
      // the loop body then never runs.
      return new HttpResponseMessage(HttpStatusCode.ServiceUnavailable)
      {
        Content = new StringContent("", Encoding.UTF8, "text/plain")
      };
    }

    /// <summary>
    /// Writes a warning to the named event log on the local machine; any failure, such as a missing
    /// source or lacking rights, is swallowed.
    /// </summary>
    private static void LogToEventLog(string message)
    {
      try
      {
        using var eventLog = new System.Diagnostics.EventLog("DALREVO Connector", ".", "VelsaVelService");
        eventLog.WriteEntry(message, System.Diagnostics.EventLogEntryType.Warning);
      }
      catch
      {
        // Never let logging crash the rate limiter
      }
    }

    /// <summary>
    /// Copies method, URI, version, headers, properties and the content bytes with their content
    /// headers, giving each attempt its own content object.
    /// </summary>
    private static async Task<HttpRequestMessage> CloneRequestAsync(HttpRequestMessage original)
    {
      var clone = new HttpRequestMessage(original.Method, original.RequestUri)
      {
        Version = original.Version
      };

      foreach (var header in original.Headers)
        clone.Headers.TryAddWithoutValidation(header.Key, header.Value);

      if (original.Content != null)
      {
        var bytes = await original.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        clone.Content = new ByteArrayContent(bytes);

        foreach (var header in original.Content.Headers)
          clone.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
      }

      foreach (var prop in original.Properties)
        clone.Properties[prop.Key] = prop.Value;

      return clone;
    }
  }
}
