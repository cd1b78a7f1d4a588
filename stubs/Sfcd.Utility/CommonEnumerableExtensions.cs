// Stands in for Sfcd.Utility's CommonEnumerableExtensions, which several files import with "using static";
// the members they call through it (StringJoin) are in EnumerableExtensions, imported with the namespace.
namespace Sfcd.Utility
{
    public static class CommonEnumerableExtensions
    {
    }
}
