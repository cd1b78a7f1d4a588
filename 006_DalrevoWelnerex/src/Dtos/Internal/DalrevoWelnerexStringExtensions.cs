/*
 * String helpers that treat null, empty and whitespace-only text the same way.
 */
using System.Diagnostics.CodeAnalysis;

namespace Dalrevo.Welnerex.Dtos.Internal
{
    public static class DalrevoWelnerexStringExtensions
    {
        public static bool IsSet([NotNullWhen(true)] this string? value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// Returns the trimmed text, so "  ab " gives "ab"; empty or whitespace-only input gives
        /// null.
        /// </summary>
        public static string? NormalizeAndTrim(this string value)
        {
            if (!string.IsNullOrWhiteSpace(value)) return value.Trim();
            return null;
        }
    }
}
