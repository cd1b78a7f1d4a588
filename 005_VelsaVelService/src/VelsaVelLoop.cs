/*
 * Runs the service by building two op loops, one for shop-database ops on the context's interval
 * and one for meta ops every minute, and queuing the startup shop-database ops. It then creates a
 * SignalR client whose hub callbacks enqueue ops into both loops. The client start and both loops
 * run at the same time, and the method waits for all three tasks, ending early if the SignalR
 * start faults. Each loop gives its ops to its own doer: VelsaVelOpDooer for shop-database work,
 * and MetaOpDooer, which also gets the client's server hub.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Channels;
using System.Dynamic;
using VelsaVel.Config;
using VelsaVel.Data;
using VelsaVel.Db;
using VelsaVel.Model;
using VelsaVel.Service.Jobs;
using VelsaVel.Services;
using VelsaVel.Services.Dvi;
using VelsaVel.Services.Dvi.Requests;
using VelsaVel.Services.Welnerex;
using VelsaVel.Services.DalrevoWebServices;
using VelsaVel.Services.DalrevoWebServices.SignalR;
using VelsaVel.Services.Reporting;
using Dalrevo.Welnerex.SignalR;
using Sfcd.Utility;
using TargetSystem = Dalrevo.Welnerex.Dtos.TargetSystem;
using System.Diagnostics.CodeAnalysis;


namespace VelsaVel.Service
{
    // ReSharper disable once InconsistentNaming
    public sealed class VelsaVelLoop
    {

        /// <summary>
        /// Public entry point. It checks its arguments, prepares both loops and hands them to the
        /// private overload. Any exception is logged as fatal and rethrown, and the finally block
        /// logs the outcome as ok True or False.
        /// </summary>
        public static async Task RunAsync(VelsaVelServiceContext context, EffectiveConfig effectiveConfig, CancellationToken cancellationToken)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            if (effectiveConfig == null) throw new ArgumentNullException(nameof(effectiveConfig));

            bool? ok = null;
            context.Reporting.LogEvent(nameof(VelsaVelLoop) +"::"+ nameof(RunAsync)+ ": Entered...");
            try
            {
                //--------------------------------
                //  Setup WelnerexShopDbOp Loop

                var shopDbOpLoop = new OpLoop<WelnerexShopDbOp>(
                    intervalOp: IntervalShopDbOp.Instance,
                    clearOp: ClearChannelOp.Instance,
                    interval: context.Interval
                );
                // Startup ops are requested in this order: setup script, shop context, labor-ops
                // graph, the full repair-order push when the target allows it, and last the
                // pending-data check.
                shopDbOpLoop.RequireEnqueue(RunSetupShopDbWelnerexShopDbOp.Instance);
                shopDbOpLoop.RequireEnqueue(PushShopDbContextWelnerexShopDbOp.Instance);
                shopDbOpLoop.RequireEnqueue(PushLaborOpsGraphWelnerexShopDbOp.Instance);

                // For this target system the full repair-order push is left out of the startup
                // ops. Hub item callbacks can still queue it, and an IntervalShopDbOp handed to
                // VelsaVelOpDooer is still run as that push.
                if (context.DataSource.TargetSystem.Equals(TargetSystem.ShopMonkey))
                {
                    //Don't Enqueue Push Repair Orders
                }
                else
                {
                    shopDbOpLoop.RequireEnqueue(PushRepairOrdersWelnerexShopDbOp.Instance);
                }
                shopDbOpLoop.RequireEnqueue(PendingDataCheckWelnerexShopDbOp.Instance);

                
                //--------------------------------
                //  Setup WelnerexMetaOp Loop

                var metaOpLoop = new OpLoop<WelnerexMetaOp>(
                    intervalOp: IntervalMetaOp.Instance,
                    clearOp: ClearShopDbOpQueueOp.Instance,
                    interval: TimeSpan.FromMinutes( 1 )
                );

                //--------------------------------
                //  Run Both Starts


                await RunAsync(context, effectiveConfig, shopDbOpLoop, metaOpLoop, cancellationToken).ConfigureAwait(false);


                ok = true;
                return;
            }
            catch( Exception e)
            {
                ok = false;
                context.Reporting.LogFatal("Unhandled exception in " +nameof(VelsaVelLoop)+ "::" + nameof(RunAsync) + ": . Re-throwing.", e);
                throw;
            }
            finally
            {
                context.Reporting.LogEvent( "{0}.{1}: returning (ok: {2}).".Fmt(nameof(VelsaVelLoop), nameof(RunAsync), ok));
            }
        }

        private static async Task RunAsync(VelsaVelServiceContext context, EffectiveConfig effectiveConfig, OpLoop<WelnerexShopDbOp> shopDbOpLoop, OpLoop<WelnerexMetaOp> metaOpLoop, CancellationToken cancellationToken)
        {
            var shopDbOpDooer = new VelsaVelOpDooer(context);
            // The dispatcher holds both loops so hub callbacks can enqueue into them, and it must
            // exist before the client that receives it.
            var signalREventsToShopDbOpAndMetaOps = new VelsaVelSignalREventsToOpDispatcher(shopDbOpLoop, metaOpLoop, context.Reporting);

            var signalRClient = await CreateSignalRClientAsync(context, effectiveConfig, signalREventsToShopDbOpAndMetaOps, cancellationToken).ConfigureAwait(false);
            // The client is disposed asynchronously whenever this method exits, whether by return
            // or by exception.
            await using var signalRClientDisposal = signalRClient.ConfigureAwait(false);

            // Built after the client because it needs the client's server hub.
            var metaOpDooer = new MetaOpDooer(context, signalRClient.ServerHub);

            context.Reporting.LogEvent(nameof(VelsaVelLoop) + "::" + nameof(RunAsync) + ": Starting loop tasks...");
            // None of the three tasks waits for another, so the loops begin working before SignalR
            // has finished connecting.
            var signalRStartTask = StartSignalRAsync(context, signalRClient, cancellationToken);
            var shopOpLoopTask = shopDbOpLoop.LoopAsync(shopDbOpDooer, cancellationToken);
            var metaOpLoopTask = metaOpLoop.LoopAsync(metaOpDooer, cancellationToken);

            context.Reporting.LogEvent(nameof(VelsaVelLoop) + "::" + nameof(RunAsync) + ": ...now awaiting loop tasks.");
            // Task.WhenAny only reports which task ended first and never throws for a faulted one,
            // hence the check below.
            var firstTaskToComplete = await Task.WhenAny(signalRStartTask, shopOpLoopTask, metaOpLoopTask).ConfigureAwait(false);
            if (ReferenceEquals(firstTaskToComplete, signalRStartTask))
            {
                //Ensure we've awaited Exceptions from the Start task (if any)	
                try
                {
                    // A faulted start task is awaited here to rethrow its exception at once,
                    // ending the method without waiting for the loops. A completed or canceled
                    // start falls through to Task.WhenAll.
                    if (signalRStartTask.Status != TaskStatus.RanToCompletion && signalRStartTask.Status != TaskStatus.Canceled)
                    {
                        await signalRStartTask.ConfigureAwait(false);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }

            // If any of the three faults, awaiting Task.WhenAll throws once all of them have
            // ended.
            await Task.WhenAll(signalRStartTask, shopOpLoopTask, metaOpLoopTask).ConfigureAwait(false);
            // The loops are expected to run until cancellation or failure, so reaching this line
            // is logged as nonfatal.
            context.Reporting.LogNonfatal(nameof(VelsaVelLoop) + "::" + nameof(RunAsync) + ": All loop tasks completed without error. This should never happen.");
        }

        private static async Task StartSignalRAsync(VelsaVelServiceContext context, ISignalRClient signalRClient, CancellationToken cancellationToken)
        {
            context.Reporting.LogEvent(nameof(VelsaVelLoop) + "::" + nameof(StartSignalRAsync) + ": " + "Starting SignalR Client ({0})...".FmtInv(signalRClient.GetType().Name));
            await signalRClient.StartAsync(cancellationToken).ConfigureAwait(false);
            context.Reporting.LogEvent(nameof(VelsaVelLoop) + "::" + nameof(StartSignalRAsync) + ": " + "SignalR Client started.");
        }


        /// <summary>
        /// Builds the hub client but does not start it; the dispatcher passed in receives its hub
        /// callbacks.
        /// </summary>
        private static async Task<ISignalRClient> CreateSignalRClientAsync(VelsaVelServiceContext context, EffectiveConfig effectiveConfig, VelsaVelSignalREventsToOpDispatcher signalREventsDispatcher, CancellationToken cancellationToken)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            if (context.Reporting == null) throw new ArgumentException($"{nameof(context.Reporting)} is null.", nameof(context));

            // When SignalR services are not configured, a shared no-op client is returned, so the
            // rest of startup needs no special case.
            if (context.TryGetSignalRServices(out var signalRConfig, out var signalRAuthHack))
            {
                await signalRAuthHack.EnsureCurrentAsync(cancellationToken).ConfigureAwait(false);

                var dataSourceSignalRClientConfig = context.DataSource.SignalRHttpRequestOptions;

                //Choose an implementation:
                //  Asp.Net Core SignalR Client
                //  Or Microsoft.AspNet.SignalR.Client:
                if (signalRConfig.UseAspNetCoreSignalRClient)
                {
                    // The UseAspNetCoreSignalRClient flag picks the variant. Both get the same
                    // configs, dispatcher and auth helper, and differ only in the connection-event
                    // listener built for reporting.
                    return new DalrevoAncSignalRClient(signalRConfig, effectiveConfig, dataSourceSignalRClientConfig, signalREventsDispatcher, VelsaVelHubClientConnectionEvents.CreateAncListener(context.Reporting), signalRAuthHack );
                }
                else
                {
                    return new DalrevoSignalRClient(signalRConfig, effectiveConfig, dataSourceSignalRClientConfig, signalREventsDispatcher, VelsaVelHubClientConnectionEvents.CreateListener(context.Reporting), signalRAuthHack );
                }
            }
            else
            {
                return NoopSignalRClient.Instance;
            }

        }
    }
}
