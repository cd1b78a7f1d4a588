/*
 * Extension shorthands for string.Format with a fixed culture: Fmt formats with the current
 * culture and FmtInv with the invariant culture.
 */
using System.Globalization;


namespace Dalrevo.Welnerex.AuthX.Internal
{
    internal static class StringExtensions
    {
        /// <summary>
        /// A single argument binds to this overload, so no params array is created.
        /// </summary>
        public static string Fmt(this string format, object arg0)
        {
            return string.Format(CultureInfo.CurrentCulture, format, arg0);
        }

        public static string FmtInv(this string format, object arg0)
        {
            return string.Format(CultureInfo.InvariantCulture, format, arg0);
        }

        public static string Fmt(this string format, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }

        public static string FmtInv(this string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}
