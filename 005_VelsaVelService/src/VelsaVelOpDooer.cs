/*
 * Executes shop-database ops taken from the shop loop. DoOpAsync names each run from a
 * process-wide counter, opens a progress scope and applies the configured error policy, while
 * DoSingleOpAsync picks the jobs by the op's runtime type. Jobs that need Welnerex services run
 * only when the context supplies them and are skipped silently otherwise. The repair-order pushes
 * that don't need them run either way, before any Welnerex step.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Data;
using VelsaVel.Model;
using VelsaVel.Service.Jobs;
using VelsaVel.Services.Welnerex;
using VelsaVel.Services.Reporting;
using Sfcd.Utility;

namespace VelsaVel.Service
{
    public sealed class VelsaVelOpDooer : IOpDooer<WelnerexShopDbOp>
    {
        private readonly VelsaVelServiceContext context;

        /// <summary>
        /// Shared by every instance, so the first job name in the process gets id 1.
        /// </summary>
        private static long _jobIdSeed;

        public VelsaVelOpDooer(VelsaVelServiceContext context)
        {
            this.context = context ?? throw new ArgumentNullException(nameof(context));
        }

        /// <summary>
        /// Builds a name such as PushRepairOrders[3] from the op's short name and the next counter
        /// value, so concurrent calls still get distinct ids.
        /// </summary>
        private string GetJobName(WelnerexShopDbOp op)
        {
            //NOTE: Interlocked operations incur a StoreLoad (memory barrier that prevents out-of-order execution), but
            // that should be fine because the overhead to a HTTP and SQL call dwarfs the memory barrier overhead.
            long jobId = Interlocked.Increment(ref _jobIdSeed);
            return "{0}[{1}]".FmtInv(op.ShortName, jobId);
        }

        /// <summary>
        /// Only logs. For example, a five-minute interval is written as 0h, 5m, 0s.
        /// </summary>
        public void OnStartingWaitForNextOp(TimeSpan interval)
        {
            string interval_str = "{0:N0}h, {1:N0}m, {2:N0}s".FmtInv(interval.TotalHours, interval.Minutes, interval.Seconds);
            context.Reporting.LogEvent("Now waiting {0} for the next poll interval - or the next queued Op, whichever is sooner.".FmtInv(interval_str));
        }

        public async Task DoOpAsync(WelnerexShopDbOp op, CancellationToken cancellationToken)
        {

            // A null op throws before the try block, so the error policy does not apply to it.
            if (op == null) throw new ArgumentNullException(nameof(op));

            // An interval tick runs as the full repair-order push, and the job name and log use
            // that op's names, e.g. PushRepairOrders[7].
            if (op is IntervalShopDbOp)
            {
                op = PushRepairOrdersWelnerexShopDbOp.Instance;
            }

            var jobName = GetJobName(op);
            context.Reporting.LogEvent("Now doing: {0} ({1})".FmtInv(op.LongName, jobName));

            // Disposed when the method returns, after SucessfullyCompleted, Cancelled or Failed
            // has been called.
            using var progressScope = context.Reporting.CreateProgressLogger(jobName);
            try
            {
                await DoSingleOpAsync(op, progressScope, cancellationToken).ConfigureAwait(false);
                progressScope.SucessfullyCompleted();
            }
            catch (OperationCanceledException e) when (cancellationToken.IsCancellationRequested)
            {
                // Treated as cancellation only when this method's token was cancelled; an
                // OperationCanceledException from elsewhere goes to the general handler and its
                // policy.
                progressScope.Cancelled(e);
            }
            catch (Exception e)
            {
                progressScope.Failed(e, "Unexpected exception caught in DoOpAsync");
                // Default swallows the exception so the loop moves on to the next op, FailFast
                // terminates the process at once, and any other policy rethrows to the loop.
                var policy = context.OpErrPolicy;
                if (policy == OpErrPolicy.Default)
                {
                    //Swallow the exception and carry on with the next op.
                }
                else if (policy == OpErrPolicy.FailFast)
                {
                    //Stop the process NOW!!
                    Environment.FailFast("Unexpected exception", e);

                }
                else
                {
                    //Re-throw so whole process stops.
                    throw;
                }
            }
        }

        /// <summary>
        /// Dispatches on the op's runtime type. Each branch runs its jobs one after another with
        /// the same progress scope and token, so an exception in one job stops the rest.
        /// </summary>
        private async Task DoSingleOpAsync(WelnerexShopDbOp op, IScopedProgress<string> progress, CancellationToken cancellationToken)
        {
            if (op is IntervalShopDbOp _)
            {
                //Do nothing.  IntervalOp was specified on startup to cause an op to be executed at the start of each interval.
            }

            else if (op is RunSetupShopDbWelnerexShopDbOp)
            {
                // Every op that depends on Welnerex services is skipped silently when they are not
                // configured.
                if (context.TryGetWelnerexServices(out var welnerexDataSrc, out var welnerexClient))
                {
                    // Setup script first, then maintenance, both against the Welnerex data source.
                    await WelnerexRunSetupShopDbJob.RunScriptAsync(context.DataSource, welnerexDataSrc, progress, cancellationToken).ConfigureAwait(false);

                    await DoMaintenanceJob.DoMaintenanceAsync(welnerexDataSrc, progress, cancellationToken).ConfigureAwait(false);
                }
            }
            else if (op is PushShopDbContextWelnerexShopDbOp)
            {
                if (context.TryGetWelnerexServices(out var welnerexDataSrc, out var welnerexClient))
                {
                    await WelnerexShopDbContextPushJob.GetAndPushShopDbContextAsync(context.DataSource, welnerexDataSrc, welnerexClient, progress, cancellationToken).ConfigureAwait(false);
                }
            }
            else if (op is PushRepairOrdersWelnerexShopDbOp)
            {
                //1st
                await RepairOrdersPushJob.GetAndPushRepairOrdersAsync(context.DataSource, context.DviClient, context.DalrevoCompanyKey, context.SelectedWOStatuses, context.State, progress, cancellationToken).ConfigureAwait(false);

                //2nd
                if (context.TryGetWelnerexServices(out var welnerexDataSrc, out var welnerexClient))
                {
                    // Entities are uploaded after the repair-order push, and pending entity
                    // inserts are applied after that.
                    await WelnerexEntitiesPushJob.QueryAndUploadEntitiesAsync(context.DataSource, welnerexDataSrc, welnerexClient, context.State, progress, cancellationToken).ConfigureAwait(false);

                    await WelnerexEntitiesInsertJob.CheckForAndApplyPendingEntityInsertsAsync(welnerexDataSrc, welnerexClient, progress, cancellationToken).ConfigureAwait(false);
                }

            }
            else if (op is PushLaborOpsGraphWelnerexShopDbOp)
            {
                if (context.TryGetWelnerexServices(out var welnerexDataSrc, out var welnerexClient))
                {
                    await LaborOpsGraphPushJob.PushLaborOpsGraphAsync(welnerexDataSrc, welnerexClient, progress, cancellationToken).ConfigureAwait(false);
                }
            }

            else if (op is PendingDataCheckWelnerexShopDbOp)
            {
                if (context.TryGetWelnerexServices(out var welnerexDataSrc, out var welnerexClient))
                {
                    // Labor items, notes and entity updates are checked in this order.
                    await WelnerexLaborItemsUpsertJob.CheckForAndUpsertLaborItemsAsync(welnerexDataSrc, welnerexClient, progress, cancellationToken).ConfigureAwait(false);

                    await WelnerexNotesUpdateJob.CheckForAndUpdateNotesAsync(welnerexDataSrc, welnerexClient, progress, cancellationToken).ConfigureAwait(false);
                    await WelnerexEntitiesUpdateJob.CheckForAndApplyPendingEntityUpdatesAsync(welnerexDataSrc, welnerexClient, progress, cancellationToken).ConfigureAwait(false);
                    
                }
            }
          
            else if (op is PushRepairOrderWelnerexShopDbOp pushRepairOrderWelnerexShopDbOp)
            {
                //1st
                await RepairOrdersPushJob.GetAndPushSingleROAsync(context.DataSource, context.DviClient, context.DalrevoCompanyKey, context.State, pushRepairOrderWelnerexShopDbOp.RepairOrderNumber, progress, cancellationToken).ConfigureAwait(false);

                //2nd
                if (context.TryGetWelnerexServices(out var welnerexDataSrc, out var welnerexClient))
                {
                    // Unlike the full push, the single-order path uploads entities but does not
                    // check for pending inserts.
                    await WelnerexEntitiesPushJob.QueryAndUploadEntitiesAsync(context.DataSource, welnerexDataSrc, welnerexClient, context.State, progress, cancellationToken).ConfigureAwait(false);
                }

            }
            else
            {
                // An unknown op type throws here, and DoOpAsync's general handler then applies the
                // error policy to it.
                throw new ArgumentOutOfRangeException(nameof(op), op.GetType().FullName, "Encountered unexpected/unsupported op type: " + op.GetType().FullName + ".");
            }
        }




        
    }
}
