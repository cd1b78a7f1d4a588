/*
 * Runs each Welnerex op for the op loop. DoOpAsync names the job, opens a progress logger, waits
 * for a slot on the shared dviThrottle, hands the op to the private Impl, and reports success,
 * cancellation or failure. Impl holds one method per op type and chains the jobs that op needs,
 * using the context together with the Welnerex data source and client. Failures follow
 * context.OpErrPolicy: logged, process ended, or rethrown. Either constructor fills the same
 * fields, from the context or from explicit arguments.
 */
using VelsaVel.Data;
using VelsaVel.Service.Jobs;
using VelsaVel.Service.Ops;
using VelsaVel.Services.Welnerex;
using VelsaVel.Services.Reporting;
using Meldanor.Utility;
using System;
using System.Threading;
using System.Threading.Tasks;
namespace VelsaVel.Service
{
    /// <summary>
    /// Runs each Welnerex op while holding one DVI throttle slot, and applies the context's error
    /// policy to failures.
    /// </summary>
    public sealed class WelnerexVelsaVelOpDooer : IOpDooer<WelnerexOp>
    {
        /// <summary>
        /// Static, so job numbers rise across every instance; Interlocked keeps them unique if jobs
        /// are named on several threads.
        /// </summary>
        private static long _jobIdSeed;
        private readonly VelsaVelServiceContext context;
        private readonly IWelnerexDataSource dataSource;
        private readonly ConfiguredWelnerexSvcClient client;
        private readonly SemaphoreSlim dviThrottle;
        private readonly Impl impl;

        public WelnerexVelsaVelOpDooer(VelsaVelServiceContext context, SemaphoreSlim dviThrottle)
        {
            this.context = context ?? throw new ArgumentNullException(nameof(context));
            this.dviThrottle = dviThrottle ?? throw new ArgumentNullException(nameof(dviThrottle));
            // Only data sources that expose Welnerex services are accepted. Any other kind fails at
            // construction rather than on the first op.
            if (context.TryGetWelnerexServices(out var dataSource, out var client))
            {
                this.dataSource = dataSource;
                this.client = client;
                this.impl = new Impl(context, dataSource, client);
            }
            else
            {
                throw new ArgumentException($"{nameof(VelsaVelServiceContext)}.{nameof(VelsaVelServiceContext.TryGetWelnerexServices)} == false. Only new-style VelsaVel Data Sources are supported.", nameof(context));
            }
        }

        /// <summary>
        /// contextDataSource must be the very object in context.DataSource. Impl passes both
        /// context.DataSource and dataSource into the same jobs, so they are kept identical.
        /// </summary>
        public WelnerexVelsaVelOpDooer(VelsaVelServiceContext context, IWelnerexDataSource contextDataSource, ConfiguredWelnerexSvcClient contextClient, SemaphoreSlim dviThrottle)
        {
            this.context = context ?? throw new ArgumentNullException(nameof(context));
            this.dataSource = contextDataSource ?? throw new ArgumentNullException(nameof(contextDataSource));
            this.client = contextClient ?? throw new ArgumentNullException(nameof(contextClient));
            this.dviThrottle = dviThrottle ?? throw new ArgumentNullException(nameof(dviThrottle));
            if (!ReferenceEquals(context.DataSource, contextDataSource))
            {
                throw new ArgumentException($"Argument object-reference must be the same object as {nameof(VelsaVelServiceContext)}.{nameof(VelsaVelServiceContext.DataSource)}.", nameof(contextDataSource));
            }
            this.impl = new Impl(context, dataSource, client);
        }
        /// <summary>
        /// Example: ShortName "Sync" with the seed at 41 gives "Sync[42]"; the first job of the
        /// process gets 1.
        /// </summary>
        private string GetJobName(WelnerexOp op) => "{0}[{1}]".FmtInv(op.ShortName, Interlocked.Increment(ref _jobIdSeed));
        public void OnStartingWaitForNextOp(TimeSpan interval)
        {
            // Math.Floor(TotalHours) keeps whole days in the hour count, while Minutes and Seconds
            // are components. So 1 day 2 h 5 min 3 s prints "26h, 5m, 3s".
            string intvText = "{0:N0}h, {1:N0}m, {2:N0}s".FmtInv(Math.Floor(interval.TotalHours), interval.Minutes, interval.Seconds);
            context.Reporting.LogEvent("Now waiting {0} for the next poll interval - or the next queued Op, whichever is sooner.".FmtInv(intvText));
        }

