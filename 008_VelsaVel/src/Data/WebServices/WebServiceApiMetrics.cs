using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data.WebServices
{
    /// <summary>
    /// Holds one aggregate <see cref="WebServiceApiMetrics"/> tracker per data source name.
    /// Thread-safe.
    /// </summary>
    public static class AggregateApiMetrics
    {
        /// <summary>
        /// Gets or creates an aggregate metrics tracker for a data source.
        /// If called multiple times with the same name, the existing instance is returned.
        /// </summary>
        /// <param name="dataSourceName">Name of the data source.</param>
        /// <returns>The aggregate metrics tracker for this data source.</returns>
        public static WebServiceApiMetrics GetOrCreateAggregate(string dataSourceName)
        {
            // A blank name is rejected here, while the lookup below simply returns null for one.
            if (string.IsNullOrWhiteSpace(dataSourceName))
                throw new ArgumentException("Data source name cannot be null or empty.", nameof(dataSourceName));

            // GetOrAdd may run the factory more than once under a race, but only one instance is
            // stored and returned, so a discarded tracker can be created and never disposed.
            return aggregateTrackers.GetOrAdd(dataSourceName, name =>
            {
                // Always pass resourceType as "AGGREGATE" for aggregate instances
                return new WebServiceApiMetrics(name, "AGGREGATE", enableFileLogging: false, loggingIntervalMinutes: 1);
            });
        }

        /// <summary>
        /// Tries to get an existing aggregate metrics tracker for a data source.
        /// Returns null if no aggregate instance exists for this data source name.
        /// </summary>
        /// <param name="dataSourceName">Name of the data source.</param>
        /// <returns>The aggregate metrics tracker, or null if none exists.</returns>
        public static WebServiceApiMetrics TryGetAggregate(string dataSourceName)
        {
            if (string.IsNullOrWhiteSpace(dataSourceName))
                return null;

            aggregateTrackers.TryGetValue(dataSourceName, out WebServiceApiMetrics result);
            return result;
        }

        /// <summary>
        /// Disposes and removes all aggregate trackers. Used by tests to ensure clean state.
        /// </summary>
        internal static void ClearAll()
        {
            // Copy keys to avoid "Collection was modified" exception during enumeration
            var keys = new List<KeyValuePair<string, WebServiceApiMetrics>>(aggregateTrackers.ToArray());
            // Disposal happens only for entries this call removed itself, so a concurrent remover
            // does not cause a double dispose.
            foreach (var key in keys)
            {
                if (aggregateTrackers.TryRemove(key.Key, out WebServiceApiMetrics value))
                {
                    value.Dispose();
                }
            }
            // Also clear the dictionary itself to ensure no stale entries remain
            aggregateTrackers.Clear();
        }
        // Aggregate trackers that represent all API calls for a data source
        private static readonly ConcurrentDictionary<string, WebServiceApiMetrics> aggregateTrackers = new ConcurrentDictionary<string, WebServiceApiMetrics>();
    }

    /// <summary>
    /// Thread-safe logger with dedicated background task and queue-based writing.
    /// Prevents race conditions when multiple threads write to the same file.
    /// </summary>
    internal sealed class FileLogWriter : IDisposable
    {
        private static readonly ConcurrentDictionary<string, FileLogWriter> _writersByPath
            = new(StringComparer.OrdinalIgnoreCase);

        public static FileLogWriter GetOrCreate(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                throw new ArgumentException("File path cannot be null or empty.", nameof(filePath));

            // Paths are compared without case, so differently cased spellings of one file share
            // one writer and one queue.
            var writer = _writersByPath.GetOrAdd(filePath, path =>
            {
                // Ensure directory exists
                string dir = Path.GetDirectoryName(path);
                // A bare file name has no directory part, so nothing is created and the file goes
                // to the current directory.
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);

                return new FileLogWriter(path);
            });

            // Increment reference count for this user
            Interlocked.Increment(ref writer.referenceCount);
            return writer;
        }

        private readonly string filePath;
        private readonly ConcurrentQueue<string> logQueue = new ConcurrentQueue<string>();
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        private readonly SemaphoreSlim queueSignal = new SemaphoreSlim(0);
        private readonly Task backgroundTask;
        private int referenceCount = 0;
        private bool disposed = false;

        private FileLogWriter(string filePath)
        {
            this.filePath = filePath;

            // Start background writer task
            backgroundTask = Task.Run(BackgroundWriterAsync, cancellationTokenSource.Token);
        }

        /// <summary>
        /// Queues a log line for thread-safe writing to file.
        /// </summary>
        public void WriteLine(string logLine)
        {
            // This check is not synchronized, so a write that races with the final Dispose can
            // still enqueue a line.
            if (disposed)
                throw new ObjectDisposedException(nameof(FileLogWriter), "Cannot write to a disposed FileLogWriter.");

            logQueue.Enqueue(logLine);
            // Each line releases the semaphore once, but one wake drains the whole queue, so the
            // count can run ahead of the number of pending lines.
            queueSignal.Release(); // Signal background task
        }

        /// <summary>
        /// Background task that processes log queue and writes to file.
        /// </summary>
        private async Task BackgroundWriterAsync()
        {
            CancellationToken ct = cancellationTokenSource.Token;

            try
            {
                while (!ct.IsCancellationRequested)
                {
                    // Wait for signal or timeout (prevents deadlock if signal is missed)
                    try
                    {
                        // The five-second timeout wakes the loop even without a signal, so lines
                        // queued without a matching wake still get written.
                        await queueSignal.WaitAsync(TimeSpan.FromSeconds(5), ct).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation requested, exit while loop
                        break;
                    }

                    // Process all queued entries
                    var linesToWrite = new List<string>();
                    while (logQueue.TryDequeue(out string line))
                    {
                        linesToWrite.Add(line);
                    }

                    if (linesToWrite.Count > 0)
                    {
                        await WriteLinesToFileAsync(linesToWrite).ConfigureAwait(false);
                    }
                }

                // Process remaining entries on shutdown
                var remainingLines = new List<string>();
                while (logQueue.TryDequeue(out string line))
                {
                    remainingLines.Add(line);
                }

                if (remainingLines.Count > 0)
                {
                    await WriteLinesToFileAsync(remainingLines).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // Log background task failure to Event Viewer (best effort)
                // This ensures visibility if Windows Service crashes with unhandled exception
                string errorMessage = $"FileLogWriter background task failed for '{filePath}': {ex}";
                try
                {
                    System.Diagnostics.EventLog.WriteEntry("VelsaVel", errorMessage, System.Diagnostics.EventLogEntryType.Error);
                }
                catch
                {
                    // If Event Viewer logging fails, silently fail
                }

                // After logging, the exception faults the task, and Dispose then sees it as an
                // AggregateException.
                throw; // Re-throw to maintain original logging behavior
            }
        }

        private async Task WriteLinesToFileAsync(List<string> lines)
        {
            // The file is reopened for each batch, and FileShare.Read lets other readers tail the
            // log while it is written.
            using (var fs = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.Read, 4096, useAsync: true))
            using (var writer = new StreamWriter(fs))
            {
                foreach (string line in lines)
                {
                    await writer.WriteLineAsync(line).ConfigureAwait(false);
                }
                await writer.FlushAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Decrements reference count and disposes when count reaches 0.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;

            // Decrement reference count
            if (Interlocked.Decrement(ref referenceCount) <= 0)
            {
                // Last user - dispose the writer
                disposed = true;
                cancellationTokenSource.Cancel();

                // Wait for background task to finish (with timeout)
                try
                {
                    // The wait is capped at ten seconds; if the writer is still busy after that,
                    // the semaphore and token source are disposed under it.
                    backgroundTask.Wait(TimeSpan.FromSeconds(10));
                }
                catch (AggregateException ex)
                {
                    // Background task already logs its own failures to Event Viewer
                    // Log disposal-time failure as well for additional context
                    string errorMessage = $"FileLogWriter background task faulted during disposal for '{filePath}': {ex.InnerException}";
                    try
                    {
                        System.Diagnostics.EventLog.WriteEntry("VelsaVel", errorMessage, System.Diagnostics.EventLogEntryType.Error);
                    }
                    catch
                    {
                        // If Event Viewer logging fails, silently fail
                    }
                }

                cancellationTokenSource.Dispose();
                queueSignal.Dispose();

                // Remove from global cache
                _writersByPath.TryRemove(filePath, out _);
            }
        }

        /// <summary>
        /// Gets the number of log entries currently queued for writing (internal testing only).
        /// </summary>
        internal int GetQueueCount()
        {
            return logQueue.Count;
        }

        /// <summary>
        /// Waits until the log queue has been drained or timeout expires (testing only).
        /// Returns true if queue was drained, false if timeout expired.
        /// </summary>
        internal async Task<bool> WaitForQueueDrainAsync(TimeSpan timeout)
        {
            DateTime deadline = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < deadline)
            {
                // An empty queue does not mean the batch has reached the file, so emptiness must
                // hold across a 100 ms pause before this returns true.
                if (logQueue.IsEmpty)
                {
                    // Queue appears empty - wait a bit more for background thread to finish writing
                    await Task.Delay(100).ConfigureAwait(false);
                    if (logQueue.IsEmpty)
                    {
                        // Queue is truly empty and stayed empty for 100ms
                        return true;
                    }
                }
                await Task.Delay(50).ConfigureAwait(false);
            }
            return false;
        }
    }

    /// <summary>
    /// Individual API call metrics entry (stored in deque for recent calls tracking).
    /// </summary>
    internal sealed class MetricsEntry
    {
        public DateTime Timestamp { get; set; }
        public bool IsExplicitCall { get; set; }
        public int RetryAttemptNumber { get; set; }
        public bool WasThrottled { get; set; }
        public double DurationMs { get; set; }
    }

}
