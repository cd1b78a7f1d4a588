// Stands in for Sfcd.Utility's CommonEnumerableExtensions (imported with "using static"): the members this project's files call.
namespace Sfcd.Utility
{
    public static class CommonEnumerableExtensions
    {
        /// <summary>The items joined with <paramref name="separator"/> between them.</summary>
        public static string StringJoin(this IEnumerable<string?> source, string separator) => string.Join(separator, source);
    }
}
