// Stands in for Meldanor.Utility's invariant-culture formatting of numbers and dates.
using System.Globalization;

namespace Meldanor.Utility
{
    public static class FormattableExtensions
    {
        public static string FmtInv<T>(this T value, string? format = null) where T : IFormattable => value.ToString(format, CultureInfo.InvariantCulture);

        public static string ToStringInvariant<T>(this T value, string? format = null) where T : IFormattable => value.ToString(format, CultureInfo.InvariantCulture);
    }
}
