/*
 * Runs the shared service loop for either op flavour. It initialises the main op loop, builds a
 * SignalR client, and initialises the meta op loop with a dooer bound to that client's ServerHub.
 * It then runs SignalR start-up and both loops side by side. The one dviThrottle semaphore is
 * taken around client creation and again around client start. Callers also hand that semaphore to
 * their op dooers, so these steps compete with ops for the same slots.
 */
using VelsaVel.Config;
using VelsaVel.Service.Ops;
using VelsaVel.Services.Reporting;
using VelsaVel.Services.DalrevoWebServices.SignalR;
using Dalrevo.Welnerex.SignalR;
using Meldanor.Utility;
using System;
using System.Threading;
using System.Threading.Tasks;
namespace VelsaVel.Service
{
    internal static class CommonVelsaVelLoop
    {
        public static async Task Run2Async<TOp>(
            VelsaVelServiceContext context,
            EffectiveConfig effectiveConfig,
            OpLoop<TOp> mainOpLoop,
            OpLoop<MetaOp> metaOpLoop,
            IOpDooer<TOp> mainOpDooer,
            IVelsaVelHubClient hubClient,
            CancellationToken cancellationToken,
            SemaphoreSlim dviThrottle
            )
            where TOp : class, IOp
        {
            // Runs the main loop's InitAsync inside a reported scope before any SignalR work. The
            // static lambda cannot capture locals, so the loop and dooer travel in the tuple
            // argument.
            await RunScopedAsync(context, $"{nameof(CommonVelsaVelLoop)}::{nameof(Run2Async)}: : MainOpLoop.{nameof(OpLoop<TOp>.InitAsync)}", (MainOpLoop: mainOpLoop, DooperRole: mainOpDooer), static async (args, p, ct) =>
            {
                await args.MainOpLoop.InitAsync(args.DooperRole, p, ct).ConfigureAwait(false);
            }, cancellationToken).ConfigureAwait(false);

            // Set only after WaitAsync succeeds, so a wait cut short by cancellation leaves
            // nothing to release in finally.
            bool semaphoreAcquired = false;
            ISignalRClient signalRClient;
            try
            {
                var dviThrottleSlot = dviThrottle.CurrentCount;
                context.Reporting.LogEvent((nameof(CreateSignalRClientAsync) + " DVI throttle has {0}/5 slots available. Waiting for semaphore...").FmtInv(dviThrottleSlot));
                await dviThrottle.WaitAsync(cancellationToken).ConfigureAwait(false);
                semaphoreAcquired = true;
                context.Reporting.LogEvent($"{nameof(CreateSignalRClientAsync)} Acquired DVI throttle semaphore. Executing operation.");

                // The slot is held only while the client is built and is released before it
                // starts. Starting takes a slot again in StartSignalRAsync.
                signalRClient = await CreateSignalRClientAsync(context, effectiveConfig, hubClient, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                if (semaphoreAcquired)
                {
                    context.Reporting.LogEvent($"{nameof(CreateSignalRClientAsync)} Releasing DVI throttle semaphore.");
                    dviThrottle.Release();
                }
            }

            // Disposes the client when the loops end or any task throws, whichever client
            // CreateSignalRClientAsync returned.
            await using ((signalRClient).ConfigureAwait(false))
            {
                // The meta dooer needs the client's ServerHub, which is why the meta loop is
                // initialised only after the client exists, unlike the main loop.
                var metaOperator = new MetaOpDooer(context, signalRClient.ServerHub);
                await RunScopedAsync(context, $"{nameof(CommonVelsaVelLoop)}::{nameof(Run2Async)}: : MetaOpLoop.{nameof(OpLoop<MetaOp>.InitAsync)}", (MetaOpLoop: metaOpLoop, Dooper: metaOperator), static async (args, p, ct) =>
                {
                    await args.MetaOpLoop.InitAsync(args.Dooper, p, ct).ConfigureAwait(false);
                }, cancellationToken).ConfigureAwait(false);

                context.Reporting.LogEvent($"{nameof(CommonVelsaVelLoop)}::{nameof(Run2Async)}: Starting loop tasks...");
                // None of the three tasks is awaited here, so SignalR start-up, which may first
                // wait for a throttle slot, runs alongside both loops.
                var signalRStartTask = StartSignalRAsync(context, signalRClient, dviThrottle, cancellationToken);
                var mainOpLoopTask = mainOpLoop.LoopAsync(mainOpDooer, cancellationToken);
                var metaOpLoopTask = metaOpLoop.LoopAsync(metaOperator, cancellationToken);

                // await the three tasks. Throw if any of them throws.
                context.Reporting.LogEvent($"{nameof(CommonVelsaVelLoop)}::{nameof(Run2Async)}: ...now awaiting loop tasks.");
                // If SignalR start-up finishes first and faulted, awaiting it rethrows at once
                // instead of waiting for the loops as well. A start that succeeded or was
                // cancelled falls through to WhenAll.
                if (ReferenceEquals(await Task.WhenAny(signalRStartTask, mainOpLoopTask, metaOpLoopTask).ConfigureAwait(false), signalRStartTask)
                    && (signalRStartTask.Status != TaskStatus.RanToCompletion) && (signalRStartTask.Status != TaskStatus.Canceled))
                {
                    await signalRStartTask.ConfigureAwait(false);
                }
                // WhenAll ends only when all three tasks have ended, and throws if any of them
                // faulted or was cancelled.
                await Task.WhenAll(signalRStartTask, mainOpLoopTask, metaOpLoopTask).ConfigureAwait(false);
                context.Reporting.LogNonfatal($"{nameof(CommonVelsaVelLoop)}::{nameof(Run2Async)}: All loop tasks completed without error. This should never happen.");
            }
        }
        /// <summary>
        /// Runs the action inside a reporting scope with this name, passing context.OpErrPolicy
        /// along; actionArg reaches actionAsync unchanged.
        /// </summary>
        private static Task RunScopedAsync<TArg>(VelsaVelServiceContext context,
            string name,
            TArg actionArg,
            Func<TArg, IScopedProgress<string>, CancellationToken, Task> actionAsync,
            CancellationToken cancellationToken
        ) => context.Reporting.RunScopedProgressAsync(name, context.OpErrPolicy, actionArg, actionAsync, cancellationToken);

        /// <summary>
        /// Takes a throttle slot, starts the client, and gives the slot back in finally whether the
        /// start succeeds or fails.
        /// </summary>
        private static async Task StartSignalRAsync(VelsaVelServiceContext context,
            ISignalRClient signalRClient,
            SemaphoreSlim dviThrottle,
            CancellationToken cancellationToken)
        {
            bool semaphoreAcquired = false;
            try
            {
                var dviThrottleSlot = dviThrottle.CurrentCount;
                context.Reporting.LogEvent($"{nameof(CommonVelsaVelLoop)}::{nameof(StartSignalRAsync)}: " +
                    "DVI throttle has {0}/5 slots available. Waiting to start SignalR connection...".FmtInv(dviThrottleSlot));
                await dviThrottle.WaitAsync(cancellationToken).ConfigureAwait(false);
                semaphoreAcquired = true;
                context.Reporting.LogEvent($"{nameof(CommonVelsaVelLoop)}::{nameof(StartSignalRAsync)}: " +
                    "Acquired DVI throttle. Starting SignalR Client ({0})...".FmtInv(signalRClient.GetType().Name));
                await signalRClient.StartAsync(cancellationToken).ConfigureAwait(false);
                context.Reporting.LogEvent($"{nameof(CommonVelsaVelLoop)}::{nameof(StartSignalRAsync)}: SignalR Client started.");
            }
            finally
            {
                if (semaphoreAcquired)
                {
                    context.Reporting.LogEvent($"{nameof(CommonVelsaVelLoop)}::{nameof(StartSignalRAsync)}: Releasing DVI throttle after SignalR connection.");
                    dviThrottle.Release();
                }
            }
        }

        /// <summary>
        /// Returns NoopSignalRClient.Instance when TryGetSignalRServices fails. Otherwise it
        /// returns DalrevoAncSignalRClient if UseAspNetCoreSignalRClient is set, or
        /// DalrevoSignalRClient if not. Both get the same config, options, hub client and
        /// signalRAuthHack, and differ only in type and in the listener built from Reporting.
        /// </summary>
        private static async Task<ISignalRClient> CreateSignalRClientAsync(
            VelsaVelServiceContext context,
            EffectiveConfig effectiveConfig,
            IVelsaVelHubClient hubClient,
            CancellationToken cancellationToken
            )
        {
            if (context is null)
            {
                throw new ArgumentNullException(nameof(context));
            }
            // Reporting is checked because each real client is given a listener built from it.
            if (context.Reporting is null)
            {
                throw new ArgumentException(message: $"{nameof(context)}.{nameof(VelsaVelServiceContext.Reporting)} is null.", paramName: nameof(context));
            }
            if (context.TryGetSignalRServices(out var signalRConfig, out var signalRAuthHack))
            {
                // EnsureCurrentAsync is awaited before SignalRHttpRequestOptions is read and
                // before either client receives signalRAuthHack.
                await signalRAuthHack.EnsureCurrentAsync(cancellationToken).ConfigureAwait(false);
                var hackedSignalrRSOptionsFuture = context.DataSource.SignalRHttpRequestOptions;

                if (signalRConfig.UseAspNetCoreSignalRClient)
                {
                    var client = new DalrevoAncSignalRClient(
                        signalRConfig,
                        effectiveConfig,
                        hackedSignalrRSOptionsFuture,
                        hubClient,
                        VelsaVelHubClientConnectionEvents.CreateAncListener(context.Reporting),
                        signalRAuthHack
                        );
                    return client;
                }
                else
                {
                    var client = new DalrevoSignalRClient(
                        signalRConfig,
                        effectiveConfig,
                        hackedSignalrRSOptionsFuture,
                        hubClient,
                        VelsaVelHubClientConnectionEvents.CreateListener(context.Reporting),
                        signalRAuthHack
                        );
                    return client;
                }
            }
            else
            {
                return NoopSignalRClient.Instance;
            }
        }
    }
}
