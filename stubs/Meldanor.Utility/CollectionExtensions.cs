// Stands in for Meldanor.Utility's collection extensions.
namespace Meldanor.Utility
{
    public static class CollectionExtensions
    {
        /// <summary>Adds every item to the collection, in order.</summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));
            if (items == null) throw new ArgumentNullException(nameof(items));
            foreach (var item in items) collection.Add(item);
        }
    }
}
