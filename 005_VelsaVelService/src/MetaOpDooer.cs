/*
 * Handles meta ops that act on the service itself rather than on repair-order data: answering a
 * SignalR ping with a pong, clearing in-memory state, and terminating the process on request.
 * MetaOpDooer checks the op for null and passes it with the caller's progress to the nested Impl,
 * which holds the context and server hub. Waiting between ops logs nothing for this family.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using VelsaVel.Service.Ops;
using VelsaVel.Services.DalrevoWebServices.SignalR;

namespace VelsaVel.Service
{
    public sealed class MetaOpDooer : IOpDooer<MetaOp>
    {
        private readonly Impl impl;

        /// <summary>
        /// No checks here; Impl's constructor throws ArgumentNullException for a null context or
        /// hub.
        /// </summary>
        public MetaOpDooer(VelsaVelServiceContext context, IVelsaVelServerHub serverHub)
        {
            this.impl = new Impl(context, serverHub);
        }

        /// <summary>
        /// Do nothing.
        /// </summary>
        void IOpDooer<MetaOp>.OnStartingWaitForNextOp(TimeSpan interval)
        {
        }

        public async Task DoOpAsync(MetaOp op, IProgress<string> progress, CancellationToken cancellationToken)
        {
            if (op is null) throw new ArgumentNullException(nameof(op));

            await impl.Do_IMetaOpDooerImpl_Async(op, progress, cancellationToken).ConfigureAwait(false);
        }

        private sealed class Impl : IMetaOpDooerImpl
        {
            private readonly VelsaVelServiceContext context;
            private readonly IVelsaVelServerHub serverHub;

            public Impl(VelsaVelServiceContext context, IVelsaVelServerHub serverHub)
            {
                this.context = context ?? throw new ArgumentNullException(nameof(context));
                this.serverHub = serverHub ?? throw new ArgumentNullException(nameof(serverHub));
            }

            public async Task Do_SignalRPingPongMetaOp_Async(SignalRPingPongMetaOp op, IProgress<string> progress, CancellationToken cancellationToken)
            {
                // Sends the op's token back in the pong through the hub, honouring the caller's
                // cancellation token.
                await serverHub.PongAsync(op.Token, "Farts", cancellationToken).ConfigureAwait(false);
            }

            public Task Do_ClearWelnerexStateMetaOp_Async(ClearWelnerexStateMetaOp op, IProgress<string> progress, CancellationToken cancellationToken)
            {
                context.Reporting.LogEvent("Clearing in-memory state/cache in response to receiving ClearWelnerexStateMetaOp.");
                // Runs synchronously and returns an already completed task, so there is nothing to
                // await.
                context.State.Clear();
                return Task.CompletedTask;
            }

            public async Task Do_FailFastMetaOp_Async(FailFastMetaOp op, IProgress<string> progress, CancellationToken cancellationToken)
            {
                await DelayedSeppukuAsync().ConfigureAwait(false);
            }

            [DoesNotReturn]
            private async Task DelayedSeppukuAsync()
            {
                context.Reporting.LogFatal("Will self-terminate process in 3 seconds in response to receiving FailFastMetaOp.");
                // The delay takes no cancellation token, so cancelling the op after this point
                // does not stop termination.
                await Task.Delay(TimeSpan.FromSeconds(3)).ConfigureAwait(false);
                Seppuku();
            }

            [DoesNotReturn]
            private void Seppuku()
            {
                // FailFast ends the process without running finally blocks; the throw after it
                // exists only so the method has no normal exit, matching DoesNotReturn.
                Environment.FailFast("Received FailFastMetaOp.");
                throw new InvalidOperationException("This branch should never be taken.");
            }
        }
    }
}
