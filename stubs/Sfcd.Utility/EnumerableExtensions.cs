// Stand-in for Sfcd.Utility's EnumerableExtensions (the Sfcd.Utility library is not served by any registry):
// only the members this project's files call.
namespace Sfcd.Utility
{
	public static class EnumerableExtensions
	{
		/// <summary><see cref="String.Join(String, IEnumerable{String})"/> as an extension.</summary>
		public static String StringJoin( this IEnumerable<String?> source, String separator ) => String.Join( separator, source );

		/// <summary>Joins with <paramref name="separator"/>, but the last two items with <paramref name="lastSeparator"/>: "a, b and c".</summary>
		public static String StringJoin( this IEnumerable<String?> source, String separator, String lastSeparator )
		{
			List<String?> items = source.ToList();
			if( items.Count < 2 ) return String.Join( separator, items );
			return String.Join( separator, items.Take( items.Count - 1 ) ) + lastSeparator + items[items.Count - 1];
		}
	}
}
