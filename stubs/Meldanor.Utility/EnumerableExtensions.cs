// Stands in for Meldanor.Utility's sequence extensions.
namespace Meldanor.Utility
{
    public static class EnumerableExtensions
    {
        public static string StringJoin(this IEnumerable<string?> source, string separator) => string.Join(separator, source);

        /// <summary>
        /// Joins the items, each between itemPrefix and itemSuffix, with lastSeparator before the last one
        /// (when set), the whole between prefix and suffix: ("a", "b", "c") with ", ", " and " and quotes
        /// gives "a", "b" and "c" quoted.
        /// </summary>
        public static string StringJoin(this IEnumerable<string?> source, string separator, string? lastSeparator, string? prefix, string? suffix, string? itemPrefix, string? itemSuffix)
        {
            var items = source.Select(s => itemPrefix + s + itemSuffix).ToList();
            var sb = new System.Text.StringBuilder(prefix);
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0) sb.Append(i == items.Count - 1 && lastSeparator != null ? lastSeparator : separator);
                sb.Append(items[i]);
            }
            return sb.Append(suffix).ToString();
        }
    }
}
