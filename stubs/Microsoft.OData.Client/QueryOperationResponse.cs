// Stand-in for Microsoft.OData.Client.QueryOperationResponse<T>: the entities of one executed query.
using System.Collections;

namespace Microsoft.OData.Client
{
    /// <summary>
    /// Holds only the items; the library's class also exposes Count.
    /// </summary>
    public class QueryOperationResponse<T> : IEnumerable<T>
    {
        private readonly List<T> _items;

        internal QueryOperationResponse(List<T> items)
        {
            _items = items;
        }

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
