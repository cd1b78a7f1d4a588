// Part of the TRACS server stand-in: answers an OData collection request over the rows of one entity set.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace MimeRixTracsServer;

/// <summary>
/// Answer filters through Filter.Parse, sorts by chained keys with NodeComparer, then pages by
/// $skip and a fixed size, linking the rest by $skip.
/// </summary>
internal static class ODataQuery
{
    internal static string ServiceRoot(HttpRequest request) => $"{request.Scheme}://{request.Host}/TracsServices/odata/";

    /// <summary>
    /// Filters, orders and pages <paramref name="rows"/> as the request's query options say, drops navigation
    /// properties that $expand does not name, and links the next page while rows remain.
    /// </summary>
    internal static JsonObject Answer(string entitySet, IEnumerable<JsonObject> rows, HttpRequest request, int pageSize)
    {
        string? filter = request.Query["$filter"];
        if (!string.IsNullOrEmpty(filter))
            rows = rows.Where(Filter.Parse(filter));

        string? orderBy = request.Query["$orderby"];
        if (!string.IsNullOrEmpty(orderBy))
        {
            IOrderedEnumerable<JsonObject>? ordered = null;
            foreach (string clause in orderBy.Split(','))
            {
                string[] parts = clause.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                bool descending = parts.Length > 1 && parts[1] == "desc";
                Func<JsonObject, JsonNode?> key = row => row[parts[0]];
                ordered = ordered == null
                    ? (descending ? rows.OrderByDescending(key, NodeComparer.Instance) : rows.OrderBy(key, NodeComparer.Instance))
                    : (descending ? ordered.ThenByDescending(key, NodeComparer.Instance) : ordered.ThenBy(key, NodeComparer.Instance));
            }
            rows = ordered!;
        }

        var matched = rows.ToList();
        // A $skip that is not a number counts as 0 here, while OData services reject it.
        int skip = int.TryParse(request.Query["$skip"], out int s) ? s : 0;
        var expand = new HashSet<string>(((string?)request.Query["$expand"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));

        var page = new JsonArray();
        // $top is never read, so each page holds up to pageSize rows whatever the client asks.
        foreach (JsonObject row in matched.Skip(skip).Take(pageSize))
        {
            var copy = row.DeepClone().AsObject();
            foreach (var property in row.Where(p => p.Value is JsonObject or JsonArray && !expand.Contains(p.Key)))
                copy.Remove(property.Key);
            page.Add(copy);
        }

        var result = new JsonObject { ["@odata.context"] = ServiceRoot(request) + "$metadata#" + entitySet };
        if (request.Query["$count"] == "true")
            result["@odata.count"] = matched.Count;
        result["value"] = page;
        if (skip + pageSize < matched.Count)
        {
            var options = request.Query.Where(q => q.Key != "$skip")
                .Select(q => q.Key + "=" + Uri.EscapeDataString(q.Value.ToString()))
                .Append("$skip=" + (skip + pageSize).ToString(CultureInfo.InvariantCulture));
            result["@odata.nextLink"] = ServiceRoot(request) + entitySet + "?" + string.Join("&", options);
        }
        return result;
    }

    /// <summary>
    /// Orders nulls first, numbers by value, anything else by its text.
    /// </summary>
    private sealed class NodeComparer : IComparer<JsonNode?>
    {
        internal static readonly NodeComparer Instance = new();

        public int Compare(JsonNode? x, JsonNode? y)
        {
            if (x == null || y == null)
                return (x == null ? 0 : 1) - (y == null ? 0 : 1);
            if (x.GetValueKind() == JsonValueKind.Number && y.GetValueKind() == JsonValueKind.Number)
                return x.GetValue<double>().CompareTo(y.GetValue<double>());
            return string.CompareOrdinal(x.ToString(), y.ToString());
        }
    }
}
