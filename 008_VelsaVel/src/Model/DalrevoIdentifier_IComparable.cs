/*
 * Both CompareTo forms call Compare; an object that is not an identifier is cast to null, so this
 * compares greater.
 */
using System;

namespace VelsaVel.Model;

/// <summary>
/// System.IComparable implementation.
/// </summary>
public sealed partial class DalrevoIdentifier
{
    public int CompareTo(DalrevoIdentifier? other) => Compare(this, other);
    int IComparable.CompareTo(object? obj) => Compare(this, obj as DalrevoIdentifier);
}
