// Stands in for Meldanor.Utility's LINQ-to-objects dictionary extensions: the members this project's files call.
namespace Meldanor.Utility.Linq.Objects
{
    public static class DictionaryExtensions
    {
        /// <summary>Adds the value to the list stored under the key, first storing a new list when the key has none.</summary>
        public static void AddToInnerList<TKey, TValue>(this IDictionary<TKey, List<TValue>> dictionary, TKey key, TValue value)
        {
            if (dictionary is null) throw new ArgumentNullException(nameof(dictionary));

            if (!dictionary.TryGetValue(key, out List<TValue>? list))
            {
                list = new List<TValue>();
                dictionary.Add(key, list);
            }
            list.Add(value);
        }
    }
}
