// Stands in for Sfcd.Utility's HashSet2: a HashSet that is also a Meldanor.Utility IReadOnlySet2.
namespace Sfcd.Utility
{
    public class HashSet2<T> : HashSet<T>, Meldanor.Utility.IReadOnlySet2<T>
    {
        public HashSet2(IEnumerable<T> collection, IEqualityComparer<T>? comparer)
            : base(collection, comparer)
        {
        }
    }
}
