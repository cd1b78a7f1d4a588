/*
 * Exercises three core services. The first is loading and validating the service configuration
 * file into effective settings that fall back to defaults. The second is the data service's
 * placeholder sources for NoData and unsupported targets. The third is the Dalrevo push client,
 * run against a loopback HTTP listener that answers a single request. ServeOnce starts that
 * listener before returning and hands back the request's method, path and body through a task.
 * Each push test therefore calls ServeOnce first, then pushes through a client from CreateClient
 * aimed at that listener, and only then awaits the task to inspect what was sent.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using VelsaVel.Config;
using VelsaVel.Data;
using VelsaVel.Data.NoDb;
using VelsaVel.Data.WebServices;
using VelsaVel.Model;
using VelsaVel.Services.DalrevoWebServices;
using VelsaVel.Services.Reporting;
using Xunit;

namespace VelsaVel.Tests;

public class CoreTests
{
    /// <summary>
    /// Each call makes a new folder named with a fresh GUID, so tests running in parallel never
    /// write to the same file.
    /// </summary>
    private static string WriteTempFile(string fileName, string text)
    {
        string dir = Path.Combine(Path.GetTempPath(), "VelsaVelCoreTests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string path = Path.Combine(dir, fileName);
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public async Task Service_configuration_file_loads_validates_and_falls_back_to_defaults()
    {
        // The first entry sets every field checked below, while the second leaves out
        // DalrevoCompanyKey, ServiceBaseUri and AutoRefreshEnabled, so it loads but fails
        // validation.
        string path = WriteTempFile(ServiceConfigFile.DefaultFileName, @"{
  ""Configurations"": [
    { ""ConfigurationName"": ""Shop A"", ""ConnectionString"": ""Data Source=db"", ""QuickListStatuses"": ""Open;Closed"",
      ""DalrevoCompanyKey"": ""key-1"", ""TargetSystem"": ""MimeRix"", ""ServiceBaseUri"": ""http://127.0.0.1:5000/"", ""AutoRefreshEnabled"": true },
    { ""ConfigurationName"": ""Shop B"", ""ConnectionString"": ""Data Source=db"", ""QuickListStatuses"": ""Open"", ""TargetSystem"": ""MimeRix"" }
  ]
}");
        var errors = new List<string>();
        // This callback keeps only the messages, and an empty list afterwards shows that both
        // entries were read without a reported problem.
        var configs = await ServiceConfigUtility.LoadServiceActualConfigsAsync(path, (msg, ex) => errors.Add(msg));

        Assert.Empty(errors);
        Assert.Equal(new[] { "Shop A", "Shop B" }, configs.Select(c => c.ConfigurationName));
        Assert.Empty(configs[0].Validate());
        Assert.Equal(new[] { "DalrevoCompanyKey is required." }, configs[1].Validate());

        // AutoRefreshInterval, OpErrorPolicy and SignalRBaseUri are absent from the file, so they
        // are expected to come from DefaultConfig.
        var effective = new EffectiveConfig(configs[0].ToActualConfig());
        Assert.Equal(TargetSystem.MimeRix, effective.TargetSystem);
        Assert.Equal(new Uri("http://127.0.0.1:5000/"), effective.ServiceBaseUri);
        Assert.Equal(DefaultConfig.AutoRefreshInterval, effective.AutoRefreshInterval);
        Assert.Equal(DefaultConfig.OpErrorPolicy, effective.OpErrorPolicy);
        Assert.Equal(DefaultConfig.SignalRBaseUri, effective.SignalRBaseUri);
        // The "Open;Closed" text is split on semicolons and compared without regard to case, which
        // is why "OPEN" and "closed" make an equal set.
        Assert.True(effective.GetAllQuickListStatuses().SetEquals(new[] { "OPEN", "closed" }));
        // The company key from the file is expected to reach the SignalR client configuration.
        Assert.Equal("key-1", effective.CreateSignalRClientConfiguration()!.DalrevoCompanyKey);
    }

    [Fact]
    public async Task Service_configuration_file_that_is_not_json_gives_no_configurations_and_reports_the_error()
    {
        // The JSON stops in the middle of an object, so parsing cannot succeed.
        string path = WriteTempFile(ServiceConfigFile.DefaultFileName, "{ \"Configurations\": [ { \"ConfigurationName\": ");
        var errors = new List<Exception>();

        // Here the callback keeps the exception instead of the message, so its type can be
        // checked.
        var configs = await ServiceConfigUtility.LoadServiceActualConfigsAsync(path, (msg, ex) => errors.Add(ex));

        Assert.Empty(configs);
        Assert.IsAssignableFrom<JsonException>(Assert.Single(errors));
    }

    [Fact]
    public async Task Data_service_creates_and_tests_the_stand_in_sources_with_their_resource_texts()
    {
        var services = new ServiceCollection();
        services.AddHttpClient();
        // DataSourceFactory needs an IHttpClientFactory, taken here from a service collection with
        // only the default HttpClient registration.
        var dataService = new DefaultDataService(new DataSourceFactory(services.BuildServiceProvider().GetRequiredService<IHttpClientFactory>()));

        // NoData with an empty connection string tests as a failure with exactly one message, yet
        // CreateDataSource still returns a NoDataSource for it.
        var none = await dataService.TestDataSourceAsync(TargetSystem.NoData, "");
        Assert.False(none.IsSuccess);
        Assert.Equal("No database is configured.", Assert.Single(none.ErrorMessages));
        Assert.IsType<NoDataSource>(dataService.CreateDataSource(TargetSystem.NoData, "", shopId: ""));

        // Creating a source for the Test target succeeds. The failure only appears when a
        // repository method is called, as a UserReadableException that names the target.
        var unsupported = dataService.CreateDataSource(TargetSystem.Test, "x", shopId: "");
        Assert.IsType<NotSupportedDataSource>(unsupported);
        var ex = await Assert.ThrowsAsync<UserReadableException>(() => unsupported.RepairOrders.GetStatusValuesAsync(CancellationToken.None));
        Assert.Equal("Test is not supported by this version.", ex.Message);
    }

    /// <summary>Answers one request on 127.0.0.1 with the given status, handing back its path and body.</summary>
    internal static (Uri BaseUri, Task<(string Method, string Path, string Body)> Request) ServeOnce(HttpStatusCode status)
    {
        // Port 0 lets the operating system choose a free port, and the probe is stopped at once so
        // HttpListener can bind that same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        var baseUri = new Uri($"http://127.0.0.1:{port}/");
        var listener = new HttpListener();
        // HttpListener prefixes must end with a slash, which the base URI provides.
        listener.Prefixes.Add(baseUri.ToString());
        listener.Start();

        // Serves exactly one request: it reads the whole body as UTF-8, answers with the given
        // status and an empty body for 204 or the text "server failed" otherwise, then returns the
        // method, path and body.
        async Task<(string, string, string)> HandleAsync()
        {
            try
            {
                var ctx = await listener.GetContextAsync();
                string body;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    body = await reader.ReadToEndAsync();
                ctx.Response.StatusCode = (int)status;
                byte[] answer = Encoding.UTF8.GetBytes(status == HttpStatusCode.NoContent ? "" : "server failed");
                await ctx.Response.OutputStream.WriteAsync(answer, 0, answer.Length);
                ctx.Response.Close();
                return (ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath, body);
            }
            finally
            {
                // Closing in finally stops the listener after its single request, and also when
                // serving that request throws.
                listener.Close();
            }
        }

        // HandleAsync starts here and waits in GetContextAsync, so the listener is already
        // accepting before the caller sends anything.
        return (baseUri, HandleAsync());
    }

    private static DalrevoDviServiceClient CreateClient(Uri serviceBaseUri)
    {
        // As the apps register it: the named HttpClients, then the client over the effective config.
        var services = new ServiceCollection();
        services.AddHttpClient();
        services.AddVelsaVelHttpClients();
        var hcf = services.BuildServiceProvider().GetRequiredService<IHttpClientFactory>();

        // Only ServiceBaseUri is set on the configuration, and it points the client at the
        // ServeOnce listener.
        var config = new EffectiveConfig(new ActualConfig(useRegistry: false, "Test") { ServiceBaseUri = serviceBaseUri });
        return new DalrevoDviServiceClient(hcf, config, ConsoleReportingService.Instance);
    }

    /// <summary>
    /// Each identifier gets a different number (1042, 77, 5, 9), so the JSON assertions can tell
    /// the fields apart.
    /// </summary>
    private static RepairOrder CreateRepairOrder() => new RepairOrder(
        primaryKey: DalrevoIdentifier.FromNumber(1042), primaryKeyPrefix: "RO", repairOrderNumber: DalrevoIdentifier.FromNumber(77),
        status: "Open",
        customerId: DalrevoIdentifier.FromNumber(5), customerFirstName: "Ann", customerLastName: "Lee",
        vehicleId: DalrevoIdentifier.FromNumber(9), vehicleMake: "Ford", vehicleModel: "Focus", vehicleYear: 2019, vehicleMileage: 41000,
        customerPhones: new[] { new PhoneNumber("Cell", true, "(555) 123-4567", "") });

    [Fact]
    public async Task Push_client_posts_the_repair_orders_to_the_quick_create_list_route()
    {
        // A 204 answer has an empty body, so the push is expected to succeed.
        var (baseUri, request) = ServeOnce(HttpStatusCode.NoContent);

        // isService: true is expected to appear as mode "service" in the posted JSON.
        await CreateClient(baseUri).PushRepairOrdersAsync("key-1", "Open", new[] { CreateRepairOrder() }, isService: true, listGroupKey: "Open", CancellationToken.None);

        var (method, path, body) = await request;
        Assert.Equal("POST", method);
        Assert.Equal("/VelsaVel/QuickCreateList", path);
        // Identifiers are expected in the JSON as strings ("1042", "77"), while vehicleYear stays
        // a number.
        var json = JObject.Parse(body);
        Assert.Equal("key-1", (string?)json["companyKey"]);
        Assert.Equal("Open", (string?)json["statusFilter"]);
        Assert.Equal("service", (string?)json["mode"]);
        Assert.Equal("Open", (string?)json["listGroupKey"]);
        Assert.Equal(Environment.MachineName, (string?)json["machineName"]);
        var ro = (JObject)Assert.Single((JArray)json["repairOrders"]!);
        Assert.Equal("1042", (string?)ro["primaryKey"]);
        Assert.Equal("RO", (string?)ro["primaryKeyPrefix"]);
        Assert.Equal("77", (string?)ro["repairOrderNumber"]);
        Assert.Equal("Ann", (string?)ro["customerFirstName"]);
        Assert.Equal(2019, (int?)ro["vehicleYear"]);
        Assert.Equal("Cell", (string?)ro["customerPhones"]![0]!["kind"]);
    }

    [Fact]
    public async Task Push_client_throws_with_the_response_when_the_service_refuses()
    {
        // With 500 the listener answers with the body "server failed".
        var (baseUri, request) = ServeOnce(HttpStatusCode.InternalServerError);

        var ex = await Assert.ThrowsAsync<HttpRequestException>(() =>
            CreateClient(baseUri).PushRepairOrderAsync("key-1", "Open", CreateRepairOrder(), isService: false, listGroupKey: null, CancellationToken.None));

        Assert.Equal("/VelsaVel/QuickCreateRepairOrder", (await request).Path);
        // The exception message is expected to contain the status code, and the response body is
        // kept in ex.Data under "Response.Body".
        Assert.Contains("500", ex.Message);
        Assert.Equal("server failed", ex.Data["Response.Body"]);
    }
}
