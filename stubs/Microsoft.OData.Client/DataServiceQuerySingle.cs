// Stand-in for Microsoft.OData.Client.DataServiceQuerySingle<TElement>: the path of a single entity, from which the
// generated navigation properties build their own paths.
namespace Microsoft.OData.Client
{
    public class DataServiceQuerySingle<TElement>
    {
        private readonly string _path;

        public DataServiceQuerySingle(DataServiceContext context, string path)
            : this(context, path, true)
        {
        }

        public DataServiceQuerySingle(DataServiceContext context, string path, bool isComposable)
        {
            Context = context;
            _path = path;
            IsComposable = isComposable;
        }

        public DataServiceQuerySingle(DataServiceQuerySingle<TElement> query)
            : this(query.Context, query._path, query.IsComposable)
        {
        }

        public DataServiceContext Context { get; }

        /// <summary>
        /// Gets whether further path segments may be added to this query.
        /// </summary>
        public bool IsComposable { get; }

        /// <summary>
        /// Gets this query's path, with <paramref name="nav"/> appended as a further segment when given.
        /// </summary>
        public string GetPath(string? nav)
        {
            return nav == null ? _path : _path + "/" + nav;
        }
    }
}
