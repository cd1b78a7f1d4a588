/*
 * Equality delegates to Compare, so two identifiers are equal when both have the same Number or,
 * when neither has one, ordinally equal Text; FromText("5") equals FromNumber(5).
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Meldanor.Utility;
namespace VelsaVel.Model;

/// <summary>
/// System.IEquatable implementation.
/// </summary>
public sealed partial class DalrevoIdentifier
{
    [SuppressMessage("Design", "CA1024:Use properties where appropriate", Justification = "Compares with another object")]
    public override bool Equals(object? obj) => Compare(this, obj as DalrevoIdentifier) == 0;
    public bool Equals(DalrevoIdentifier? other) => Compare(this, other) == 0;
    [SuppressMessage("Design", "CA1024:Use properties where appropriate", Justification = "Changes with the value")]
    public override int GetHashCode()
    {
        // The hash prefers Number, then Guid, then Text, following Compare's preference for
        // numbers over text.
        if (Number.HasValue) return Number.GetHashCode();
        if (Guid.HasValue) return Guid.GetHashCode();
        return Text.GetHashCode(StringComparison.Ordinal);
    }
}
