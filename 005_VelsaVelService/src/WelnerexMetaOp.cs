/*
 * Defines the ops carried by the meta loop. The interval and clear-queue ops are shared singletons
 * handed to that loop when it is built. PingPong carries the hub's ping token, and FailFastMetaOp
 * can terminate the process.
 */
using VelsaVel.Model;
using System;
using System.Diagnostics.CodeAnalysis;

namespace VelsaVel.Service
{
    public abstract class WelnerexMetaOp : IOp
    {
        protected WelnerexMetaOp()
        {
        }

    }

    public sealed class IntervalMetaOp : WelnerexMetaOp
    {
        private IntervalMetaOp()
        {
        }

        public static IntervalMetaOp Instance { get; } = new IntervalMetaOp();
    }

    public sealed class PingPongWelnerexSignalROp : WelnerexMetaOp
    {
        public PingPongWelnerexSignalROp(long token)
        {
            this.Token = token;
        }

        /// <summary>
        /// Set once from the Ping callback's argument.
        /// </summary>
        public long Token { get; }
    }


    public sealed class ClearWelnerexStateOp : WelnerexMetaOp
    {
        public ClearWelnerexStateOp()
        {
        }
    }

    public sealed class ClearShopDbOpQueueOp : WelnerexMetaOp
    {
        private ClearShopDbOpQueueOp()
        {
        }

        public static ClearShopDbOpQueueOp Instance { get; } = new ClearShopDbOpQueueOp();
    }

    public sealed class FailFastMetaOp : WelnerexMetaOp
    {
        public FailFastMetaOp()
        {
        }

        [DoesNotReturn]
        public void Seppuku()
        {
            // Environment.FailFast ends the process without running finally blocks, so the throw
            // below is not reached.
            Environment.FailFast("Received " + nameof(FailFastMetaOp) + ".");
            throw new InvalidOperationException("This branch should never be taken.");
        }
    }
}
