// Stands in for Sfcd.Utility.Linq's sequence extensions that net48's LINQ lacks.
namespace Sfcd.Utility.Linq
{
    public static class EnumerableExtensions
    {
        /// <summary>Pairs each item with its zero-based position.</summary>
        public static IEnumerable<(T Item, int Index)> WithIndex<T>(this IEnumerable<T> source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            return source.Select((item, index) => (item, index));
        }

        /// <summary>The first item with the greatest key; throws on an empty sequence.</summary>
        public static T MaxBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (keySelector == null) throw new ArgumentNullException(nameof(keySelector));

            var comparer = Comparer<TKey>.Default;
            using var e = source.GetEnumerator();
            if (!e.MoveNext()) throw new InvalidOperationException("Sequence contains no elements.");
            T best = e.Current;
            TKey bestKey = keySelector(best);
            while (e.MoveNext())
            {
                TKey key = keySelector(e.Current);
                if (comparer.Compare(key, bestKey) > 0) { best = e.Current; bestKey = key; }
            }
            return best;
        }
    }
}
