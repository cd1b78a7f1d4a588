/*
 * Exercises two hosted repair-order sources through the data service, with the extra named HTTP
 * clients the program registers, against one local server process that answers for both APIs. The
 * fixture loads a JSON file and replaces each CREATED placeholder with a UTC timestamp two days
 * back, so the orders fall inside the window the sources read. Each test builds a new data
 * service. The read tests check the shop, the status counts and the orders of one status, and the
 * last test checks the error text each source gives for refused credentials.
 */
using System.IO;
using System.Net.Http;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using VelsaVel.Data;
using VelsaVel.Data.WebServices;
using VelsaVel.Data.WebServices.ShopMonkey;
using VelsaVel.Data.WebServices.TekMetric;
using VelsaVel.Data.WebServices.TekMetric.Dtos;
using Xunit;

namespace VelsaVel.Tests;

/// <summary>
/// The TekMetric and ShopMonkey sources, created by the data service as the program does, reading
/// from the stand-in for both APIs (stubs/VendorApis) over VendorApis.json.
/// </summary>
public sealed class VendorSourcesTests : IClassFixture<VendorSourcesTests.VendorApisServer>
{
    private readonly VendorApisServer server;

    public VendorSourcesTests(VendorApisServer server) => this.server = server;

    private static DefaultDataService CreateDataService()
    {
        var services = new ServiceCollection();
        services.AddHttpClient();
        services.AddVelsaVelHttpClients();
        return new DefaultDataService(new DataSourceFactory(services.BuildServiceProvider().GetRequiredService<IHttpClientFactory>()));
    }

    /// <summary>
    /// The endpoint is escaped because a raw URL's colons and slashes would sit inside an
    /// ampersand-separated settings string.
    /// </summary>
    private string TekMetricConnectionString(string secret) => $"clientId=tm-client&clientSecret={secret}&endpoint={Uri.EscapeDataString(server.BaseUri)}";

    /// <summary>
    /// The email is written already escaped, with %40 for the at-sign, while the base address is
    /// escaped by the call.
    /// </summary>
    private string ShopMonkeyConnectionString(string password) => $"Email=sm%40example.com&Password={password}&BaseUri={Uri.EscapeDataString(server.BaseUri)}";

    [Fact]
    public async Task TekMetric_source_reads_the_shop_statuses_and_repair_orders_of_one_status()
    {
        // shopId 7 selects the shop, which the shop list is expected to return on its own.
        var source = CreateDataService().CreateDataSource(TargetSystem.TekMetric, TekMetricConnectionString("tm-secret"), shopId: "7");

        var shop = Assert.Single(await source.Shops!.GetShopsAsync(CancellationToken.None));
        Assert.Equal(("7", "Main Street Auto"), (shop.ShopId.Text, shop.Name));

        // The cast exposes the source's own status enum, which is how the work-in-progress and
        // estimate statuses are told apart; Cast throws if any status is of another type.
        var statuses = (await source.RepairOrders!.GetStatusValuesAsync(CancellationToken.None)).Cast<TekMetricRepairOrderStatus>().ToList();
        var inProgress = statuses.Single(s => s.TekMetricStatus == RepairOrderStatusValue.WorkInProgress);
        Assert.Equal(2, inProgress.Count);
        Assert.Equal(1, statuses.Single(s => s.TekMetricStatus == RepairOrderStatusValue.Estimate).Count);

        var orders = await source.RepairOrders.GetRepairOrdersAsync(inProgress, CancellationToken.None);
        // Sorted because the order the source returns is not asserted.
        Assert.Equal(new[] { "5001", "5002" }, orders.Select(o => o.RepairOrderNumber.Text).OrderBy(n => n));
        var ada = orders.Single(o => o.RepairOrderNumber.Text == "5001");
        Assert.Equal(("Ada", "Lovelace", "ada@example.com"), (ada.CustomerFirstName, ada.CustomerLastName, ada.CustomerEmail));
        Assert.Equal(("Honda", "Civic", 2018, 45210, "ABC123", "OR"), (ada.VehicleMake, ada.VehicleModel, ada.VehicleYear, ada.VehicleMileage, ada.VehiclePlate, ada.VehiclePlateIssuer));
        Assert.Equal(123.45m, ada.AmountBilled);
        // Assert.Single also fails if the customer has more than one phone.
        Assert.Equal("Mobile", Assert.Single(ada.CustomerPhones).Kind);
    }

