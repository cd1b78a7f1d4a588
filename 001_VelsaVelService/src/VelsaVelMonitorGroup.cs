using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Service
{
    /// <summary>
    /// Contains references to <see cref="VelsaVelMonitor"/> instances and the tasks that run them, so that they may be stopped cooperatively.
    /// </summary>
    public sealed class VelsaVelMonitorGroup : IDisposable
    {
        private readonly CancellationTokenSource monitorsCts;
        private readonly IReadOnlyList<VelsaVelMonitor> monitors;
        private readonly List<Task> monitorRunTasks;

        /// <summary>
        /// Creates a new instance of the <see cref="VelsaVelMonitorGroup"/> class, kicks off all its tasks, and returns the created instance.
        /// </summary>
        /// <param name="monitorFactoryService">Required. The monitor factory service.</param>
        /// <returns>An instance of this class, or <see langword="null" /> if no monitors were created.</returns>
        /// <exception cref="ArgumentNullException">If a required parameter is <see langword="null" />.</exception>
        public static VelsaVelMonitorGroup CreateAndStart(IVelsaVelMonitorFactoryService monitorFactoryService)
        {
            if (monitorFactoryService == null)
            {
                throw new ArgumentNullException(nameof(monitorFactoryService));
            }

            // One semaphore is shared by every monitor, so at most 5 holders run at once in total,
            // however many monitors exist.
            SemaphoreSlim dviThrottle = new SemaphoreSlim(5, 5);
            var monitors = monitorFactoryService.CreateMonitors(dviThrottle);

            // No monitors gives null before any CancellationTokenSource is created, so there is
            // nothing to dispose.
            if (monitors.Count == 0)
            {
                return null;
            }

            CancellationTokenSource monitorsCts = new CancellationTokenSource();

            try
            {
                List<Task> monitorRunTasks = new List<Task>();

                foreach (VelsaVelMonitor monitor in monitors)
                {
                    // The token is passed both to Task.Run and to the loop. If cancellation
                    // happens before a task starts, that task ends as cancelled without running
                    // the loop.
                    Task task = Task.Run(async () => { await monitor.RunLoopOrFailFastAsync(monitorsCts.Token).ConfigureAwait(false); }, monitorsCts.Token);
                    monitorRunTasks.Add(task);
                }

                VelsaVelMonitorGroup monitorGroup = new VelsaVelMonitorGroup(monitorsCts, monitors, monitorRunTasks);

                return monitorGroup;
            }
            catch
            {
                // If starting fails, the token source is disposed here because no group exists yet
                // to own it.
                monitorsCts.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VelsaVelMonitorGroup"/> class.
        /// </summary>
        /// <param name="monitorsCts">The running monitors cancellation token source to manage.</param>
        /// <param name="monitors">The monitors.</param>
        /// <param name="monitorRunTasks">The collection of <see cref="Task"/> objects that are each running a monitor.</param>
        private VelsaVelMonitorGroup(CancellationTokenSource monitorsCts, IReadOnlyList<VelsaVelMonitor> monitors, List<Task> monitorRunTasks)
        {
            // From here on, the group owns the token source and disposes it in Dispose.
            this.monitorsCts = monitorsCts;
            this.monitors = monitors;
            this.monitorRunTasks = monitorRunTasks;
        }

        /// <summary>
        /// Gets the count of individual monitors held by this instance.
        /// </summary>
        public int MonitorCount => monitors.Count;

        /// <summary>
        /// Stops all monitors held by this instance and waits for their tasks to finish.
        /// </summary>
        public Task StopAsync()
        {
            // Cancel with firing the callbacks. Maybe this would help running monitor tasks to wind down if they happen to check the token.
            monitorsCts.Cancel(throwOnFirstException: true);

            // The returned task faults or is cancelled if any monitor task did, so awaiting it can
            // throw.
            return Task.WhenAll(monitorRunTasks);
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Dispose signals cancellation but does not wait for the monitor tasks. Call StopAsync
            // and await it first if completion matters.
            if (!monitorsCts.IsCancellationRequested)
            {
                // false runs every registered callback and gathers their exceptions, instead of
                // stopping at the first one.
                monitorsCts.Cancel(false);
            }

            monitorsCts.Dispose();
        }
    }
}
