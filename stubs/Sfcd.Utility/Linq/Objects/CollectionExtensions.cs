// Stand-in for Sfcd.Utility.Linq.Objects' collection extensions (the Sfcd.Utility library is not served by any registry):
// only the members this project's files call.
namespace Sfcd.Utility.Linq.Objects
{
	public static class CollectionExtensions
	{
		/// <summary>Adds each item of <paramref name="items"/> to the collection, in order.</summary>
		public static void AddRange<T>( this ICollection<T> collection, IEnumerable<T> items )
		{
			foreach( T item in items ) collection.Add( item );
		}
	}
}
