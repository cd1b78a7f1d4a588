// Stands in for Sfcd.Utility's sequence extensions (Sfcd.Utility namespace).
namespace Sfcd.Utility
{
    public static class EnumerableExtensions
    {
        public static string StringJoin(this IEnumerable<string?> source, char separator) => string.Join(separator.ToString(), source);

        /// <summary>Joins with separator, but lastSeparator before the last item: "a, b and c".</summary>
        public static string StringJoin(this IEnumerable<string?> source, string separator, string lastSeparator)
        {
            var items = source.ToList();
            return items.Count < 2 ? string.Join(separator, items) : string.Join(separator, items.Take(items.Count - 1)) + lastSeparator + items[items.Count - 1];
        }
    }
}
