/*
 * Holds identifier state; emptiness depends only on Text having zero length, whatever Number or
 * Guid hold.
 */
using System;

namespace VelsaVel.Model;

public sealed partial class DalrevoIdentifier
{
    public static DalrevoIdentifier Empty { get; } = new(string.Empty, null, null, false);
    public string Text { get; }
    public int? Number { get; }
    public Guid? Guid { get; }
    public bool IsEmpty => Text.Length==0;
    public bool IsSet => !IsEmpty;
    public bool IsNumeric { get; }
    public override string ToString() => Text;
}
