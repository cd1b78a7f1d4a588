// Stands in for Meldanor.Utility's StringJoiner: joins only the parts that hold text.
namespace Meldanor.Utility
{
    public static class StringJoiner
    {
        /// <summary>Joins the parts that are neither null, empty nor white space.</summary>
        public static string JoinPresent(string separator, params string?[] parts) => string.Join(separator, parts.Where(p => !string.IsNullOrWhiteSpace(p)));

        public static string JoinPresent(char separator, params string?[] parts) => JoinPresent(separator.ToString(), parts);

        /// <summary>Joins the parts that are neither null nor empty.</summary>
        public static string JoinNonempty(string separator, params string?[] parts) => string.Join(separator, parts.Where(p => !string.IsNullOrEmpty(p)));
    }
}
