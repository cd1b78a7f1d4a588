// Stand-in for the TekMetric and ShopMonkey web APIs (neither can be had here). One server answers
// both vendors' routes (TekMetric under /api/v1, ShopMonkey under /v3) from one JSON data file:
//   dotnet VendorApis.dll --port 5081 --data vendors.json
// The file holds { "tekMetric": {...}, "shopMonkey": {...} }; see TekMetricApi.cs and ShopMonkeyApi.cs
// for what each part reads from it. With --port 0 a free port is taken; the "Now listening on:" line
// that the server prints names it.
using System.Text.Json.Nodes;
using VendorApis;

string? port = null, dataFile = null;
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--port") port = args[i + 1];
    else if (args[i] == "--data") dataFile = args[i + 1];
}
if (port == null || dataFile == null)
{
    Console.Error.WriteLine("Usage: VendorApis --port N --data FILE");
    return 2;
}

var data = JsonNode.Parse(File.ReadAllText(dataFile))!.AsObject();
var builder = WebApplication.CreateSlimBuilder();
builder.WebHost.UseUrls("http://127.0.0.1:" + port);
var app = builder.Build();

if (data["tekMetric"] is JsonObject tekMetric) TekMetricApi.Map(app, tekMetric);
if (data["shopMonkey"] is JsonObject shopMonkey) ShopMonkeyApi.Map(app, shopMonkey);

// An unknown route gets the body ShopMonkey gives for one.
app.MapFallback((HttpContext c) => Results.Json(new JsonObject
{
    ["statusCode"] = 404,
    ["error"] = "Not Found",
    ["message"] = $"Route {c.Request.Method} {c.Request.Path} not found",
}, statusCode: 404));

app.Run();
return 0;
