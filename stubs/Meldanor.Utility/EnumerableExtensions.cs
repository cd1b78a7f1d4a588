// Stands in for Meldanor.Utility's sequence extensions.
namespace Meldanor.Utility
{
    public static class EnumerableExtensions
    {
        public static string StringJoin(this IEnumerable<string?> source, string separator) => string.Join(separator, source);
    }
}
