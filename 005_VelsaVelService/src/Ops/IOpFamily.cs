/*
 * Groups an op family's well-known singleton ops (setup, do-nothing and clear-channel) with the
 * lists of ops run initially and on an interval.
 */
using System.Collections.Generic;

namespace VelsaVel.Service.Ops
{
    public interface IOpFamily<TOp> where TOp : IOp
    {
        ISingletonOp<TOp> SetupOp { get; }

        ISingletonOp<TOp> NothingOp { get; }

        ISingletonOp<TOp> ClearChannelOp { get; }

        IReadOnlyList<ISingletonOp<TOp>> InitialOps { get; }

        IReadOnlyList<ISingletonOp<TOp>> IntervalOps { get; }
    }
}
