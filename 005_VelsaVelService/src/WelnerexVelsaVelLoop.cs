/*
 * Checks the arguments, builds the Welnerex main op loop, the meta op loop, the Welnerex dooer and
 * the event dispatcher, and hands them all to CommonVelsaVelLoop.Run2Async, logging how the run
 * ended.
 */
using VelsaVel.Service.Ops;
using VelsaVel.Service.SignalR;
using Meldanor.Utility;
using System;
using System.Threading;
using System.Threading.Tasks;
namespace VelsaVel.Service
{
    /// <summary>
    /// Entry point for the Welnerex flavour. It wires Welnerex ops into the shared loop.
    /// </summary>
    public static class WelnerexVelsaVelLoop
    {
        /// <summary>
        ///     <para>
        ///         This method is the entry point for running the Welnerex implementation of VelsaVel.
        ///     </para>
        /// </summary>
        public static async Task RunAsync(VelsaVelServiceContext context, Config.EffectiveConfig effectiveConfig, SemaphoreSlim dviThrottle, CancellationToken cancellationToken)
        {
            if (context is null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            if (effectiveConfig is null)
            {
                throw new ArgumentNullException(nameof(effectiveConfig));
            }
            if (dviThrottle is null)
            {
                throw new ArgumentNullException(nameof(dviThrottle));
            }

            // Stays null when shutdown cancels the run, becomes true on a normal return and false
            // on any other exception; the finally block logs it.
            bool? ok = null;

            context.Reporting.LogEvent("WelnerexVelsaVelLoop::RunAsync: Entered...");
            try
            {
                var mainOpLoop = new OpLoop<WelnerexOp>(WelnerexOpFamily.Instance, context.Interval);
                // The main loop polls at context.Interval while the meta loop uses a fixed
                // one-minute interval.
                var metaOpLoop = new OpLoop<MetaOp>(MetaOpFamily.Instance, TimeSpan.FromMinutes(1));
                // The dooer gets the same dviThrottle that Run2Async uses, so ops and SignalR
                // setup share its slots.
                var mainOpDooper = new WelnerexVelsaVelOpDooer(context, dviThrottle);
                // The dispatcher is given both loops and Reporting before Run2Async starts them.
                var hubClient = new WelnerexVelsaVelSignalREventsToOpDispatcher(mainOpLoop, metaOpLoop, context.Reporting);

                await CommonVelsaVelLoop.Run2Async(
                    context,
                    effectiveConfig,
                    mainOpLoop,
                    metaOpLoop,
                    mainOpDooper,
                    hubClient,
                    cancellationToken,
                    dviThrottle
                    ).ConfigureAwait(false);
                ok = true;
            }
            catch (OperationCanceledException)
            when (cancellationToken.IsCancellationRequested)
            {
                // Only a cancellation while this token is cancelled counts as shutdown. Any other
                // OperationCanceledException reaches the general catch, where it is logged as
                // fatal and rethrown.
                context.Reporting.LogEvent("WelnerexVelsaVelLoop::RunAsync: Operation cancelled due to service shutdown.");
            }
            catch (Exception ex)
            {
                ok = false;
                context.Reporting.LogFatal("WelnerexVelsaVelLoop::RunAsync: : Unhandled exception in RunAsync. Re-throwing.", ex);
                throw;
            }
            finally
            {
                context.Reporting.LogEvent("WelnerexVelsaVelLoop::RunAsync: : returning (ok: {0}).".Fmt(ok));
            }
        }
    }
}