        public async Task DoOpAsync(WelnerexOp op, IProgress<string> progress, CancellationToken cancellationToken)
        {
            if (op is null)
            {
                throw new ArgumentNullException(nameof(op));
            }
            var jobName = GetJobName(op);
            context.Reporting.LogEvent("Now doing: {0}".FmtInv(jobName));
            // The progress logger is disposed when DoOpAsync exits, after the finally block has
            // released the throttle.
            using var progressScope = context.Reporting.CreateProgressLogger(jobName);

            // Set only after WaitAsync returns, so a wait cut short by cancellation releases
            // nothing.
            bool semaphoreAcquired = false;
            try
            {
                var dviThrottleSlot = dviThrottle.CurrentCount;
                // CurrentCount is read before waiting and only for the log, so it may already
                // differ by the time the wait begins.
                context.Reporting.LogEvent("[{0}] DVI throttle has {1}/5 slots available. Waiting for semaphore...".FmtInv(jobName, dviThrottleSlot));
                await dviThrottle.WaitAsync(cancellationToken).ConfigureAwait(false);
                semaphoreAcquired = true;
                context.Reporting.LogEvent("[{0}] Acquired DVI throttle semaphore. Executing operation.".FmtInv(jobName));

                // Impl declares no method of this name, so the call is made through the
                // IWelnerexOpDooerImpl interface.
                await (impl as IWelnerexOpDooerImpl).Do_IWelnerexOpDooerImpl_Async(op, progressScope, cancellationToken).ConfigureAwait(false);
                progressScope.SucessfullyCompleted();
            }
            catch (OperationCanceledException ex)
            when (cancellationToken.IsCancellationRequested)
            {
                // Counted as cancellation only while this token is cancelled; an
                // OperationCanceledException from elsewhere is handled as a failure below.
                progressScope.Cancelled(ex);
            }
            catch (Exception ex)
            {
                progressScope.Failed(ex, $"Unexpected exception caught in {nameof(DoOpAsync)}");
                // LogOnly swallows the error so DoOpAsync returns normally, FailFast ends the
                // process, and any other policy rethrows to the caller.
                switch (context.OpErrPolicy)
                {
                    case OpErrPolicy.LogOnly:
                        // no rethrow
                        break;
                    case OpErrPolicy.FailFast:
                        Environment.FailFast("Unexpected exception", ex);
                        break;
                    default:
                        throw;
                }
            }
            finally
            {
                // Releases only the slot this call took, also when the op failed and the policy
                // rethrows.
                if (semaphoreAcquired)
                {
                    context.Reporting.LogEvent("[{0}] Releasing DVI throttle semaphore.".FmtInv(jobName));
                    dviThrottle.Release();
                }
            }
        }
        /// <summary>
        /// Binds each op type to its jobs. Each method awaits its jobs in turn, so a failure in one
        /// skips the rest of that op.
        /// </summary>
        private sealed class Impl : IWelnerexOpDooerImpl
        {
            private readonly VelsaVelServiceContext context;
            private readonly IWelnerexDataSource dataSource;
            private readonly ConfiguredWelnerexSvcClient client;
            public Impl(VelsaVelServiceContext context, IWelnerexDataSource contextDataSource, ConfiguredWelnerexSvcClient contextClient)
            {
                this.context = context ?? throw new ArgumentNullException(nameof(context));
                this.dataSource = contextDataSource ?? throw new ArgumentNullException(nameof(contextDataSource));
                this.client = contextClient ?? throw new ArgumentNullException(nameof(contextClient));
            }
            public async Task Do_RunSetupShopDbWelnerexOp_Async(SetupShopDbWelnerexOp op, IProgress<string> progress, CancellationToken cancellationToken)
            {
                // The setup script runs before maintenance of the data source.
                await WelnerexRunSetupShopDbJob.RunScriptAsync(context.DataSource, dataSource, progress, cancellationToken).ConfigureAwait(false);
                await DoMaintenanceJob.DoMaintenanceAsync(dataSource, progress, cancellationToken).ConfigureAwait(false);
            }
            public async Task Do_PendingDataCheckWelnerexOp_Async(PendingDataCheckWelnerexOp op, IProgress<string> progress, CancellationToken cancellationToken)
            {
                // Order is labor items, notes, entity updates, then entity inserts.
                await WelnerexLaborItemsUpsertJob.CheckForAndUpsertLaborItemsAsync(dataSource, client, progress, cancellationToken).ConfigureAwait(false);
                await WelnerexNotesUpdateJob.CheckForAndUpdateNotesAsync(dataSource, client, progress, cancellationToken).ConfigureAwait(false);
                await WelnerexEntitiesUpdateJob.CheckForAndApplyPendingEntityUpdatesAsync(dataSource, client, progress, cancellationToken).ConfigureAwait(false);
                await WelnerexEntitiesInsertJob.CheckForAndApplyPendingEntityInsertsAsync(dataSource, client, progress, cancellationToken).ConfigureAwait(false);
            }
            public async Task Do_PushShopDbContextWelnerexOp_Async(PushShopDbContextWelnerexOp op, IProgress<string> progress, CancellationToken cancellationToken)
            {
                await WelnerexShopDbContextPushJob.GetAndPushShopDbContextAsync(context.DataSource, dataSource, client, progress, cancellationToken).ConfigureAwait(false);
            }
            public async Task Do_PushWorkOrdersWelnerexOp_Async(PushWorkOrdersWelnerexOp op, IProgress<string> progress, CancellationToken cancellationToken)
            {
                // The repair-order push draws on context members (DviClient, DalrevoCompanyKey,
                // SelectedWOStatuses, State). The active work orders then go out through the
                // Welnerex client, sharing context.State.
                await RepairOrdersPushJob.GetAndPush_Legacy_RepairOrders_Async(context.DataSource, context.DviClient, context.DalrevoCompanyKey, context.SelectedWOStatuses, context.State, progress, cancellationToken).ConfigureAwait(false);
                await WelnerexEntitiesPushJob.GetAndPush_ActiveWorkOrders_Async(context.DataSource, dataSource, client, context.State, progress, cancellationToken).ConfigureAwait(false);
            }
            public async Task Do_PushWorkOrderWelnerexOp_Async(PushWorkOrderWelnerexOp op, IProgress<string> progress, CancellationToken cancellationToken)
            {
                // Pushes the single repair order named by op.RepairOrderNumber, with the same
                // context values as the full repair-order push.
                await RepairOrdersPushJob.GetAndPushSingleROAsync(context.DataSource, context.DviClient, context.DalrevoCompanyKey, context.State, op.RepairOrderNumber, context.SelectedWOStatuses, progress, cancellationToken).ConfigureAwait(false);
            }
            public async Task Do_PushLaborOpsGraphWelnerexOp_Async(PushLaborOpsGraphWelnerexOp op, IProgress<string> progress, CancellationToken cancellationToken)
            {
                // Uses only the Welnerex data source and client, not the context.
                await LaborOpsGraphPushJob.PushLaborOpsGraphAsync(dataSource, client, progress, cancellationToken).ConfigureAwait(false);
            }
        }
    }
}
