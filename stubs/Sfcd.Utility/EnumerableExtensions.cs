// Stands in for Sfcd.Utility's sequence extensions.
namespace Sfcd.Utility
{
    public static class EnumerableExtensions
    {
        public static string StringJoin(this IEnumerable<string?> source, string separator) => string.Join(separator, source);
    }
}
