namespace VelsaVel.Data.WebServices;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

/// <summary>
/// Tracks API call metrics for monitoring and diagnostics.
/// Distinguishes between explicit calls (from application logic) and hidden calls (from retry policies).
/// </summary>
/// <remarks>
/// <para>
/// This class collects metrics about API calls made to web services. It tracks:
/// - Explicit calls: Calls flagged as explicit by application logic
/// - Hidden calls: Calls not flagged as explicit, such as calls from retry policies
/// - Throttled calls: Requests that received 429 (Too Many Requests) responses
/// - Retry calls: Calls that were retries
/// </para>
/// <para>
/// Metrics are tracked using a timestamp-based approach:
/// - Each API call is queued with its timestamp
/// - Queued calls are aggregated into per-minute buckets when the queue is processed
/// - A timer writes the previous completed minute to a log file
/// </para>
/// <para>
/// This enables administrators to see both visible API usage and total load on the web service.
/// </para>
/// <para>
/// Recording a call is lock-free using a concurrent queue.
/// Per-minute bucketing keeps memory usage low.
/// </para>
/// </remarks>
public sealed class WebServiceApiMetrics : IDisposable
{
    /// <summary>
    /// Metadata for a single API call.
    /// </summary>
    private struct MetricsEntry
    {
        /// <summary>
        /// Taken from DateTime.UtcNow when the call is recorded, so entries are bucketed by the
        /// minute they were queued rather than the minute they are processed.
        /// </summary>
        public DateTime Timestamp { get; init; }
        public bool IsExplicitCall { get; init; }
        public int RetryAttemptNumber { get; init; }
        public bool WasThrottled { get; init; }
        /// <summary>
        /// Zero or less means no duration was supplied; such calls still count toward totals but
        /// add nothing to the timing sums.
        /// </summary>
        public double DurationMs { get; init; }
    }

    /// <summary>
    /// Minute-level bucket that aggregates counters and timing information.
    /// </summary>
    private sealed class MetricsBucket
    {
        public int ExplicitCallCount { get; set; }
        public int HiddenCallCount { get; set; }
        /// <summary>
        /// Incremented once for every entry, so it always equals ExplicitCallCount plus
        /// HiddenCallCount.
        /// </summary>
        public int TotalRequestCount { get; set; }
        public int RetryCallCount { get; set; }
        public int ThrottledCount { get; set; }

        /// <summary>
        /// Sum used for the average: for example, three calls of 100, 200 and 300 ms give 600, and
        /// 600 / 3 = 200 ms average.
        /// </summary>
        public double TotalDurationMs { get; set; }
        public double MaxDurationMs { get; set; }
    }
    private readonly ConcurrentQueue<MetricsEntry> metricsQueue = new ConcurrentQueue<MetricsEntry>();
    private readonly string dataSourceName;
    private readonly string instanceIdentifier;
    private readonly Timer loggingTimer;
    private readonly FileLogWriter fileLogWriter;
    /// <summary>
    /// Buckets are touched only when the queue is drained, which happens on the caller's thread or
    /// on the timer thread, and no lock guards them.
    /// </summary>
    private MetricsBucket currentBucket = new MetricsBucket();
    private DateTime currentMinuteBucket;
    private DateTime previousMinuteBucket;
    /// <summary>
    /// Only one earlier minute is kept. If entries from two later minutes arrive before the timer
    /// runs, the older minute is overwritten and never logged.
    /// </summary>
    private MetricsBucket previousBucket;
    /// <summary>
    /// MinValue can never equal a real previous minute, so the first completed minute always passes
    /// the duplicate check.
    /// </summary>
    private DateTime lastLoggedMinute = DateTime.MinValue;
    private bool disposed;

