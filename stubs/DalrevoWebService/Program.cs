// Stand-in for the Dalrevo web service (and host of its SignalR hub), which can't be had here. It answers on
// 127.0.0.1 the routes that DalrevoDviServiceClient and VelsaVelWelnerexWebServiceClient call, with their
// bodies, headers and status codes; it keeps what it receives (in memory) and answers from it.
// Usage: DalrevoWebService --port PORT --company-keys KEY1[,KEY2...]   (shop ids 1, 2, ... in that order)
// For runs: POST /stub/{companyKey}/pending/{LaborItems|Notes|WorkOrderStatus|PendingInserts} queues pending
// work (body: that GET's JSON) and sends NotifyNewPendingData; POST /stub/{companyKey}/resend sends
// RequestResend; GET /stub/{companyKey} shows all that the shop pushed, its pending work, receipts and pongs.
using System.IO;
using System.Net;

using Dalrevo.Kanban.Dtos;
using Dalrevo.Welnerex.Dtos;
using Dalrevo.Welnerex.SignalR;

using DalrevoWebService;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

var port = 0;
var companyKeys = Array.Empty<string>();
for (var i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--port") int.TryParse(args[i + 1], out port);
    else if (args[i] == "--company-keys") companyKeys = args[i + 1].Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
}
if (port <= 0 || companyKeys.Length == 0)
{
    Console.Error.WriteLine("Usage: DalrevoWebService --port PORT --company-keys KEY1[,KEY2...]");
    return 2;
}

var store = new Store(companyKeys);
var builder = WebApplication.CreateBuilder();
builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
builder.Services.AddSingleton(store);
builder.Services.AddSignalR();
var app = builder.Build();

// ---- Repair order pushes (company key in the body) and their links (company key in the Authorization header).

app.MapPost("/VelsaVel/QuickCreateList", async (HttpRequest req) => PushRepairOrders(await ReadBodyAsync(req), isList: true));
app.MapPost("/VelsaVel/QuickCreateRepairOrder", async (HttpRequest req) => PushRepairOrders(await ReadBodyAsync(req), isList: false));

app.MapGet("/VelsaVel/RepairOrderLinks", (HttpRequest req) =>
{
    var reason = store.Authorize(req.Headers.Authorization.ToString(), allowCompanyKey: true, out var shop, out var shopDb);
    if (reason != null || shopDb != null)
        return Results.Text(reason ?? "This route takes the company key.", statusCode: StatusCodes.Status403Forbidden);
    lock (shop)
    {
        return Json(shop.RepairOrders.Values.Select(r => new JObject
        {
            ["pkPrefix"] = r.RepairOrder!["primaryKeyPrefix"],
            ["pk"] = r.RepairOrder["primaryKey"],
            ["roNo"] = r.RepairOrder["repairOrderNumber"],
            ["encInsId"] = r.EncInsId,
            ["createdAt"] = r.CreatedAt,
            ["detailsUri"] = $"{req.Scheme}://{req.Host}/VelsaVel/Inspections/{r.EncInsId}",
            ["completedAt"] = null,
            ["reportUri"] = null,
            ["auditedAt"] = null,
            ["sentAt"] = null,
        }).ToList());
    }
});

// The details link of RepairOrderLinks: the repair order as last pushed.
app.MapGet("/VelsaVel/Inspections/{encInsId}", (string encInsId) =>
{
    foreach (var shop in companyKeys.Select(k => store.FindShop(k)!))
        lock (shop)
            if (shop.RepairOrders.Values.FirstOrDefault(r => r.EncInsId == encInsId) is { } found)
                return Json(found);
    return Results.NotFound();
});

// ---- Welnerex: Authenticate issues a SnepToken; every other call needs "Authorization: SomewhatBetter <token>".

app.MapPost("/VelsaVel/Welnerex/Authenticate", async (HttpRequest req) =>
{
    if (!TryRead(await ReadBodyAsync(req), out WelnerexAuthenticate_UpDto up, out var error))
        return Results.Text(error, statusCode: StatusCodes.Status400BadRequest);
    var shop = store.FindShop(up.DalrevoCompanyKey);
    if (shop == null)
        return Results.Text("Unknown company key.", statusCode: StatusCodes.Status403Forbidden);
    var shopDb = store.BindShopDb(shop, up.FromROWriter, up.TargetSystem);
    var (token, expires) = store.IssueToken(shop, shopDb);
    return Json(new WelnerexAuthenticate_DownDto(up.Nonce, shop.ShopId, shopDb.ShopDbId, up.FromROWriter.ServerNameProperty, token, expires.ToUnixTimeSeconds()));
});

