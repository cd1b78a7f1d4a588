// Stands in for Sfcd.Utility's IReadOnlySet2: a read-only set (net48 has no IReadOnlySet).
namespace Sfcd.Utility
{
    public interface IReadOnlySet2<T> : IReadOnlyCollection<T>
    {
        bool Contains(T item);
    }
}
