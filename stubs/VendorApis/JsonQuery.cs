// Part of the TekMetric/ShopMonkey API stand-in: filtering, sorting and paging over the data file's
// JSON arrays, shared by both vendors' parts.
using System.Globalization;
using System.Text.Json.Nodes;

namespace VendorApis;

static class JsonQuery
{
    public static IEnumerable<JsonObject> Objects(JsonObject data, string name)
        => (data[name] as JsonArray ?? new JsonArray()).OfType<JsonObject>();

    /// <summary>The value of a property as text (numbers in invariant form), or null when absent.</summary>
    public static string? Text(JsonNode? node, string name)
        => node?[name] is JsonValue v ? (v.TryGetValue(out string? s) ? s : v.ToJsonString()) : null;

    public static JsonObject? FindById(JsonObject data, string name, string id)
        => Objects(data, name).FirstOrDefault(o => Text(o, "id") == id);

    /// <summary>Whether the date in the property lies within [from, to]; an unset bound does not limit.</summary>
    public static bool InRange(JsonObject o, string name, DateTimeOffset? from, DateTimeOffset? to)
    {
        if (from == null && to == null) return true;
        if (!DateTimeOffset.TryParse(Text(o, name), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var date)) return false;
        return (from == null || date >= from) && (to == null || date <= to);
    }

    public static DateTimeOffset? ParseDate(string? text)
        => DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var d) ? d : null;

    /// <summary>Sorts by a top-level property: numbers by value, dates and other text ordinally.</summary>
    public static List<JsonObject> SortBy(IEnumerable<JsonObject> items, string? property, bool descending)
    {
        var list = items.ToList();
        if (string.IsNullOrEmpty(property)) return list;
        Comparison<JsonObject> compare = (a, b) =>
        {
            var x = a[property] as JsonValue;
            var y = b[property] as JsonValue;
            if (x != null && y != null && x.TryGetValue(out decimal dx) && y.TryGetValue(out decimal dy)) return dx.CompareTo(dy);
            return string.CompareOrdinal(Text(a, property), Text(b, property));
        };
        list.Sort(descending ? (a, b) => compare(b, a) : compare);
        return list;
    }

    /// <summary>Copies the nodes (a node can have only one parent).</summary>
    public static JsonArray ToArray(IEnumerable<JsonNode> items) => new JsonArray(items.Select(i => i.DeepClone()).ToArray());
}