    /// <summary>
    /// Base directory for log files. Should be set once at application startup.
    /// Defaults to the CydeVex\VelsaVel folder under the common application data folder.
    /// </summary>
    public static string LogBaseDirectory { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CydeVex\\VelsaVel");

    /// <summary>
    /// Initializes a new instance of the <see cref="WebServiceApiMetrics"/> class.
    /// </summary>
    /// <param name="dataSourceName">The name of the data source (e.g., "TekMetric", "Workiz"). Used for file naming.</param>
    /// <param name="instanceIdentifier">Optional identifier for this instance (e.g., "AGGREGATE" for aggregate metrics, or null for per-shop metrics). Used in logging output.</param>
    /// <param name="enableFileLogging">Whether to enable file logging. Default is true.</param>
    /// <param name="loggingIntervalMinutes">Interval in minutes for writing metrics to file. Default is 1 minute.</param>
    public WebServiceApiMetrics(string dataSourceName, string instanceIdentifier = null, bool enableFileLogging = true, int loggingIntervalMinutes = 1)
    {
        if (string.IsNullOrWhiteSpace(dataSourceName))
        {
            throw new ArgumentException("Data source name cannot be null or empty.", nameof(dataSourceName));
        }

        this.dataSourceName = dataSourceName;
        this.instanceIdentifier = instanceIdentifier;
        // Gives the current bucket a starting minute, so the first drained entry in the same
        // minute does not rotate an empty bucket into previousBucket.
        this.currentMinuteBucket = GetMinuteBucket(DateTime.UtcNow);

        // Set up file logging if enabled
        if (enableFileLogging)
        {
            // Determine if this is aggregate or per-shop based on instanceIdentifier
            string instanceType = string.Equals(instanceIdentifier, "AGGREGATE", StringComparison.OrdinalIgnoreCase) ? "Aggregate" : "PerShop";

            // Log file path: {BaseDirectory}/ApiMetrics/ApiMetrics-{DataSourceName}-{InstanceType}-{Date}.log
            // Base directory is set via LogBaseDirectory property
            string logFileName = string.Format(CultureInfo.InvariantCulture, "ApiMetrics-{0}-{1}-{2:yyyy-MM-dd}.log", dataSourceName, instanceType, DateTime.UtcNow);
            // The date in the file name is fixed here, so a long-lived instance keeps writing to
            // the file of the day on which it was constructed.
            string logFilePath = Path.Combine(LogBaseDirectory, "ApiMetrics", logFileName);

            // Get or create the file log writer (handles thread safety and multiple instances writing to same file)
            this.fileLogWriter = FileLogWriter.GetOrCreate(logFilePath);

            // Set up timer to align with minute boundaries (on the minute)
            // This avoids timer drift and ensures consistent timing
            TimeSpan interval = TimeSpan.FromMinutes(loggingIntervalMinutes);
            DateTime now = DateTime.UtcNow;
            // Truncating to the minute and then adding the interval puts the first tick on a
            // whole-minute boundary. For example, at 14:05:42 with a 1-minute interval, the due
            // time is 18 seconds, so the first tick lands at 14:06:00.
            DateTime nextMinuteTop = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0, DateTimeKind.Utc).AddMinutes(loggingIntervalMinutes);
            TimeSpan dueTime = nextMinuteTop - now;

            // If the next boundary is less than a second away, wait a full interval instead
            if (dueTime.TotalSeconds < 1)
            {
                // A near-zero due time would fire almost at once, possibly before the minute has
                // rolled over, so the first tick is pushed out by one interval.
                dueTime = interval;
            }

            this.loggingTimer = new Timer(
                this.LogToFileCallback,
                null,
                dueTime,
                interval);
        }
    }

    /// <summary>
    /// Records an API call with metadata for metrics tracking.
    /// </summary>
    /// <param name="isExplicitCall">True if this is an explicit call from application logic, false if it's a hidden retry call.</param>
    /// <param name="retryAttemptNumber">The retry attempt number (0 for first attempt, 1, 2, 3 for retries).</param>
    /// <param name="wasThrottled">True if this call received a 429 (Too Many Requests) response.</param>
    /// <param name="durationMs">How long the call lasted end-to-end in milliseconds (HTTP only).</param>
    /// <remarks>
    /// <para>
    /// Thread-safe without locks - uses lock-free concurrent queue.
    /// </para>
    /// </remarks>
    public void RecordCall(bool isExplicitCall, int retryAttemptNumber = 0, bool wasThrottled = false, double durationMs = 0)
    {
        // Calls made after disposal are dropped instead of being queued where nothing would ever
        // drain them.
        if (this.disposed)
        {
            return;
        }

        // Queue the entry immediately (no locks, instant return)
        // GetCurrentMinuteCalls() will process all queued entries
        MetricsEntry entry = new MetricsEntry
        {
            Timestamp = DateTime.UtcNow,
            IsExplicitCall = isExplicitCall,
            RetryAttemptNumber = retryAttemptNumber,
            WasThrottled = wasThrottled,
            DurationMs = durationMs
        };
        this.metricsQueue.Enqueue(entry);
    }

