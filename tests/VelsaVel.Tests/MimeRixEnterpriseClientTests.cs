/*
 * Drives the OData repair-order source end to end against a local HTTP server process that the
 * TracsServer fixture starts once for the class and that pages its rows two at a time. Each test
 * builds a fresh source through the data service and factory, with only the password changed, and
 * the fixture's BaseUri goes into the hostName setting. One test reads the status counts and then
 * the orders of the default status. The other checks that a refused login comes out as an
 * HttpRequestException, both from the connection test and from the shop list.
 */
using System.IO;
using System.Net.Http;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using VelsaVel.Data;
using VelsaVel.Model;
using Xunit;

namespace VelsaVel.Tests
{
    /// <summary>
    /// The MimeRix Enterprise (OData) data source, created by DataSourceFactory as the program
    /// creates it, against the TRACS stand-in (stubs/MimeRixTracsServer) on 127.0.0.1, reached
    /// through the hostName setting and serving stubs/MimeRixTracsServer/tracs-data.json two OData
    /// rows a page.
    /// </summary>
    public sealed class MimeRixEnterpriseClientTests : IClassFixture<MimeRixEnterpriseClientTests.TracsServer>
    {
        private readonly TracsServer _server;

        public MimeRixEnterpriseClientTests(TracsServer server)
        {
            _server = server;
        }

        private IDataSource CreateSource(string password)
        {
            // A bare service collection with only the default HttpClient registrations is enough
            // for the factory, and each call builds its own provider.
            var hcf = new ServiceCollection().AddHttpClient().BuildServiceProvider().GetRequiredService<IHttpClientFactory>();
            // The shopId of 1 is what limits the read to one shop's rows.
            return new DefaultDataService(new DataSourceFactory(hcf)).CreateDataSource(TargetSystem.MimeRixEnterpriseOData,
                $"hostName={_server.BaseUri}&userName=tracs&password={password}", shopId: "1");
        }

        [Fact]
        public async Task ReadsTheOpenRepairOrdersOfItsShopWithDetails()
        {
            IDataSource source = CreateSource("tracs-secret");

            var statuses = await source.RepairOrders.GetStatusValuesAsync(CancellationToken.None);
            // Single throws unless exactly one status is flagged as the source default, so this
            // line also checks that rule.
            RepairOrderStatus open = statuses.Single(s => s.IsDataSourceDefault);
            var orders = await source.RepairOrders.GetRepairOrdersAsync(open, CancellationToken.None);

            Assert.Equal(new[] { "Repair Order:4", "Estimate:1" }, statuses.Select(s => s.DatabaseIdentifier + ":" + s.Count));
            // The completed order 503 and the other shop's 601 are left out.
            Assert.Equal(new[] { 505, 502, 501 }, orders.Select(ro => ro.PrimaryKey.Number!.Value));
            // The assertion above fixes the order as 505, 502, 501, so index 2 is order 501.
            var ro501 = orders[2];
            Assert.Equal(("NapaOData/", 1001, "Repair Order", "Lena", "Ortiz", ""), (ro501.PrimaryKeyPrefix, ro501.RepairOrderNumber.Number!.Value, ro501.Status, ro501.CustomerFirstName, ro501.CustomerLastName, ro501.CustomerBusiness));
            Assert.Equal((2019, 48211, "KLM4821", new DateTime(2026, 12, 1, 17, 0, 0)), (ro501.VehicleYear!.Value, ro501.VehicleMileage!.Value, ro501.VehiclePlate, ro501.DatePromised!.Value));
            // The same number is expected twice, so phone entries are not de-duplicated.
            Assert.Equal(new[] { "555-0101", "555-0142", "555-0101" }, ro501.CustomerPhones.Select(p => p.Number));
            Assert.Equal("O'Brien Fleet Services", orders[1].CustomerBusiness);
            // Assert.Same requires the cache to hand back the very list the read returned, not an
            // equal copy.
            Assert.Same(orders, source.RepairOrders.GetCachedRepairOrders(open));
        }

        [Fact]
        public async Task WrongPasswordFailsTheConnectionTestAndTheShopList()
        {
            IDataSource source = CreateSource("wrong");

            DatabaseTestResult result = await source.TestDatabaseAsync(CancellationToken.None);

            Assert.False(result.IsSuccess);
            Assert.IsType<HttpRequestException>(result.Exception);
            await Assert.ThrowsAsync<HttpRequestException>(() => source.Shops.GetShopsAsync(CancellationToken.None));
        }

        /// <summary>
        /// The TRACS stand-in over stubs/MimeRixTracsServer/tracs-data.json, two OData rows a page.
        /// </summary>
        public sealed class TracsServer : StandInServer
        {
            /// <summary>
            /// Asking for port 0 lets the server take a free port, which the base class reads back
            /// into BaseUri.
            /// </summary>
            public TracsServer()
                : base("MimeRixTracsServer", "--pageSize 2 --urls http://127.0.0.1:0", File.ReadAllText(Path.Combine(RepositoryRoot, "stubs", "MimeRixTracsServer", "tracs-data.json")))
            {
            }
        }
    }
}
