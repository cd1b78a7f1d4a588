namespace VelsaVel.Data.WebServices;

using System;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// HTTP message handler that tracks web service API calls with metadata for metrics.
/// Reads call metadata from request properties and records the call duration.
/// </summary>
public sealed class WebServiceMetricsHandler : DelegatingHandler
{
    private readonly WebServiceApiMetrics apiMetrics;
    private readonly WebServiceApiMetrics aggregateMetrics;

    /// <summary>
    /// Property keys for request properties that identify if a call is explicit or hidden.
    /// </summary>
    public const string IsExplicitCallKey = "WebService.IsExplicitCall";
    public const string RetryAttemptNumberKey = "WebService.RetryAttemptNumber";
    public const string WasThrottledKey = "WebService.WasThrottled";

    /// <summary>
    /// Initializes a new instance of the <see cref="WebServiceMetricsHandler"/> class.
    /// </summary>
    /// <param name="apiMetrics">Per-shop metrics instance to record API calls (null if per-shop logging is disabled).</param>
    /// <param name="aggregateMetrics">Aggregate metrics instance to record API calls (null if aggregate logging is disabled).</param>
    public WebServiceMetricsHandler(WebServiceApiMetrics apiMetrics, WebServiceApiMetrics aggregateMetrics)
    {
        this.apiMetrics = apiMetrics;
        this.aggregateMetrics = aggregateMetrics;
    }

    /// <summary>
    /// Sends an HTTP request and records metrics with call metadata.
    /// </summary>
    /// <param name="request">The HTTP request being sent.</param>
    /// <param name="cancellationToken">Cancellation token.</param>
    /// <returns>The HTTP response.</returns>
    /// <remarks>
    /// Records all calls with isExplicitCall=false unless the request properties say otherwise.
    /// Retry attempt number and throttling are also taken from the request properties.
    /// </remarks>
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // When neither metrics instance is present, timing is skipped entirely.
        if (this.apiMetrics is null && this.aggregateMetrics is null)
        {
            // No metrics tracking enabled, pass through without overhead
            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }

        // Extract call metadata from request (defaults: isExplicitCall=false, retryAttemptNumber=0, wasThrottled=false)
        bool isExplicitCall = request.Properties.TryGetValue(IsExplicitCallKey, out object isExplicitObj) && isExplicitObj is bool isExplicit && isExplicit;
        int retryAttemptNumber = 0;
        // Only a boxed int is accepted; any other value type leaves the attempt number at 0, so
        // the call is not counted as a retry.
        if (request.Properties.TryGetValue(RetryAttemptNumberKey, out object retryObj) && retryObj is int retryNum)
        {
            retryAttemptNumber = retryNum;
        }

        // Throttling is read from the request as it was set before sending, not from the response
        // status.
        bool wasThrottled = request.Properties.TryGetValue(WasThrottledKey, out object throttledObj) && throttledObj is bool throttled && throttled;

        Stopwatch stopwatch = Stopwatch.StartNew();

        try
        {
            // Execute the actual request
            HttpResponseMessage response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            stopwatch.Stop();
            double durationMs = stopwatch.Elapsed.TotalMilliseconds;

            // Record the call after successful execution
            this.apiMetrics?.RecordCall(isExplicitCall, retryAttemptNumber, wasThrottled, durationMs);
            this.aggregateMetrics?.RecordCall(isExplicitCall, retryAttemptNumber, wasThrottled, durationMs);

            return response;
        }
        catch
        {
            stopwatch.Stop();
            double durationMs = stopwatch.Elapsed.TotalMilliseconds;

            // Handle failed requests by recording duration before rethrowing
            this.apiMetrics?.RecordCall(isExplicitCall, retryAttemptNumber, wasThrottled, durationMs);
            this.aggregateMetrics?.RecordCall(isExplicitCall, retryAttemptNumber, wasThrottled, durationMs);
            throw;
        }
    }
}
