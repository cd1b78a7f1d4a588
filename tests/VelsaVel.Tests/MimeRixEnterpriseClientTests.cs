using System.Diagnostics;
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
            var hcf = new ServiceCollection().AddHttpClient().BuildServiceProvider().GetRequiredService<IHttpClientFactory>();
            return new DefaultDataService(new DataSourceFactory(hcf)).CreateDataSource(TargetSystem.MimeRixEnterpriseOData,
                $"hostName={_server.HostName}&userName=tracs&password={password}", shopId: "1");
        }

        [Fact]
        public async Task ReadsTheOpenRepairOrdersOfItsShopWithDetails()
        {
            IDataSource source = CreateSource("tracs-secret");

            var statuses = await source.RepairOrders.GetStatusValuesAsync(CancellationToken.None);
            RepairOrderStatus open = statuses.Single(s => s.IsDataSourceDefault);
            var orders = await source.RepairOrders.GetRepairOrdersAsync(open, CancellationToken.None);

            Assert.Equal(new[] { "Repair Order:4", "Estimate:1" }, statuses.Select(s => s.DatabaseIdentifier + ":" + s.Count));
            // The completed order 503 and the other shop's 601 are left out.
            Assert.Equal(new[] { 505, 502, 501 }, orders.Select(ro => ro.PrimaryKey.Number!.Value));
            var ro501 = orders[2];
            Assert.Equal(("NapaOData/", 1001, "Repair Order", "Lena", "Ortiz", ""), (ro501.PrimaryKeyPrefix, ro501.RepairOrderNumber.Number!.Value, ro501.Status, ro501.CustomerFirstName, ro501.CustomerLastName, ro501.CustomerBusiness));
            Assert.Equal((2019, 48211, "KLM4821", new DateTime(2026, 12, 1, 17, 0, 0)), (ro501.VehicleYear!.Value, ro501.VehicleMileage!.Value, ro501.VehiclePlate, ro501.DatePromised!.Value));
            Assert.Equal(new[] { "555-0101", "555-0142", "555-0101" }, ro501.CustomerPhones.Select(p => p.Number));
            Assert.Equal("O'Brien Fleet Services", orders[1].CustomerBusiness);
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
        /// Starts the stand-in built beside this test assembly's configuration, on a free port.
        /// </summary>
        public sealed class TracsServer : IDisposable
        {
            private readonly Process _process;

            public TracsServer()
            {
                var binConfiguration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent!;
                var root = binConfiguration.Parent!.Parent!.Parent!.Parent!.FullName;
                string stub = Path.Combine(root, "stubs", "MimeRixTracsServer");
                _process = Process.Start(new ProcessStartInfo("dotnet",
                    $"\"{Path.Combine(stub, "bin", binConfiguration.Name, "net10.0", "MimeRixTracsServer.dll")}\" --data \"{Path.Combine(stub, "tracs-data.json")}\" --pageSize 2 --urls http://127.0.0.1:0")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                })!;

                const string listening = "Now listening on: ";
                var readUri = Task.Run(() =>
                {
                    for (string? line; (line = _process.StandardOutput.ReadLine()) != null;)
                        if (line.Contains(listening))
                            return line.Substring(line.IndexOf(listening) + listening.Length).Trim();
                    throw new InvalidOperationException("The TRACS stand-in stopped without listening.");
                });
                if (!readUri.Wait(TimeSpan.FromSeconds(30)))
                    throw new TimeoutException("The TRACS stand-in did not start.");
                HostName = readUri.Result;
            }

            public string HostName { get; }

            public void Dispose()
            {
                _process.Kill();
                _process.Dispose();
            }
        }
    }
}
