using System;
using System.Globalization;

namespace DalrevoCommon
{
    public static class FormattableExtensions
    {
        /// <summary>The value formatted with <paramref name="format"/> in the invariant culture.</summary>
        public static string ToStringInvariant<T>(this T value, string format)
            where T : IFormattable
            => value.ToString(format, CultureInfo.InvariantCulture);
    }
}
