/*
 * Marks an op that has one shared instance and exposes it as its family's base op type.
 */
using System;

namespace VelsaVel.Service.Ops
{
    public interface ISingletonOp<TBaseOp> : IOp, IEquatable<TBaseOp> where TBaseOp : IOp
    {
        TBaseOp AsBaseOp { get; }
    }
}