    /// <summary>
    /// Processes queued metrics entries, updating the current minute bucket.
    /// Processes all entries from the queue in one call for efficiency.
    /// </summary>
    private void ProcessQueue()
    {
        // Collect all entries first (can't modify bucket while dequeuing)
        List<MetricsEntry> entriesToProcess = new List<MetricsEntry>();
        // Draining stops at whatever is present at this moment; entries enqueued concurrently stay
        // in the queue for the next drain.
        while (this.metricsQueue.TryDequeue(out MetricsEntry entry))
        {
            entriesToProcess.Add(entry);
        }

        if (entriesToProcess.Count == 0)
        {
            return;
        }

        foreach (MetricsEntry entry in entriesToProcess)
        {
            DateTime entryMinute = GetMinuteBucket(entry.Timestamp);

            // Rotation assumes entries arrive in time order. An entry from an earlier minute that
            // appears after a later one rotates the buckets backwards.
            if (entryMinute != this.currentMinuteBucket)
            {
                previousMinuteBucket = currentMinuteBucket;
                previousBucket = currentBucket;
                currentMinuteBucket = entryMinute;
                currentBucket = new MetricsBucket();
            }

            if (entry.IsExplicitCall)
            {
                currentBucket.ExplicitCallCount++;
            }
            else
            {
                currentBucket.HiddenCallCount++;
            }
            currentBucket.TotalRequestCount++;

            if (entry.WasThrottled)
            {
                currentBucket.ThrottledCount++;
            }

            if (entry.RetryAttemptNumber > 0)
            {
                currentBucket.RetryCallCount++;
            }

            if (entry.DurationMs > 0)
            {
                currentBucket.TotalDurationMs += entry.DurationMs;
                currentBucket.MaxDurationMs = Math.Max(currentBucket.MaxDurationMs, entry.DurationMs);
            }
        }
    }

    /// <summary>
    /// Gets the call count of the current minute bucket.
    /// Processes queue and returns current minute bucket count.
    /// </summary>
    /// <returns>The number of calls in the current minute bucket.</returns>
    public int GetCurrentMinuteCalls()
    {
        ProcessQueue();

        // Returns 0 when the current minute has no calls yet or when the buckets were just
        // rotated.
        return currentBucket.ExplicitCallCount + currentBucket.HiddenCallCount;
    }

    /// <summary>
    /// Gets a summary of the current metrics.
    /// </summary>
    /// <returns>A formatted string with current metrics.</returns>
    public string GetSummary()
    {
        ProcessQueue();

        int total = currentBucket.ExplicitCallCount + currentBucket.HiddenCallCount;
        // The average divides by all calls, including calls recorded without a duration, so such
        // calls pull the average down.
        double avgDurationMs = total > 0 ? currentBucket.TotalDurationMs / total : 0.0;

        return string.Format(
            CultureInfo.InvariantCulture,
            "{0} API Metrics: Explicit={1}, Hidden={2}, Retries={3}, Total={4}, Throttled={5}, AvgDuration={6:F0}ms, MaxDuration={7:F0}ms",
            string.IsNullOrWhiteSpace(this.instanceIdentifier) ? this.dataSourceName : $"{this.dataSourceName} ({this.instanceIdentifier})",
            currentBucket.ExplicitCallCount,
            currentBucket.HiddenCallCount,
            currentBucket.RetryCallCount,
            currentBucket.TotalRequestCount,
            currentBucket.ThrottledCount,
            avgDurationMs,
            currentBucket.MaxDurationMs);
    }

