/*
 * Runs the Windows service's monitor loop against table files on disk, a one-shot HTTP endpoint
 * and a TCP listener that never answers, and checks that the loop pushes the source's repair
 * orders. The loop is started, waited on until the push arrives or 30 seconds pass, then cancelled
 * and awaited. The JSON body is then checked for the company key, the mode and the two expected
 * repair-order numbers.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using VelsaVel.Config;
using VelsaVel.Data;
using VelsaVel.Data.WebServices;
using VelsaVel.Service;
using VelsaVel.Services.Reporting;
using Xunit;

namespace VelsaVel.Tests;

public class ServiceTests
{
    [Fact]
    public async Task Monitor_legacy_loop_pushes_the_data_sources_repair_orders()
    {
        string folder = LocalDbSourcesTests.WriteTractionTables(withVehicles: true);
        var (serviceBaseUri, push) = CoreTests.ServeOnce(HttpStatusCode.NoContent);
        // The hub address accepts connections and never answers, so the loop runs without a hub.
        var hub = new TcpListener(IPAddress.Loopback, 0);
        hub.Start();
        try
        {
            var config = new ActualConfig(useRegistry: false, "ServiceTests")
            {
                TargetSystem = TargetSystem.Traction,
                ConnectionString = "directory=" + Uri.EscapeDataString(folder),
                DalrevoCompanyKey = "key-1",
                ServiceBaseUri = serviceBaseUri,
                SignalRBaseUri = new Uri($"http://127.0.0.1:{((IPEndPoint)hub.LocalEndpoint).Port}/VelsaVelHub"),
                UseAncSignalRClient = true,
                AutoRefreshInterval = 1,
            };
            // As VelsaVelWindowsService joins it.
            var services = new ServiceCollection();
            services.AddHttpClient();
            services.AddVelsaVelHttpClients();
            var hcf = services.BuildServiceProvider().GetRequiredService<IHttpClientFactory>();
            var monitor = VelsaVelMonitor.Create(config, ConsoleReportingService.Instance, new DefaultDataService(new DataSourceFactory(hcf)), hcf, new SemaphoreSlim(5, 5));

            using var cts = new CancellationTokenSource();
            Task loop = monitor.RunLoopOrFailFastAsync(cts.Token);
            // WhenAny returns whichever task finishes first, and comparing it with push tells a
            // real push apart from the 30-second timeout.
            bool pushed = await Task.WhenAny(push, Task.Delay(TimeSpan.FromSeconds(30))) == push;
            cts.Cancel();
            // Awaiting the cancelled loop lets it finish before the finally block deletes the
            // folder it reads.
            await loop;

            Assert.True(pushed);
            // Awaiting the finished push task again gives the captured request's path and body.
            var (_, path, body) = await push;
            Assert.Equal("/VelsaVel/QuickCreateList", path);
            var json = JObject.Parse(body);
            Assert.Equal("key-1", (string?)json["companyKey"]);
            Assert.Equal("service", (string?)json["mode"]);
            Assert.Equal(new[] { "I-1001", "I-1003" }, ((JArray)json["repairOrders"]!).Select(ro => (string?)ro["repairOrderNumber"]));
        }
        finally
        {
            hub.Stop();
            Directory.Delete(folder, recursive: true);
        }
    }
}