    [Fact]
    public async Task ShopMonkey_source_reads_the_location_statuses_and_orders_of_one_status()
    {
        var source = CreateDataService().CreateDataSource(TargetSystem.ShopMonkey, ShopMonkeyConnectionString("sm-password"), shopId: "loc1");

        var shop = Assert.Single(await source.Shops!.GetShopsAsync(CancellationToken.None));
        Assert.Equal(("loc1", "Downtown"), (shop.ShopId.Text, shop.Name));

        var statuses = await source.RepairOrders!.GetStatusValuesAsync(CancellationToken.None);
        // This source's statuses are found by their description text rather than by an enum.
        var inShop = statuses.Single(s => s.Description == "Inshop");
        Assert.Equal(2, inShop.Count);
        Assert.Equal(1, statuses.Single(s => s.Description == "Work Orders").Count);

        var orders = await source.RepairOrders.GetRepairOrdersAsync(inShop, CancellationToken.None);
        Assert.Equal(new[] { "1001", "1002" }, orders.Select(o => o.RepairOrderNumber.Text).OrderBy(n => n));
        var grace = orders.Single(o => o.RepairOrderNumber.Text == "1001");
        Assert.Equal(("Inshop", "Grace", "Hopper", "grace@example.com"), (grace.Status, grace.CustomerFirstName, grace.CustomerLastName, grace.CustomerEmail));
        Assert.Equal(("Toyota", "Camry", 2020, 30500, "XYZ789"), (grace.VehicleMake, grace.VehicleModel, grace.VehicleYear, grace.VehicleMileage, grace.VehiclePlate));
        Assert.Equal(456.78m, grace.AmountBilled);
        // Notes is keyed by name, and the concern text is expected under CustomerConcerns.
        Assert.Equal("Brakes squeal", grace.Notes["CustomerConcerns"]);
    }

    [Fact]
    public async Task Wrong_credentials_fail_each_source_connection_test()
    {
        var dataService = CreateDataService();

        var tekMetric = await dataService.TestDataSourceAsync(TargetSystem.TekMetric, TekMetricConnectionString("wrong"));
        Assert.False(tekMetric.IsSuccess);
        // The messages are matched as substrings, so they must keep the HTTP status and, for the
        // first source, the reason the server returned.
        Assert.Contains("TekMetric Authentication failed (HTTP 401 Unauthorized), reason: invalid_client", tekMetric.Message);

        var shopMonkey = await dataService.TestDataSourceAsync(TargetSystem.ShopMonkey, ShopMonkeyConnectionString("wrong"));
        Assert.False(shopMonkey.IsSuccess);
        Assert.Contains("Encountered HTTP 401 Unauthorized response", shopMonkey.Message);
    }

    /// <summary>
    /// The stand-in for both APIs over VendorApis.json, with its orders dated two days ago (the
    /// sources read the last 30 days).
    /// </summary>
    public sealed class VendorApisServer : StandInServer
    {
        /// <summary>
        /// xUnit creates this fixture once for the class, so all three tests share one process and
        /// its data.
        /// </summary>
        public VendorApisServer()
            : base("VendorApis", "--port 0", File.ReadAllText(Path.Combine(RepositoryRoot, "tests", "VelsaVel.Tests", "VendorApis.json"))
                .Replace("CREATED", DateTime.UtcNow.AddDays(-2).ToString("yyyy-MM-dd'T'HH':'mm':'ss'Z'")))
        {
        }
    }
}
