// Stands in for Meldanor.Utility's ArgEx: argument checks that hand back the exception to throw.
namespace Meldanor.Utility
{
    public static class ArgEx
    {
        /// <summary>True, with the exception to throw, when <paramref name="value"/> is null, empty or only white space.</summary>
        public static bool IsInvalid(string? value, string paramName, out ArgumentException? exception)
        {
            exception = value is null
                ? new ArgumentNullException(paramName)
                : string.IsNullOrWhiteSpace(value) ? new ArgumentException("Value cannot be empty or white space.", paramName) : null;
            return exception is not null;
        }
    }
}