    /// <summary>
    /// Writes the previous completed minute's counts to the log file.
    /// Called by the logging timer to log the previous COMPLETED minute (one minute behind).
    /// </summary>
    public void LogToFile()
    {
        if (this.disposed)
        {
            return;
        }

        // Process queue to ensure currentMinuteBucket is up to date
        ProcessQueue();

        // Log the previous completed minute (one minute behind current time)
        // This ensures we only log complete minutes, never partial ones
        // Example: At 14:06:30, we log 14:05 (which is complete - data from 14:05:00-14:05:59)
        DateTime now = DateTime.UtcNow;
        DateTime currentMinuteTop = GetMinuteBucket(now);
        // For example, at 14:06:30 this gives 14:05:00, the last minute that can no longer receive
        // entries.
        DateTime previousMinute = currentMinuteTop.AddMinutes(-1);

        // Don't log if we've already logged this minute (avoid duplicates)
        if (previousMinute == lastLoggedMinute)
        {
            return;
        }

        // Check if the previous minute bucket is the current minute bucket
        // currentMinuteBucket is always in UTC
        int callCount = 0;
        int explicitCount = 0;
        int hiddenCount = 0;
        int retryCount = 0;
        int throttledCount = 0;
        double avgDurationMs;
        double maxDurationMs;

        // Used when no entry for a newer minute has been drained yet, so the completed minute is
        // still held in the current bucket.
        if (this.currentMinuteBucket == previousMinute && this.currentBucket.TotalRequestCount > 0)
        {
            explicitCount = currentBucket.ExplicitCallCount;
            hiddenCount = currentBucket.HiddenCallCount;
            callCount = currentBucket.TotalRequestCount;
            retryCount = currentBucket.RetryCallCount;
            throttledCount = currentBucket.ThrottledCount;
            avgDurationMs = callCount > 0 ? currentBucket.TotalDurationMs / callCount : 0.0;
            maxDurationMs = currentBucket.MaxDurationMs;
            // Setting this only after data is found means an empty minute can be re-checked on a
            // later tick within the same minute.
            lastLoggedMinute = previousMinute;
        }
        else if (previousBucket is not null && this.previousMinuteBucket == previousMinute && previousBucket.TotalRequestCount > 0)
        {
            explicitCount = previousBucket.ExplicitCallCount;
            hiddenCount = previousBucket.HiddenCallCount;
            callCount = previousBucket.TotalRequestCount;
            retryCount = previousBucket.RetryCallCount;
            throttledCount = previousBucket.ThrottledCount;
            avgDurationMs = callCount > 0 ? previousBucket.TotalDurationMs / callCount : 0.0;
            maxDurationMs = previousBucket.MaxDurationMs;
            lastLoggedMinute = previousMinute;
            // Cleared so that the same bucket cannot be matched and written again.
            previousBucket = null;
        }
        else
        {
            // No data for this minute
            return;
        }

        string sourceLabel = string.IsNullOrWhiteSpace(this.instanceIdentifier) ? this.dataSourceName : $"{this.dataSourceName} ({this.instanceIdentifier})";

        string logEntry = string.Format(
            CultureInfo.InvariantCulture,
            "[{0:yyyy-MM-dd HH:mm:ss} UTC] {1,-60} API Metrics - Explicit: {2,5}, Hidden: {3,5}, Retries: {4,5}, Total: {5,5}, Throttled: {6,5}, AvgDuration: {7,6:F0}ms, MaxDuration: {8,6:F0}ms",
            DateTime.UtcNow,
            sourceLabel,
            explicitCount,
            hiddenCount,
            retryCount,
            callCount,
            throttledCount,
            avgDurationMs,
            maxDurationMs);

        // FileLogWriter handles thread safety and queued writes
        this.fileLogWriter?.WriteLine(logEntry);
    }

    /// <summary>
    /// Callback method for the logging timer.
    /// </summary>
    /// <param name="state">Timer state (not used).</param>
    private void LogToFileCallback(object state)
    {
        this.LogToFile();
    }

    /// <summary>
    /// Resets all metrics to zero.
    /// </summary>
    public void Reset()
    {
        // Reset all data to start fresh
        this.currentMinuteBucket = GetMinuteBucket(DateTime.UtcNow);
        currentBucket = new MetricsBucket();
        lastLoggedMinute = DateTime.MinValue;
    }

    /// <summary>
    /// Gets the minute bucket (start of the current minute) for the given DateTime.
    /// Ensures the DateTime is in UTC.
    /// </summary>
    /// <param name="dateTime">The date and time.</param>
    /// <returns>The DateTime representing the start of the minute in UTC.</returns>
    private static DateTime GetMinuteBucket(DateTime dateTime)
    {
        // dateTime is guaranteed to be in UTC when called from RecordCall and constructor
        return new DateTime(
            dateTime.Year,
            dateTime.Month,
            dateTime.Day,
            dateTime.Hour,
            dateTime.Minute,
            0,
            DateTimeKind.Utc);
    }

    /// <summary>
    /// Cleans up timers and file logging resources. Called when the application shuts down.
    /// Implements IDisposable to ensure proper cleanup.
    /// </summary>
    public void Dispose()
    {
        // Repeated Dispose calls do nothing, so the final write happens only once.
        if (this.disposed)
        {
            return;
        }

        // Stop the logging timer
        this.loggingTimer?.Dispose();

        // Write final metrics to file before disposal
        this.LogToFile();

        // Set after the final LogToFile call, because LogToFile returns early once disposed is
        // true.
        this.disposed = true;

        // FileLogWriter handles thread safety and flushing
        this.fileLogWriter?.Dispose();
    }
}
