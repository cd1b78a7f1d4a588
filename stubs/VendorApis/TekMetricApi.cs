// Part of the stand-in for the TekMetric API: OAuth client-credentials token, shops, customers,
// vehicles and repair orders, answered from the data file's "tekMetric" object:
//   { "clientId": "...", "clientSecret": "...", "shops": [ { "id": 1, "name": "..." } ],
//     "customers": [ { "id": 10, "shopId": 1, "firstName": ... } ], "vehicles": [ { "id": 20, "shopId": 1, ... } ],
//     "repairOrders": [ { "id": 100, "shopId": 1, "repairOrderNumber": 5001,
//                         "repairOrderStatus": { "id": 2, "name": "Work-In-Progress" },
//                         "customerId": 10, "vehicleId": 20, "createdDate": "2026-12-01T10:00:00Z", ... } ] }
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using static VendorApis.JsonQuery;

namespace VendorApis;

/// <summary>
/// Serves the TekMetric routes from the data object. A token request needs Basic credentials equal
/// to clientId:clientSecret and grant_type=client_credentials; it then adds a new GUID to an
/// in-memory set. The /api/v1 group's filter checks that set on each call, so tokens last until the
/// process stops. List routes filter by shop (repair orders also by status and created-date range),
/// sort, then return one page counted from a 0-based page number.
/// </summary>
static class TekMetricApi
{
    const int DefaultPageSize = 10;

    public static void Map(WebApplication app, JsonObject data)
    {
        var tokens = new ConcurrentDictionary<string, bool>();

        // Basic client id/secret in exchange for a bearer token (grant_type=client_credentials).
        app.MapPost("/api/v1/oauth/token", async (HttpContext c) =>
        {
            var form = await c.Request.ReadFormAsync();
            string? basic = c.Request.Headers.Authorization.ToString() is var h && h.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase) ? h.Substring(6).Trim() : null;
            string? credentials = null;
            try { if (basic != null) credentials = Encoding.UTF8.GetString(Convert.FromBase64String(basic)); } catch (FormatException) { }
            if (credentials != Text(data, "clientId") + ":" + Text(data, "clientSecret"))
                return Results.Json(new JsonObject { ["error"] = "invalid_client", ["error_description"] = "Bad client credentials" }, statusCode: 401);
            if (form["grant_type"] != "client_credentials")
                return Results.Json(new JsonObject { ["error"] = "unsupported_grant_type", ["error_description"] = "Unsupported grant type: " + form["grant_type"] }, statusCode: 400);
            var token = Guid.NewGuid().ToString();
            tokens[token] = true;
            return Results.Json(new JsonObject { ["access_token"] = token, ["token_type"] = "bearer", ["scope"] = "shop" });
        });

        var api = app.MapGroup("/api/v1").AddEndpointFilter(async (context, next) =>
        {
            var header = context.HttpContext.Request.Headers.Authorization.ToString();
            var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : "";
            if (!tokens.ContainsKey(token))
                return Results.Json(new JsonObject { ["error"] = "invalid_token", ["error_description"] = "Invalid access token: " + token }, statusCode: 401);
            return await next(context);
        });

        api.MapGet("/shops", () => Results.Json(ToArray(Objects(data, "shops"))));

        api.MapGet("/repair-orders", (HttpContext c) =>
        {
            var q = c.Request.Query;
            var statusIds = q["repairOrderStatusId"].Select(s => s!).ToHashSet();
            DateTimeOffset? from = ParseDate(q["start"]), to = ParseDate(q["end"]);
            var items = ForShop(Objects(data, "repairOrders"), q["shop"])
                .Where(o => statusIds.Count == 0 || statusIds.Contains(Text(o["repairOrderStatus"], "id") ?? ""))
                .Where(o => InRange(o, "createdDate", from, to));
            return Page(SortBy(items, q["sort"], "DESC".Equals(q["sortDirection"], StringComparison.OrdinalIgnoreCase)), q);
        });

        api.MapGet("/customers", (HttpContext c) => Page(ForShop(Objects(data, "customers"), c.Request.Query["shop"]).ToList(), c.Request.Query));
        api.MapGet("/customers/{id}", (string id) => Entity(data, "customers", id));
        api.MapGet("/vehicles", (HttpContext c) => Page(ForShop(Objects(data, "vehicles"), c.Request.Query["shop"]).ToList(), c.Request.Query));
        api.MapGet("/vehicles/{id}", (string id) => Entity(data, "vehicles", id));
    }

    static IEnumerable<JsonObject> ForShop(IEnumerable<JsonObject> items, string? shop)
        => string.IsNullOrEmpty(shop) ? items : items.Where(o => Text(o, "shopId") == shop);

    static IResult Entity(JsonObject data, string name, string id)
        => FindById(data, name, id) is { } found
            ? Results.Json(found)
            : Results.Json(new JsonObject { ["type"] = "ERROR", ["message"] = $"No {name} entry with id {id}.", ["data"] = null }, statusCode: 404);

    /// <summary>One page of the list: "page" is 0-based, "size" defaults to 10.</summary>
    static IResult Page(List<JsonObject> items, IQueryCollection q)
    {
        int size = int.TryParse(q["size"], NumberStyles.None, CultureInfo.InvariantCulture, out var s) && s > 0 ? s : DefaultPageSize;
        int page = int.TryParse(q["page"], NumberStyles.None, CultureInfo.InvariantCulture, out var p) ? p : 0;
        var content = items.Skip(page * size).Take(size).ToList();
        return Results.Json(new JsonObject
        {
            ["content"] = ToArray(content),
            ["totalElements"] = items.Count,
            ["totalPages"] = (items.Count + size - 1) / size,
            ["size"] = size,
            ["number"] = page,
            ["numberOfElements"] = content.Count,
            ["first"] = page == 0,
            ["last"] = (page + 1) * size >= items.Count,
        });
    }
}