app.MapPost("/VelsaVel/Welnerex/ShopDbContext", async (HttpRequest req) =>
    await WelnerexPostAsync<WelnerexShopDbContext_UpDto>(req, (shop, shopDb, body, dto) => { shopDb.ShopDbContext = body; return Results.NoContent(); }));

app.MapPost("/VelsaVel/Welnerex/LaborOps", async (HttpRequest req) =>
    await WelnerexPostAsync<WelnerexLaborOpsGraph_UpDto>(req, (shop, shopDb, body, dto) => { shopDb.LaborOps = body; return Results.NoContent(); }));

// The full graph is kept with its token; the identical form is accepted (204) only when it names the token
// of what is kept, is refused with 400 when no full graph was received yet, and with 409 when the token differs.
app.MapPost("/VelsaVel/Welnerex/WorkOrders", async (HttpRequest req) =>
    await WelnerexPostAsync<BaseWelnerexEntities_UpDto>(req, (shop, shopDb, body, dto) =>
    {
        if (!dto.IsIdentical(out var identical, out var update))
        {
            shopDb.WorkOrders = body;
            shopDb.WorkOrdersToken = update.Token;
            return Results.NoContent();
        }
        if (shopDb.WorkOrders == null)
            return Results.Text("No full work orders graph was received for this shop database.", statusCode: StatusCodes.Status400BadRequest);
        if (shopDb.WorkOrdersToken != identical.IdenticalToPreviousUpdateToken)
            return Results.Text($"The last work orders token received is {shopDb.WorkOrdersToken}.", statusCode: StatusCodes.Status409Conflict);
        shopDb.WorkOrdersToken = identical.Token;
        shopDb.IdenticalWorkOrdersPosts++;
        return Results.NoContent();
    }));

foreach (var kind in PendingKind.All)
{
    app.MapGet("/VelsaVel/Welnerex/" + kind.Route, (HttpRequest req) =>
    {
        var reason = store.Authorize(req.Headers.Authorization.ToString(), allowCompanyKey: false, out var shop, out _);
        if (reason != null)
            return Results.Text(reason, statusCode: StatusCodes.Status401Unauthorized);
        lock (shop)
            return Json(PendingOf(shop, kind));
    });

    app.MapPost("/VelsaVel/Welnerex/" + kind.ReceiptsRoute, async (HttpRequest req) =>
    {
        var reason = store.Authorize(req.Headers.Authorization.ToString(), allowCompanyKey: false, out var shop, out _);
        if (reason != null)
            return Results.Text(reason, statusCode: StatusCodes.Status401Unauthorized);
        if (!TryReadCanonical(await ReadBodyAsync(req), kind.ReceiptsDto, out var receipts, out var error))
            return Results.Text(error, statusCode: StatusCodes.Status400BadRequest);
        lock (shop)
        {
            var cleared = kind.Clear(PendingOf(shop, kind), receipts);
            shop.Receipts.Add(new JObject { ["route"] = kind.ReceiptsRoute, ["at"] = DateTimeOffset.UtcNow, ["cleared"] = cleared, ["body"] = receipts });
        }
        return Results.NoContent();
    });
}

var hubPath = "/" + VelsaVelHubValues.HubName;
app.MapHub<VelsaVelHub>(hubPath);
app.MapHub<VelsaVelHub>("");

// ---- For runs: queue pending work for a shop, ask its service to resend, read back what it pushed.

