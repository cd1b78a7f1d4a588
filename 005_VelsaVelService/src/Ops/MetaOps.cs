/*
 * Defines the meta family of control ops. Most are singletons built on SingletonMetaOp, each with
 * a private constructor and a static Instance, so reference equality tells them apart.
 * SignalRPingPongMetaOp is the exception and carries a per-instance token. MetaOpFamily wires in
 * the nothing and clear-channel singletons, leaves SetupOp null and has empty initial and interval
 * lists.
 */
using System;

namespace VelsaVel.Service.Ops
{
    public abstract class MetaOp : IOp
    {
        protected MetaOp()
        {
        }

        public abstract string ShortName { get; }
    }

    public abstract class SingletonMetaOp : MetaOp, ISingletonOp<MetaOp>
    {
        protected SingletonMetaOp()
        {
        }

        /// <summary>
        /// Returns the object itself typed as MetaOp, which satisfies ISingletonOp&lt;MetaOp&gt;.
        /// </summary>
        public MetaOp AsBaseOp => this;

        /// <summary>
        /// Reference equality is enough because each sealed subclass has one instance.
        /// NothingMetaOp.Instance.Equals(NothingMetaOp.Instance) is true, while comparing it with
        /// ClearChannelMetaOp.Instance or with null gives false.
        /// </summary>
        public bool Equals(MetaOp other)
        {
            return ReferenceEquals(this, other);
        }
    }

    public sealed class MetaOpFamily : IOpFamily<MetaOp>
    {
        public static MetaOpFamily Instance { get; } = new MetaOpFamily();

        private MetaOpFamily()
        {
        }

        /// <summary>
        /// The meta family has no setup op, so code reading SetupOp through IOpFamily can get null.
        /// </summary>
        public ISingletonOp<MetaOp> SetupOp => null;

        public ISingletonOp<MetaOp> NothingOp { get; } = NothingMetaOp.Instance;

        public ISingletonOp<MetaOp> ClearChannelOp { get; } = ClearChannelMetaOp.Instance;

        public System.Collections.Generic.IReadOnlyList<ISingletonOp<MetaOp>> InitialOps { get; } = Array.Empty<ISingletonOp<MetaOp>>();

        public System.Collections.Generic.IReadOnlyList<ISingletonOp<MetaOp>> IntervalOps { get; } = Array.Empty<ISingletonOp<MetaOp>>();
    }

    public sealed class NothingMetaOp : SingletonMetaOp
    {
        public static NothingMetaOp Instance { get; } = new NothingMetaOp();

        private NothingMetaOp()
        {
        }

        public override string ShortName => "NothingMetaOp";
    }

    public sealed class ClearChannelMetaOp : SingletonMetaOp
    {
        public static ClearChannelMetaOp Instance { get; } = new ClearChannelMetaOp();

        private ClearChannelMetaOp()
        {
        }

        public override string ShortName => "ClearChannelMetaOp";
    }

    public sealed class SignalRPingPongMetaOp : MetaOp
    {
        public SignalRPingPongMetaOp(long token)
        {
            Token = token;
        }

        public long Token { get; }

        /// <summary>
        /// ShortName leaves out the token, so ping ops with different tokens share one name.
        /// </summary>
        public override string ShortName => "SignalRPingPongMetaOp";
    }

    /// <summary>
    /// Singleton control op whose handler is Do_ClearWelnerexStateMetaOp_Async.
    /// </summary>
    public sealed class ClearWelnerexStateMetaOp : SingletonMetaOp
    {
        public static ClearWelnerexStateMetaOp Instance { get; } = new ClearWelnerexStateMetaOp();

        private ClearWelnerexStateMetaOp()
        {
        }

        public override string ShortName => "ClearWelnerexStateMetaOp";
    }

    public sealed class FailFastMetaOp : SingletonMetaOp
    {
        public static FailFastMetaOp Instance { get; } = new FailFastMetaOp();

        private FailFastMetaOp()
        {
        }

        public override string ShortName => "FailFastMetaOp";
    }
}
