// Stand-in for Sfcd.Utility's EnumerableExtensions (the Sfcd.Utility library is not served by any registry):
// only the members this project's files call.
namespace Sfcd.Utility
{
	public static class EnumerableExtensions
	{
		/// <summary><see cref="String.Join(String, IEnumerable{String})"/> as an extension.</summary>
		public static String StringJoin( this IEnumerable<String?> source, String separator ) => String.Join( separator, source );

		public static String StringJoin( this IEnumerable<String?> source, Char separator ) => String.Join( separator.ToString(), source );

		/// <summary>Joins with <paramref name="separator"/>, but <paramref name="lastSeparator"/> before the last item: "a, b and c".</summary>
		public static String StringJoin( this IEnumerable<String?> source, String separator, String lastSeparator )
		{
			var items = source.ToList();
			return items.Count < 2 ? String.Join( separator, items ) : String.Join( separator, items.Take( items.Count - 1 ) ) + lastSeparator + items[items.Count - 1];
		}
	}
}
