/*
 * Builds identifiers from text, integers or GUIDs through static factories that all end in one
 * private constructor, returning the shared Empty instance for missing input and, unless allowZero
 * is true, for zero. Each identifier keeps its text plus an optional parsed number and GUID, and
 * those parsed parts later decide comparison and hashing. FromText keeps the trimmed input and
 * marks it non-numeric even when it parses as a number, while ParseNumericOrText and FromNumber
 * mark the result numeric.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Meldanor.Utility;

namespace VelsaVel.Model;

[SuppressMessage("Design", "CA1036:Override methods on comparable types", Justification = "Cannot override but implements")]
public sealed partial class DalrevoIdentifier : IComparable<DalrevoIdentifier>, IComparable, IEquatable<DalrevoIdentifier>
{
    public static DalrevoIdentifier FromText(string? text, bool allowZero = false)
    {
        if (text is null || !text.IsSet()) return Empty;
        if (int.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out var number))
        {
            if (number == 0 && !allowZero) return Empty;
            return new (text.Trim(), number, null, false);
        }

        // The "null" check runs only when allowZero is false; with allowZero true such text falls
        // through to the GUID and plain-text cases.
        if (!allowZero && "null".EqualsIns(text)) return Empty;

        if (System.Guid.TryParse(text, out var guid)) return new (text.Trim(), null, guid, false);

        return new (text.Trim(), null, null, false);
    }
    public static DalrevoIdentifier ParseNumericOrText(string? text, bool allowZero = false)
    {
        if (int.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out var number))
        {
            if (number == 0 && !allowZero) return Empty;
            // Text is rebuilt from the parsed number rather than kept as typed, while the
            // non-numeric branch below keeps its text untrimmed.
            return new (number.FmtInv("D"), number, null, true);
        }
        return text.IsSet() ? new DalrevoIdentifier(text, null, null, true) : Empty;
    }
    public static DalrevoIdentifier FromNumber(int? nullableNumber, bool allowZero = false)
    {
        if(nullableNumber.HasValue) return FromNumber(nullableNumber.Value, allowZero);
        return Empty;
    }
    public static DalrevoIdentifier FromNumber(int number) => FromNumber(number, false);
    public static DalrevoIdentifier FromNumber(int number, bool allowZero)
    {
        if (!allowZero && number == 0) return Empty;
        return new(number.FmtInv("D"), number, null, true);
    }
    public static DalrevoIdentifier FromGuid(Guid? nullableGuid)
    {
        if(nullableGuid.HasValue) return FromGuid(nullableGuid.Value);
        return Empty;
    }
    public static DalrevoIdentifier FromGuid(Guid guid)
    {
        return new(guid.ToString("D"), null, guid, false);
    }
    private DalrevoIdentifier(string text, int? number, Guid? guid, bool isNumeric)
    {
        Text = text ?? throw new ArgumentNullException(nameof(text));
        Number = number;
        Guid = guid;
        IsNumeric = isNumeric;
    }
}
