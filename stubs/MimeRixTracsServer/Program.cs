// Stand-in for the MIMERIX Enterprise TRACS server: the tracsApi routes and the TracsServices OData routes that
// NteClient calls, answered from a JSON data file (--data FILE; its shape is that of tracs-data.json beside this file).
// Every request needs Basic credentials of one of the file's users, else 401 with a Basic challenge.
// OData sets are server-paged (--pageSize, default 100) with @odata.nextLink; $filter takes eq/ne joined by and/or.
using System.Text;
using System.Text.Json.Nodes;
using MimeRixTracsServer;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
string dataPath = app.Configuration["data"] ?? throw new ArgumentException("Start with --data FILE.");
JsonObject data = JsonNode.Parse(File.ReadAllText(dataPath))!.AsObject();
int pageSize = app.Configuration.GetValue("pageSize", 100);

IEnumerable<JsonObject> Rows(JsonNode? set) => (set as JsonArray ?? new JsonArray()).Select(row => row!.AsObject());
int Int(JsonObject row, string name) => (int?)row[name] ?? 0;
IResult Json(JsonNode node) => Results.Text(node.ToJsonString(), "application/json; odata.metadata=minimal", Encoding.UTF8);

app.Use(async (context, next) =>
{
    string header = context.Request.Headers.Authorization.ToString();
    var buffer = new byte[header.Length];
    if (header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)
        && Convert.TryFromBase64String(header.Substring(6).Trim(), buffer, out int length))
    {
        string[] pair = Encoding.UTF8.GetString(buffer, 0, length).Split(':', 2);
        if (pair.Length == 2 && Rows(data["users"]).Any(u => (string?)u["userName"] == pair[0] && ((string?)u["password"] ?? "") == pair[1]))
        {
            await next();
            return;
        }
    }
    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
    context.Response.Headers.WWWAuthenticate = "Basic realm=\"TRACS\"";
});

// tracsApi: plain JSON arrays and objects.
app.MapGet("/tracsApi/shops", () => Json(new JsonArray(Rows(data["shops"]).Select(r => (JsonNode)r.DeepClone()).ToArray())));

// Work-order numbers from min up to, not including, max (the client asks for max + 1).
app.MapGet("/tracsApi/shops/{shopId:int}/workOrders/{min:int}/{max:int}", (int shopId, int min, int max) =>
    Json(new JsonArray(Rows(data["tracsWorkOrders"])
        .Where(r => Int(r, "ShopId") == shopId && Int(r, "WoNumber") >= min && Int(r, "WoNumber") < max)
        .Select(r => (JsonNode)r.DeepClone()).ToArray())));

// Customer IDs from min to max, both included.
app.MapGet("/tracsApi/customers/{min:int}/{max:int}", (int min, int max) =>
    Json(new JsonArray(Rows(data["tracsCustomers"])
        .Where(r => Int(r, "CustomerId") >= min && Int(r, "CustomerId") <= max)
        .Select(r => (JsonNode)r.DeepClone()).ToArray())));

app.MapGet("/tracsApi/customers/{id:int}", (int id) =>
    Rows(data["tracsCustomers"]).FirstOrDefault(r => Int(r, "CustomerId") == id) is JsonObject customer
        ? Json(customer.DeepClone())
        : Results.NotFound());

// OData: the function that counts one shop's sales by status.
app.MapGet("/TracsServices/odata/Sales_Counts_By_Status(ShopId={shopId:int})", (int shopId, HttpRequest request) =>
{
    var counts = Rows(data["odata"]?["Sales"])
        .Where(r => Int(r, "ShopId") == shopId)
        .GroupBy(r => (string?)r["WoStatus"])
        .Select(g => (JsonNode)new JsonObject { ["Status"] = g.Key, ["Count"] = g.Count() })
        .ToArray();
    var result = new JsonObject { ["@odata.context"] = ODataQuery.ServiceRoot(request) + "$metadata#Collection(WoStat)" };
    if (request.Query["$count"] == "true")
        result["@odata.count"] = counts.Length;
    result["value"] = new JsonArray(counts);
    return Json(result);
});

// OData: any entity set of the data file, with $filter, $orderby, $expand, $count and $skip.
app.MapGet("/TracsServices/odata/{entitySet}", (string entitySet, HttpRequest request) =>
{
    if (data["odata"]?[entitySet] is not JsonArray set)
        return Results.NotFound();
    try
    {
        return Json(ODataQuery.Answer(entitySet, Rows(set), request, pageSize));
    }
    catch (FormatException ex)
    {
        return Results.BadRequest(ex.Message);
    }
});

app.Run();