app.MapPost("/stub/{companyKey}/pending/{route}", async (string companyKey, string route, HttpRequest req, IHubContext<VelsaVelHub> hub) =>
{
    var shop = store.FindShop(companyKey);
    var kind = PendingKind.All.FirstOrDefault(k => string.Equals(k.Route, route, StringComparison.OrdinalIgnoreCase));
    if (shop == null || kind == null)
        return Results.NotFound();
    if (!TryReadCanonical(await ReadBodyAsync(req), kind.DownDto, out var down, out var error))
        return Results.Text(error, statusCode: StatusCodes.Status400BadRequest);
    int added;
    lock (shop)
        added = kind.Queue(PendingOf(shop, kind), down);
    await hub.Clients.Group(VelsaVelHubGroupNames.GetShopGroupName(shop.ShopId))
        .SendAsync(VelsaVelHubValues.EventNames.NotifyNewPendingData, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
    return Results.Text($"Queued {added}.");
});

app.MapPost("/stub/{companyKey}/resend", async (string companyKey, IHubContext<VelsaVelHub> hub) =>
{
    var shop = store.FindShop(companyKey);
    if (shop == null)
        return Results.NotFound();
    await hub.Clients.Group(VelsaVelHubGroupNames.GetShopGroupName(shop.ShopId)).SendAsync(VelsaVelHubValues.EventNames.RequestResend);
    return Results.NoContent();
});

app.MapGet("/stub/{companyKey}", (string companyKey) =>
{
    var shop = store.FindShop(companyKey);
    if (shop == null)
        return Results.NotFound();
    lock (shop)
        return Json(shop);
});

Console.WriteLine($"Dalrevo web service stand-in on http://127.0.0.1:{port}/ (hub at {hubPath} and /), shops: "
    + string.Join(", ", companyKeys.Select((k, i) => $"{i + 1}={k}")));
app.Run();
return 0;

// Keeps a QuickCreateList or QuickCreateRepairOrder body: each repair order by its primary key (a new one gets
// its inspection id), and the whole list under its status filter.
IResult PushRepairOrders(string json, bool isList)
{
    if (!TryRead(json, out PushRepairOrdersRequestBody body, out var error))
        return Results.Text(error, statusCode: StatusCodes.Status400BadRequest);
    var shop = store.FindShop(body.CompanyKey);
    if (shop == null)
        return Results.Text("Unknown company key.", statusCode: StatusCodes.Status403Forbidden);
    var raw = Parse(json);
    var now = DateTimeOffset.UtcNow;
    lock (shop)
    {
        if (isList)
            shop.QuickLists[body.StatusFilter + "|" + body.ListGroupKey] = raw;
        foreach (var ro in raw["repairOrders"]!.Children<JObject>())
        {
            var key = ro["primaryKeyPrefix"] + "|" + ro["primaryKey"];
            if (!shop.RepairOrders.TryGetValue(key, out var record))
                shop.RepairOrders[key] = record = new RepairOrderRecord(Guid.NewGuid().ToString("N"), now);
            record.RepairOrder = ro;
            record.UpdatedAt = now;
            record.StatusFilter = body.StatusFilter;
            record.ListGroupKey = body.ListGroupKey;
            record.MachineName = body.MachineName;
            record.Mode = body.Mode;
        }
    }
    return Results.NoContent();
}

// A Welnerex POST: token checked, body read through its 006 DTO, then handled under the shop's lock.
async Task<IResult> WelnerexPostAsync<T>(HttpRequest req, Func<Shop, ShopDb, JToken, T, IResult> handle)
{
    var reason = store.Authorize(req.Headers.Authorization.ToString(), allowCompanyKey: false, out var shop, out var shopDb);
    if (reason != null)
        return Results.Text(reason, statusCode: StatusCodes.Status401Unauthorized);
    var json = await ReadBodyAsync(req);
    if (!TryRead(json, out T dto, out var error))
        return Results.Text(error, statusCode: StatusCodes.Status400BadRequest);
    lock (shop)
        return handle(shop, shopDb!, Parse(json), dto);
}

JObject PendingOf(Shop shop, PendingKind kind)
{
    if (!shop.Pending.TryGetValue(kind.Route, out var pending))
        shop.Pending[kind.Route] = pending = kind.Empty();
    return pending;
}

static async Task<string> ReadBodyAsync(HttpRequest req)
{
    using var reader = new StreamReader(req.Body);
    return await reader.ReadToEndAsync();
}

// Reads a body through its DTO; the DTO's constructor checks are the body's checks.
static bool TryRead<T>(string json, out T dto, out string error)
{
    var ok = TryReadAs(json, typeof(T), out var value, out error);
    dto = ok ? (T)value : default!;
    return ok;
}

static bool TryReadAs(string json, Type dtoType, out object dto, out string error)
{
    try
    {
        dto = JsonConvert.DeserializeObject(json, dtoType)!;
        error = dto == null ? "Empty body." : "";
        return dto != null;
    }
    catch (Exception ex) when (ex is JsonException || ex is ArgumentException || ex is InvalidOperationException || ex is FormatException)
    {
        dto = null!;
        error = "Unreadable body: " + ex.Message;
        return false;
    }
}

// Reads a body through its DTO and gives it back as the DTO writes itself, so member names are the DTO's.
static bool TryReadCanonical(string json, Type dtoType, out JObject canonical, out string error)
{
    var ok = TryReadAs(json, dtoType, out var dto, out error);
    canonical = ok ? JObject.FromObject(dto) : null!;
    return ok;
}

// Keeps a body as received (dates stay the text that was sent).
static JToken Parse(string json)
{
    using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
    return JToken.ReadFrom(reader);
}

static IResult Json(object value) => Results.Content(JsonConvert.SerializeObject(value, Formatting.Indented), "application/json");
