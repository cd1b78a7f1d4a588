using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using VelsaVel.MimeRixEnterpriseClient;
using Xunit;

namespace VelsaVel.Tests
{
    /// <summary>
    /// NteClient against the TRACS stand-in (stubs/MimeRixTracsServer) on 127.0.0.1, serving
    /// stubs/MimeRixTracsServer/tracs-data.json two OData rows a page.
    /// </summary>
    public sealed class MimeRixEnterpriseClientTests : IClassFixture<MimeRixEnterpriseClientTests.TracsServer>
    {
        private readonly TracsServer _server;

        public MimeRixEnterpriseClientTests(TracsServer server)
        {
            _server = server;
        }

        [Fact]
        public async Task ReadsOneStatusWithDetailsAsTheDataSourceDoes()
        {
            var client = new NteClient(_server.HostName, "tracs", "tracs-secret");

            var sales = await client.GetWorkOrdersAsSalesAsync(1, "Repair Order", false);
            var workOrders = await client.GetTracsWorkOrdersAsync(1, 1001, 1005 + 1, CancellationToken.None);
            var customers = await client.GetTracsCustomersAsync(71, 73, CancellationToken.None);

            Assert.Equal(new[] { 1005, 1002, 1001 }, sales.Select(s => s.WoNumber));
            Assert.Equal("O'Brien Fleet Services", sales[1].CustomerName);
            Assert.Equal(TimeSpan.FromHours(-5), sales[2].CreatedOn.Offset);
            Assert.Equal(new[] { 1001, 1002, 1003, 1004, 1005 }, workOrders.Select(wo => wo.WoNumber));
            Assert.Equal(new[] { 71, 72, 73 }, customers.Select(c => c.CustomerId));
        }

        [Fact]
        public async Task ReadsStatusValuesOfOneShop()
        {
            var client = new NteClient(_server.HostName, "tracs", "tracs-secret");

            var statuses = await client.GetWorkOrderStatusValuesAsync(1, CancellationToken.None);

            Assert.Equal(new[] { "Repair Order:4", "Estimate:1" }, statuses.Select(s => s.Status + ":" + s.Count));
        }

        [Fact]
        public async Task WrongPasswordIsRefused()
        {
            var client = new NteClient(_server.HostName, "tracs", "wrong");

            // The call the data source's connection test makes.
            await Assert.ThrowsAsync<HttpRequestException>(() => client.GetWorkOrdersAsWorkOrdersAsync(1, "Dummy", CancellationToken.None));
            await Assert.ThrowsAsync<HttpRequestException>(() => client.GetShopsAsync(CancellationToken.None));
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
