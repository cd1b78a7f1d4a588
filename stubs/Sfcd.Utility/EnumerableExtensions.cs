// Stand-in for Sfcd.Utility's EnumerableExtensions (the Sfcd.Utility library is not served by any registry):
// only the members this project's files call.
namespace Sfcd.Utility
{
	public static class EnumerableExtensions
	{
		/// <summary><see cref="String.Join(String, IEnumerable{String})"/> as an extension.</summary>
		public static String StringJoin( this IEnumerable<String?> source, String separator ) => String.Join( separator, source );
	}
}
