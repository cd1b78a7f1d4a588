// Stands in for Meldanor.Utility.Linq's sequence extensions.
namespace Meldanor.Utility.Linq
{
    public static class EnumerableExtensions
    {
        /// <summary>Pairs each item with its zero-based position.</summary>
        public static IEnumerable<(T Item, int Index)> WithIndex<T>(this IEnumerable<T> source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            return source.Select((item, index) => (item, index));
        }
    }
}
