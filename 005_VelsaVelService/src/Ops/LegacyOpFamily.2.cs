/*
 * Builds the legacy op family as a singleton whose members point at four data-less legacy ops.
 * Each op has a private constructor and a static Instance, so every reference to one of them is
 * the same object. The family has no initial ops and only the repair-order push as its interval
 * op.
 */
using System;
using System.Collections.Generic;

namespace VelsaVel.Service.Ops
{
    /// <summary>
    ///     Describes the legacy type operations possible.
    /// </summary>
    public sealed class LegacyOpFamily : IOpFamily<LegacyOp>
    {
        public static LegacyOpFamily Instance { get; } = new LegacyOpFamily();

        private LegacyOpFamily()
        {
        }

        /// <summary>
        /// Expression-bodied, so SetupLegacyOp.Instance is read on each call, while the properties
        /// below capture their instance once at construction; both yield the same object.
        /// </summary>
        public ISingletonOp<LegacyOp> SetupOp => SetupLegacyOp.Instance;

        public ISingletonOp<LegacyOp> NothingOp { get; } = NothingLegacyOp.Instance;

        public ISingletonOp<LegacyOp> ClearChannelOp { get; } = ClearChannelLegacyOp.Instance;

        /// <summary>
        /// Empty, so callers iterating the initial ops of this family get zero items.
        /// </summary>
        public IReadOnlyList<ISingletonOp<LegacyOp>> InitialOps { get; } = Array.Empty<ISingletonOp<LegacyOp>>();


        /// <summary>
        ///     When we're not doing anything else, push out repair orders on the interval to keep
        ///     things informed.
        /// </summary>
        public IReadOnlyList<ISingletonOp<LegacyOp>> IntervalOps { get; } =
            new ISingletonOp<LegacyOp>[] { PushLegacyRepairOrdersOp.Instance };
    }

    public sealed class NothingLegacyOp : SingletonLegacyOp
    {
        public static NothingLegacyOp Instance { get; } = new NothingLegacyOp();

        private NothingLegacyOp()
        {
        }

        public override string ShortName => "NothingLegacyOp";
    }

    public sealed class ClearChannelLegacyOp : SingletonLegacyOp
    {
        public static ClearChannelLegacyOp Instance { get; } = new ClearChannelLegacyOp();

        private ClearChannelLegacyOp()
        {
        }

        public override string ShortName => "ClearChannelLegacyOp";
    }

    public sealed class SetupLegacyOp : SingletonLegacyOp
    {
        public static SetupLegacyOp Instance { get; } = new SetupLegacyOp();

        private SetupLegacyOp()
        {
        }

        public override string ShortName => "SetupLegacyOp";
    }

    /// <summary>
    /// The plural, data-less interval op, as distinct from the per-order PushLegacyRepairOrderOp,
    /// which carries an RO number.
    /// </summary>
    public sealed class PushLegacyRepairOrdersOp : SingletonLegacyOp
    {
        public static PushLegacyRepairOrdersOp Instance { get; } = new PushLegacyRepairOrdersOp();

        private PushLegacyRepairOrdersOp()
        {
        }

        public override string ShortName => "PushLegacyRepairOrdersOp";
    }
}
