// Stand-in for Sfcd.Utility's NonEmptyCollection<T> (the Sfcd.Utility library is not served by any registry):
// only the members this project's files call.
using System.Collections;

namespace Sfcd.Utility
{
	/// <summary>A read-only list that is known to hold at least one item; the constructor refuses an empty sequence.</summary>
	public sealed class NonEmptyCollection<T> : IReadOnlyList<T>
	{
		private readonly List<T> items;

		public NonEmptyCollection( IEnumerable<T> items )
		{
			this.items = ( items ?? throw new ArgumentNullException( nameof( items ) ) ).ToList();
			if( this.items.Count == 0 ) throw new ArgumentException( "The collection must not be empty.", nameof( items ) );
		}

		public T this[Int32 index] => this.items[index];

		public Int32 Count => this.items.Count;

		public IEnumerator<T> GetEnumerator() => this.items.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => this.items.GetEnumerator();
	}
}
