/*
 * Runs legacy ops one at a time under a shared semaphore that caps concurrent DVI work across
 * dooers. DoOpAsync names the op with a process-wide counter, logs it, opens a progress logger
 * scope, waits for a throttle slot, then hands the op and scope to the nested Impl, whose push
 * methods forward fields of the service context to RepairOrdersPushJob. Failures are reported on
 * the scope and then swallowed, rethrown or turned into process termination according to the
 * context's error policy. The semaphore is released in a finally block, and only if this call
 * acquired it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Service.Jobs;
using VelsaVel.Service.Ops;
using VelsaVel.Services.Reporting;

namespace VelsaVel.Service
{
    public sealed class LegacyVelsaVelOpDooer : IOpDooer<LegacyOp>
    {
        /// <summary>
        /// DOT NOT use <see cref="_jobIdSeed"/> ANYWHERE EXCEPT <see cref="GetJobName"/>!
        /// </summary>
        private static long _jobIdSeed;

        private readonly VelsaVelServiceContext context;
        private readonly Impl impl;
        /// <summary>
        /// Supplied and owned by the caller; this class only waits on it and releases it, and never
        /// disposes it.
        /// </summary>
        private readonly SemaphoreSlim dviThrottle;

        public LegacyVelsaVelOpDooer(VelsaVelServiceContext context, SemaphoreSlim dviThrottle)
        {
            this.context = context ?? throw new ArgumentNullException(nameof(context));
            this.dviThrottle = dviThrottle ?? throw new ArgumentNullException(nameof(dviThrottle));

            // Only legacy data sources are accepted here; a context that reports Welnerex services is
            // rejected at construction rather than when an op runs.
            if (context.HasWelnerexServices)
            {
                throw new ArgumentException($"{nameof(VelsaVelServiceContext)}.{nameof(VelsaVelServiceContext.HasWelnerexServices)} == true. Only legacy VelsaVel Data Sources are supported.", nameof(context));
            }

            // Impl is built only after both checks pass, so it always receives a non-null legacy
            // context.
            this.impl = new Impl(context);
        }

        private string GetJobName(LegacyOp op)
        {
            // Increment returns the new value, so the first name in a process ends in [1]: for an
            // op whose ShortName is X the call gives "X[1]", and the next call for any op gives
            // "[2]".
            long seed = Interlocked.Increment(ref _jobIdSeed);
            string jobName = $"{op.ShortName}[{seed}]";
            return jobName;
        }

        public void OnStartingWaitForNextOp(TimeSpan interval)
        {
            // Flooring TotalHours folds whole days into the hour figure, while Minutes and Seconds
            // are components: 1 day, 2 h, 5 min, 3 s prints as "26h, 5m, 3s". Invariant formatting
            // keeps the number format independent of machine locale.
            string formattedInterval = FormattableString.Invariant($"{Math.Floor(interval.TotalHours):N0}h, {interval.Minutes:N0}m, {interval.Seconds:N0}s");
            string msg = $"Now waiting {formattedInterval} for the next poll interval - or the next queued Op, whichever is sooner.";
            context.Reporting.LogEvent(msg);
        }

        public async Task DoOpAsync(LegacyOp op, IProgress<string> progress, CancellationToken cancellationToken)
        {
            if (op is null) throw new ArgumentNullException(nameof(op));

            string jobName = GetJobName(op);
            context.Reporting.LogEvent($"Now doing: {jobName}");

            using (var progressScope = context.Reporting.CreateProgressLogger(jobName))
            {
                bool semaphoreAcquired = false;

                try
                {
                    // A snapshot for logging only; other holders of the semaphore can change the
                    // count before WaitAsync runs.
                    var currentCount = dviThrottle.CurrentCount;
                    context.Reporting.LogEvent($"[{jobName}] DVI throttle has {currentCount}/5 slots available. Waiting for semaphore...");

                    // If the token is cancelled during the wait, the exception skips the flag
                    // assignment, so the finally block does not release a slot this call never
                    // took.
                    await dviThrottle.WaitAsync(cancellationToken).ConfigureAwait(false);
                    semaphoreAcquired = true;
                    
                    context.Reporting.LogEvent($"[{jobName}] Acquired DVI throttle semaphore. Executing operation.");
                    // Progress from the op is reported to this job's progress scope.
                    await impl.Do_ILegacyOpDooerImpl_Async(op, progressScope, cancellationToken).ConfigureAwait(false);
                    progressScope.SucessfullyCompleted();
                }
                catch (OperationCanceledException ct) when (cancellationToken.IsCancellationRequested)
                {
                    // Reached only when the caller's token was cancelled; an
                    // OperationCanceledException from any other source falls to the general catch
                    // below and the error policy.
                    progressScope.Cancelled(ct);
                }
                catch (Exception ex)
                {
                    progressScope.Failed(ex, "Unexpected exception caught in DoOpAsync");

                    // LogOnly swallows the error so the loop goes on to the next op;
                    // Throw and any unknown policy pass the exception to the caller.
                    switch (context.OpErrPolicy)
                    {
                        case OpErrPolicy.LogOnly: return;
                        // FailFast terminates the process without running the finally block, so
                        // the slot is not released and the break is not reached.
                        case OpErrPolicy.FailFast: Environment.FailFast("Unexpected exception", ex); break;
                        case OpErrPolicy.Throw: throw;
                        default: throw;
                    }
                }
                finally
                {
                    if (semaphoreAcquired)
                    {
                        context.Reporting.LogEvent($"[{jobName}] Releasing DVI throttle semaphore.");
                        // One release per successful wait keeps the shared count balanced for
                        // every other user of the semaphore.
                        dviThrottle.Release();
                    }
                }
            }
        }

        /// <summary>
        /// Implements the per-op-type methods of ILegacyOpDooerImpl; each push method forwards
        /// context fields, plus op fields where needed, to a RepairOrdersPushJob call and awaits
        /// it.
        /// </summary>
        private sealed class Impl : ILegacyOpDooerImpl
        {
            private readonly VelsaVelServiceContext context;

            public Impl(VelsaVelServiceContext context)
            {
                this.context = context ?? throw new ArgumentNullException(nameof(context));
            }

            public async Task Do_LegacySetupDbOp_Async(SetupLegacyOp op, IProgress<string> progress, CancellationToken cancellationToken)
            {
            }

            public async Task Do_PushLegacyRepairOrdersOp_Async(PushLegacyRepairOrdersOp op, IProgress<string> progress, CancellationToken cancellationToken)
            {
                await RepairOrdersPushJob.GetAndPush_Legacy_RepairOrders_Async(
                    context.DataSource,
                    context.DviClient,
                    context.DalrevoCompanyKey,
                    context.SelectedWOStatuses,
                    context.State,
                    progress,
                    cancellationToken
                ).ConfigureAwait(false);
            }

            public async Task Do_PushLegacyRepairOrderOp_Async(PushLegacyRepairOrderOp op, IProgress<string> progress, CancellationToken cancellationToken)
            {
                // Argument order differs from the call above: State comes before the RO number and
                // SelectedWOStatuses after it, so edits must keep the two lists aligned with their
                // parameters.
                await RepairOrdersPushJob.GetAndPushSingleROAsync(
                    context.DataSource,
                    context.DviClient,
                    context.DalrevoCompanyKey,
                    context.State,
                    op.RONumber,
                    context.SelectedWOStatuses,
                    progress,
                    cancellationToken
                ).ConfigureAwait(false);
            }

            public async Task Do_PushMatchingLegacyRepairOrdersOp_Async(PushMatchingLegacyRepairOrdersOp op, IProgress<string> progress, CancellationToken cancellationToken)
            {
                // Matching is driven by the op's target system, item type and item id;
                // SelectedWOStatuses is not passed to this job.
                await RepairOrdersPushJob.GetAndPushMatchingROsAsync(
                    context.DataSource,
                    context.DviClient,
                    context.DalrevoCompanyKey,
                    context.State,
                    op.TargetSystem,
                    op.ItemType,
                    op.ItemId,
                    progress,
                    cancellationToken
                ).ConfigureAwait(false);
            }
        }
    }
}
