// Stand-in for Sfcd.Utility's CollectionExtensions (the Sfcd.Utility library is not served by any registry):
// only the members this project's files call.
using System.Collections.ObjectModel;

namespace Sfcd.Utility
{
	public static class CollectionExtensions
	{
		/// <summary>Adds the items one by one (an ObservableCollection raises one change per item).</summary>
		public static void AddRange<T>( this Collection<T> collection, IEnumerable<T> items )
		{
			if( collection is null ) throw new ArgumentNullException( nameof( collection ) );
			foreach( T item in items ?? throw new ArgumentNullException( nameof( items ) ) ) collection.Add( item );
		}
	}
}
