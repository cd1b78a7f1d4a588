// Stands in for Sfcd.Utility's dictionary extensions.
namespace Sfcd.Utility
{
    public static class DictionaryExtensions
    {
        /// <summary>The value under <paramref name="key"/>, or null when there is none.</summary>
        public static TValue? GetValueOrNull<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dict, TKey key)
            where TValue : class
            => dict.TryGetValue(key, out TValue? value) ? value : null;
    }
}
