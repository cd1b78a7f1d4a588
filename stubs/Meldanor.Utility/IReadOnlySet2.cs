// Stands in for Meldanor.Utility's IReadOnlySet2: a read-only set (net48 has no IReadOnlySet).
namespace Meldanor.Utility
{
    public interface IReadOnlySet2<T> : IReadOnlyCollection<T>
    {
        bool Contains(T item);
    }
}
