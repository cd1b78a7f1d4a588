// Stands in for Sfcd.Utility's ImmutableDictionary2: shared empty read-only dictionaries.
using System.Collections.ObjectModel;

namespace Sfcd.Utility
{
    public static class ImmutableDictionary2
    {
        public static IReadOnlyDictionary<TKey, TValue> Empty<TKey, TValue>() => EmptyHolder<TKey, TValue>.Instance;

        private static class EmptyHolder<TKey, TValue>
        {
            public static readonly IReadOnlyDictionary<TKey, TValue> Instance = new ReadOnlyDictionary<TKey, TValue>(new Dictionary<TKey, TValue>());
        }
    }
}
