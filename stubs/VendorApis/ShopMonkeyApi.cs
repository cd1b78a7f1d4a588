// Part of the stand-in for the ShopMonkey API: login (email/password -> bearer token), the user
// with its locations, workflow statuses, orders, customers and vehicles, answered from the data
// file's "shopMonkey" object:
//   { "email": "...", "password": "...", "user": { "id": "u1", "companyId": "c1", "firstName": ..., ... },
//     "locations": [ { "id": "loc1", "name": "..." } ],
//     "workflowStatuses": [ { "id": "ws1", "name": "Inshop", "position": 0 } ],
//     "orders": [ { "id": "o1", "number": "1001", "locationId": "loc1", "workflowStatusId": "ws1",
//                   "customerId": "cu1", "vehicleId": "ve1", "createdDate": "2026-12-01T10:00:00Z", ... } ],
//     "customers": [ { "id": "cu1", "firstName": ..., "phoneNumbers": [...], "emails": [...] } ],
//     "vehicles": [ { "id": "ve1", "year": 2019, "make": ..., "vin": ... } ] }
// Orders are answered with their workflow status, customer and vehicle embedded, as the API does.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using static VendorApis.JsonQuery;

namespace VendorApis;

static class ShopMonkeyApi
{
    public static void Map(WebApplication app, JsonObject data)
    {
        var tokens = new ConcurrentDictionary<string, bool>();
        var accessDenied = new JsonObject { ["success"] = false, ["code"] = "API-472811", ["message"] = "Unauthorized: Access denied to this resource" };

        app.MapPost("/v3/auth/login", async (HttpContext c) =>
        {
            var body = await JsonNode.ParseAsync(c.Request.Body) as JsonObject;
            if (body == null || Text(body, "email") != Text(data, "email") || Text(body, "password") != Text(data, "password"))
                return Results.Json(accessDenied, statusCode: 401);
            var token = Guid.NewGuid().ToString();
            tokens[token] = true;
            return Success(new JsonObject { ["sessionId"] = Guid.NewGuid().ToString(), ["token"] = token, ["user"] = User(data) });
        });

        var api = app.MapGroup("/v3").AddEndpointFilter(async (context, next) =>
        {
            var header = context.HttpContext.Request.Headers.Authorization.ToString();
            var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : "";
            return tokens.ContainsKey(token) ? await next(context) : Results.Json(accessDenied, statusCode: 401);
        });

        api.MapGet("/user/me", () => Success(User(data)));
        api.MapGet("/workflow_status", () => List(Objects(data, "workflowStatuses").ToList(), null, null));

        api.MapGet("/order", (HttpContext c) =>
        {
            var q = c.Request.Query;
            var where = string.IsNullOrEmpty(q["where"]) ? new JsonObject() : JsonNode.Parse(q["where"]!)!.AsObject();
            var statusIds = (where["workflowStatusId"] as JsonArray)?.Select(n => n!.GetValue<string>()).ToHashSet();
            var created = where["createdDate"];
            DateTimeOffset? from = ParseDate(Text(created, "gte")), to = ParseDate(Text(created, "lte"));
            string? location = q["locationId"], customer = Text(where, "customerId");
            var orders = Objects(data, "orders")
                .Where(o => string.IsNullOrEmpty(location) || Text(o, "locationId") == location)
                .Where(o => statusIds == null || statusIds.Contains(Text(o, "workflowStatusId") ?? ""))
                .Where(o => customer == null || Text(o, "customerId") == customer)
                .Where(o => InRange(o, "createdDate", from, to));
            // orderBy is { "field": "asc" | "desc" }; the query's keys ignore case, so orderBy and orderby
            // come as one list, and the first sort sent wins.
            var orderBy = q["orderBy"].FirstOrDefault();
            var sort = string.IsNullOrEmpty(orderBy) ? default : JsonNode.Parse(orderBy)!.AsObject().FirstOrDefault();
            var sorted = SortBy(orders, sort.Key, sort.Value?.GetValue<string>() == "desc");
            return List(sorted.Select(o => Joined(data, o)).ToList(), q["limit"], q["page"]);
        });

        api.MapGet("/order/{id}", (string id) => FindById(data, "orders", id) is { } o ? Success(Joined(data, o)) : NotFound());
        api.MapGet("/customer/{id}", (string id) => FindById(data, "customers", id) is { } o ? Success(o.DeepClone()) : NotFound());
        api.MapGet("/vehicle/{id}", (string id) => FindById(data, "vehicles", id) is { } o ? Success(o.DeepClone()) : NotFound());
    }

    /// <summary>The signed-in user: the data file's user, with its email and the locations.</summary>
    static JsonObject User(JsonObject data)
    {
        var user = (data["user"]?.DeepClone() as JsonObject) ?? new JsonObject();
        user["email"] = Text(data, "email");
        user["companyLocations"] = ToArray(Objects(data, "locations"));
        user["currentLocationId"] ??= Text(Objects(data, "locations").FirstOrDefault(), "id");
        return user;
    }

    /// <summary>An order with its workflow status, customer and vehicle embedded.</summary>
    static JsonObject Joined(JsonObject data, JsonObject order)
    {
        var o = order.DeepClone().AsObject();
        if (Text(o, "workflowStatusId") is { } ws && FindById(data, "workflowStatuses", ws) is { } status)
            o["workflowStatus"] = new JsonObject { ["id"] = ws, ["name"] = Text(status, "name") };
        if (Text(o, "customerId") is { } cu && FindById(data, "customers", cu) is { } customer)
            o["customer"] = new JsonObject { ["id"] = cu, ["firstName"] = Text(customer, "firstName"), ["lastName"] = Text(customer, "lastName"), ["companyName"] = Text(customer, "companyName") };
        if (Text(o, "vehicleId") is { } ve && FindById(data, "vehicles", ve) is { } vehicle)
            o["vehicle"] = new JsonObject { ["id"] = ve, ["vin"] = Text(vehicle, "vin"), ["licensePlate"] = Text(vehicle, "licensePlate"), ["licensePlateState"] = Text(vehicle, "licensePlateState") };
        return o;
    }

    static IResult Success(JsonNode data) => Results.Json(new JsonObject { ["success"] = true, ["data"] = data });

    static IResult NotFound() => Results.Json(new JsonObject { ["success"] = false, ["code"] = "API-b72ce5", ["message"] = "Resource not found" }, statusCode: 404);

    /// <summary>A list with its meta; "page" is the number of entries to skip, "limit" the most to return.</summary>
    static IResult List(List<JsonObject> items, string? limit, string? page)
    {
        int skip = int.TryParse(page, out var p) && p > 0 ? p : 0;
        int take = int.TryParse(limit, out var l) && l > 0 ? l : int.MaxValue;
        var data = items.Skip(skip).Take(take).ToList();
        return Results.Json(new JsonObject
        {
            ["success"] = true,
            ["data"] = ToArray(data),
            ["meta"] = new JsonObject { ["hasMore"] = skip + data.Count < items.Count, ["total"] = items.Count },
        });
    }
}
