// Stands in for Meldanor.Utility's ArgEx: argument checks that hand back the exception to throw.
using System.Diagnostics.CodeAnalysis;

namespace Meldanor.Utility
{
    public static class ArgEx
    {
        /// <summary>
        /// True, with the exception to throw, when the string argument is null (ArgumentNullException)
        /// or empty or white space (ArgumentException).
        /// </summary>
        public static bool IsInvalid([NotNullWhen(false)] string? value, string paramName, [NotNullWhen(true)] out Exception? exception)
        {
            if (value == null) exception = new ArgumentNullException(paramName);
            else if (string.IsNullOrWhiteSpace(value)) exception = new ArgumentException("Value cannot be empty or white space.", paramName);
            else exception = null;
            return exception != null;
        }
    }
}
