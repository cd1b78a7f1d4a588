// Stands in for Meldanor.Utility's string extensions: the members this project's files call.
using System.Globalization;

namespace Meldanor.Utility
{
    public static class StringExtensions
    {
        /// <summary>True when the text is neither null, empty nor only white space.</summary>
        public static bool IsSet(this string? value) => !string.IsNullOrWhiteSpace(value);

        public static bool IsNullOrWhiteSpace(this string? value) => string.IsNullOrWhiteSpace(value);

        /// <summary>The string's hash code under the given comparison (net48 has no such overload).</summary>
        public static int GetHashCode(this string value, StringComparison comparison) => (comparison switch
        {
            StringComparison.Ordinal => StringComparer.Ordinal,
            StringComparison.OrdinalIgnoreCase => StringComparer.OrdinalIgnoreCase,
            StringComparison.CurrentCulture => StringComparer.CurrentCulture,
            StringComparison.CurrentCultureIgnoreCase => StringComparer.CurrentCultureIgnoreCase,
            StringComparison.InvariantCulture => StringComparer.InvariantCulture,
            _ => StringComparer.InvariantCultureIgnoreCase,
        }).GetHashCode(value);

        /// <summary>string.Format with the current culture.</summary>
        public static string Fmt(this string format, params object?[] args) => string.Format(CultureInfo.CurrentCulture, format, args);

        /// <summary>string.Format with the invariant culture.</summary>
        public static string FmtInv(this string format, params object?[] args) => string.Format(CultureInfo.InvariantCulture, format, args);

        public static bool EqualsIns(this string? value, string? other) => string.Equals(value, other, StringComparison.OrdinalIgnoreCase);

        public static bool EqualsOrdinalCI(this string? value, string? other) => string.Equals(value, other, StringComparison.OrdinalIgnoreCase);

        public static bool ContainsIns(this string value, string part) => value.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;

        public static bool StartsWithIns(this string value, string prefix) => value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);

        public static bool StartsWithOrd(this string value, string prefix) => value.StartsWith(prefix, StringComparison.Ordinal);

        public static bool StartsWithOrd(this string value, char prefix) => value.Length > 0 && value[0] == prefix;

        public static bool EndsWithOrd(this string value, string suffix) => value.EndsWith(suffix, StringComparison.Ordinal);

        public static bool ContainsOrd(this string value, string part) => value.IndexOf(part, StringComparison.Ordinal) >= 0;

        /// <summary>string.Format with the invariant culture.</summary>
        public static string FormatInvariant(this string format, params object?[] args) => string.Format(CultureInfo.InvariantCulture, format, args);

        /// <summary>string.Format with the current culture.</summary>
        public static string FormatCurrent(this string format, params object?[] args) => string.Format(CultureInfo.CurrentCulture, format, args);

        /// <summary>
        /// The text between <paramref name="start"/> and the next <paramref name="end"/> after it (to the end when
        /// there is none); null when <paramref name="start"/> is absent.
        /// </summary>
        public static string? GetSubstringBetween(this string value, string start, string end, StringComparison comparison)
        {
            int i = value.IndexOf(start, comparison);
            if (i < 0) return null;
            int from = i + start.Length;
            int to = value.IndexOf(end, from, comparison);
            return to < 0 ? value.Substring(from) : value.Substring(from, to - from);
        }

        public static int IndexOfOrd(this string value, char c) => value.IndexOf(c);

        /// <summary>The value when it holds text, else null.</summary>
        public static string? IsSetOrNull(this string? value) => string.IsNullOrWhiteSpace(value) ? null : value;

        public static bool ContainsOrd(this string value, char c) => value.IndexOf(c) >= 0;

        /// <summary>string.Format with the current culture.</summary>
        public static string FormatWith(this string format, params object?[] args) => string.Format(CultureInfo.CurrentCulture, format, args);

        /// <summary>Each word with a capital first letter and the rest in lower case: "WAITING ON PARTS" gives "Waiting On Parts".</summary>
        public static string ToTitleCase2(this string value) => CultureInfo.CurrentCulture.TextInfo.ToTitleCase(value.ToLower(CultureInfo.CurrentCulture));
    }
}
