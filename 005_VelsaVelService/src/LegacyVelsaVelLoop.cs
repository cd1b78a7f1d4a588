using VelsaVel.Service.Ops;
using VelsaVel.Service.SignalR;
using Meldanor.Utility;
using System;
using System.Threading;
using System.Threading.Tasks;
namespace VelsaVel.Service
{
    /// <summary>
    /// Entry point for the Legacy flavour. It matches the Welnerex entry point except for the op
    /// family, dooer and dispatcher types.
    /// </summary>
    public static class LegacyVelsaVelLoop
    {
        /// <summary>
        /// <para>
        /// This method is the entry point for running the Legacy implementation of VelsaVel.
        /// </para>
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

            bool? ok = null;

            // The log text names the Welnerex loop even though this is the Legacy path, so Legacy runs
            // produce log lines that look like Welnerex ones.
            context.Reporting.LogEvent("WelnerexVelsaVelLoop::RunAsync: Entered...");
            try
            {
                var mainOpLoop = new OpLoop<LegacyOp>(LegacyOpFamily.Instance, context.Interval);
                // The meta loop uses a fixed one-minute interval here as well.
                var metaOpLoop = new OpLoop<MetaOp>(MetaOpFamily.Instance, TimeSpan.FromMinutes(1));
                var mainOpDooper = new LegacyVelsaVelOpDooer(context, dviThrottle);
                var hubClient = new LegacyVelsaVelSignalREventsToOpDispatcher(mainOpLoop, metaOpLoop, context.Reporting);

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
                context.Reporting.LogEvent("WelnerexVelsaVelLoop::RunAsync: Operation cancelled due to service shutdown.");
            }
            catch (Exception ex)
            {
                ok = false;
                context.Reporting.LogFatal($"Unhandled exception in WelnerexVelsaVelLoop::RunAsync: . Re-throwing.", ex);
                throw;
            }
            finally
            {
                context.Reporting.LogEvent("WelnerexVelsaVelLoop::RunAsync: : returning (ok: {0}).".Fmt(ok));
            }
        }
    }
}
