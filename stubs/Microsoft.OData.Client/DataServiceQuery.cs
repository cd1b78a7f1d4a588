// Stand-in for Microsoft.OData.Client.DataServiceQuery<TElement>: a LINQ query over an entity set that becomes an OData
// request URI ($filter, $orderby, $expand, $count) and is run by its DataServiceContext.
using System.Collections;
using System.Linq.Expressions;

namespace Microsoft.OData.Client
{
    /// <summary>
    /// A query over an entity set. Where, OrderBy and OrderByDescending, IncludeCount and Expand each give a new query;
    /// nothing is sent until it is executed or enumerated.
    /// </summary>
    public class DataServiceQuery<TElement> : IOrderedQueryable<TElement>
    {
        private readonly string _path;
        private List<string> _filters = new List<string>();
        private List<string> _orderBy = new List<string>();
        private List<string> _expand = new List<string>();
        private bool _includeCount;

        internal DataServiceQuery(DataServiceContext context, string path)
        {
            Context = context;
            _path = path;
        }

        public DataServiceContext Context { get; }

        /// <summary>
        /// Gets the URI this query is sent to.
        /// </summary>
        internal Uri RequestUri
        {
            get
            {
                var options = new List<string>();
                if (_filters.Count > 0)
                    options.Add("$filter=" + Uri.EscapeDataString(string.Join(" and ", _filters)));
                if (_orderBy.Count > 0)
                    options.Add("$orderby=" + Uri.EscapeDataString(string.Join(",", _orderBy)));
                if (_expand.Count > 0)
                    options.Add("$expand=" + Uri.EscapeDataString(string.Join(",", _expand)));
                if (_includeCount)
                    options.Add("$count=true");
                return new Uri(Context.BaseUri, options.Count == 0 ? _path : _path + "?" + string.Join("&", options));
            }
        }

        /// <summary>
        /// Asks the service for the total count of matching entities ($count=true).
        /// </summary>
        public DataServiceQuery<TElement> IncludeCount()
        {
            return Derive(q => q._includeCount = true);
        }

        /// <summary>
        /// Asks the service to include the navigation property that <paramref name="navigationPropertyAccessor"/> reads ($expand).
        /// </summary>
        public DataServiceQuery<TElement> Expand<TTarget>(Expression<Func<TElement, TTarget>> navigationPropertyAccessor)
        {
            return Derive(q => q._expand.Add(ODataUriWriter.WritePath(navigationPropertyAccessor)));
        }

        /// <summary>
        /// Sends the query and returns the first page the service answers with.
        /// </summary>
        public async Task<IEnumerable<TElement>> ExecuteAsync()
        {
            return new QueryOperationResponse<TElement>(await Context.GetAsync<TElement>(RequestUri, allPages: false).ConfigureAwait(false));
        }

        /// <summary>
        /// Sends the query and follows the service's next links until every page is read.
        /// </summary>
        public async Task<IEnumerable<TElement>> GetAllPagesAsync()
        {
            return await Context.GetAsync<TElement>(RequestUri, allPages: true).ConfigureAwait(false);
        }

        private DataServiceQuery<TElement> Derive(Action<DataServiceQuery<TElement>> change)
        {
            var query = (DataServiceQuery<TElement>)MemberwiseClone();
            query._filters = new List<string>(_filters);
            query._orderBy = new List<string>(_orderBy);
            query._expand = new List<string>(_expand);
            change(query);
            return query;
        }

        Type IQueryable.ElementType => typeof(TElement);

        // Each query stands for itself in an expression, so the provider finds the source query as the first argument.
        Expression IQueryable.Expression => Expression.Constant(this);

        IQueryProvider IQueryable.Provider => new QueryProvider();

        public IEnumerator<TElement> GetEnumerator() => ExecuteAsync().GetAwaiter().GetResult().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Turns the Queryable.Where, OrderBy and OrderByDescending calls into query options of a new query.
        /// </summary>
        private sealed class QueryProvider : IQueryProvider
        {
            public IQueryable<T> CreateQuery<T>(Expression expression)
            {
                var call = expression as MethodCallExpression;
                var source = (call?.Arguments[0] as ConstantExpression)?.Value as DataServiceQuery<T>;
                if (source == null)
                    throw new NotSupportedException("The query is not supported: " + expression);

                var lambda = (LambdaExpression)((UnaryExpression)call!.Arguments[1]).Operand;
                switch (call.Method.Name)
                {
                    case nameof(Queryable.Where):
                        return source.Derive(q => q._filters.Add(ODataUriWriter.WriteFilter(lambda)));
                    case nameof(Queryable.OrderBy):
                        return source.Derive(q => q._orderBy.Add(ODataUriWriter.WritePath(lambda)));
                    case nameof(Queryable.OrderByDescending):
                        return source.Derive(q => q._orderBy.Add(ODataUriWriter.WritePath(lambda) + " desc"));
                    default:
                        throw new NotSupportedException("The method '" + call.Method.Name + "' is not supported.");
                }
            }

            public IQueryable CreateQuery(Expression expression) => throw new NotSupportedException("The query is not supported: " + expression);

            public TResult Execute<TResult>(Expression expression) => throw new NotSupportedException("The query is not supported: " + expression);

            public object Execute(Expression expression) => throw new NotSupportedException("The query is not supported: " + expression);
        }
    }
}
