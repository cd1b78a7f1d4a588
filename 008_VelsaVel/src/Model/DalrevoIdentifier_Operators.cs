/*
 * The operators and the static Compare share one ordering: null sorts first, identifiers with a
 * Number come before those without and sort numerically among themselves, and the rest sort by
 * ordinal Text, so Guid never affects order. The equality operators go through object.Equals,
 * which settles null cases before calling the overridden Equals.
 */
using System.Diagnostics.CodeAnalysis;

namespace VelsaVel.Model;

/// <summary>
/// Operators implementation
/// </summary>
[SuppressMessage("Usage", "CA2225:Operator overloads have named alternates", Justification = "They exist as functions")]
public sealed partial class DalrevoIdentifier
{
    public static bool operator ==(DalrevoIdentifier? first, DalrevoIdentifier? second) => Equals(first, second);
    public static bool operator !=(DalrevoIdentifier? first, DalrevoIdentifier? second) => !Equals(first, second);
    public static bool operator <(DalrevoIdentifier? first, DalrevoIdentifier? second) => Compare(first, second) < 0;
    public static bool operator >(DalrevoIdentifier? first, DalrevoIdentifier? second) => Compare(first, second) > 0;
    public static bool operator <=(DalrevoIdentifier? first, DalrevoIdentifier? second) => Compare(first, second) <= 0;
    public static bool operator >=(DalrevoIdentifier? first, DalrevoIdentifier? second) => Compare(first, second) >= 0;
    public static int Compare(DalrevoIdentifier? first, DalrevoIdentifier? second)
    {
        if (ReferenceEquals(first, second)) return 0;
        if (first is null) return -1;
        if (second is null) return 1;
        if (first.Number.HasValue)
        {
            if (second.Number.HasValue) return first.Number.Value.CompareTo(second.Number.Value);
            return -1;
        }
        if (second.Number.HasValue) return 1;

        // Example: as numbers 9 sorts before 10, but as text without numbers "10" sorts before "9"
        // ordinally.
        return string.CompareOrdinal(first.Text, second.Text);
    }
}
