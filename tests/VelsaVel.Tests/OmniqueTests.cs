/*
 * Tests a second hosted source, created through DataSourceFactory.Create, against a local server
 * process whose data is built in code so that ticket dates depend on when the test runs. The
 * fixture writes credentials, one company, one shop and four tickets. The source is set to company
 * 12 and shop 3, and it should see only that shop's tickets dated this week. The password holds a
 * space and an at-sign and is URL-escaped into the connection string, so a successful read also
 * shows that the setting is unescaped before use.
 */
using System.Net.Http;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using VelsaVel.Data;
using Xunit;

namespace VelsaVel.Tests
{
    /// <summary>
    /// The Omnique data source, as DataSourceFactory creates it, against the Omnique stand-in
    /// (stubs/OmniqueServer) on 127.0.0.1, reached through the hostName setting.
    /// </summary>
    public sealed class OmniqueTests : IClassFixture<OmniqueTests.OmniqueServer>
    {
        private readonly OmniqueServer _server;

        public OmniqueTests(OmniqueServer server)
        {
            _server = server;
        }

        private IDataSource CreateSource(string password)
        {
            var hcf = new ServiceCollection().AddHttpClient().BuildServiceProvider().GetRequiredService<IHttpClientFactory>();
            // Escaping is needed because the value sits inside an ampersand-separated settings
            // string, and "p@ss word" becomes p%40ss%20word.
            return new DataSourceFactory(hcf).Create(TargetSystem.Omnique,
                $"hostName={_server.BaseUri}&userName=svc&password={Uri.EscapeDataString(password)}&companyId=12&shopNumber=3");
        }

        [Fact]
        public async Task ReadsTheRepairOrdersOfThisWeekOfItsShop()
        {
            IDataSource source = CreateSource("p@ss word");

            var statuses = await source.RepairOrders.GetStatusValuesAsync(CancellationToken.None);
            // Only one status value is expected, so Single() both picks it and asserts that there
            // is exactly one.
            var repairOrders = await source.RepairOrders.GetRepairOrdersAsync(statuses.Single(), CancellationToken.None);

            Assert.Equal("Repair Order", statuses.Single().DatabaseIdentifier);
            Assert.Equal(2, statuses.Single().Count);
            // Order is not asserted, so the numbers are sorted first. Of the four tickets, 503 is
            // left out by its shop number 4 and 504 by its date thirty days back.
            Assert.Equal(new[] { 501, 502 }, repairOrders.Select(ro => ro.PrimaryKey.Number!.Value).OrderBy(n => n));
            var ro501 = repairOrders.Single(ro => ro.PrimaryKey.Number == 501);
            Assert.Equal(("Omnique/", 9001, "In Shop", "Ana", "Ortiz"), (ro501.PrimaryKeyPrefix, ro501.RepairOrderNumber.Number!.Value, ro501.Status, ro501.CustomerFirstName, ro501.CustomerLastName));
            // The plate is stored in lowercase as 7xkl123 and expected in uppercase, and the phone
            // count of 2 matches the two filled phone fields of the ticket customer.
            Assert.Equal((2019, 45120, "7XKL123", 2), (ro501.VehicleYear!.Value, ro501.VehicleMileage!.Value, ro501.VehiclePlate, ro501.CustomerPhones.Count));
            // Only the count of the cached list is checked here, not that it is the same instance.
            Assert.Equal(repairOrders.Count, source.RepairOrders.GetCachedRepairOrders(statuses.Single())!.Count);
        }

        [Fact]
        public async Task WrongPasswordFailsTheConnectionTest()
        {
            IDataSource source = CreateSource("wrong");

            DatabaseTestResult result = await source.TestDatabaseAsync(CancellationToken.None);

            Assert.False(result.IsSuccess);
            Assert.Contains("refused the user name or password", result.Message);
        }

        /// <summary>
        /// The Omnique stand-in over a data file whose tickets are dated now, so they fall in the
        /// week the source asks for.
        /// </summary>
        public sealed class OmniqueServer : StandInServer
        {
            public OmniqueServer()
                : base("OmniqueServer", "--port 0", Data())
            {
            }

            private static string Data()
            {
                // The timestamps are UTC with milliseconds and a Z suffix, and "now" keeps tickets
                // 501 to 503 in the current week whatever day the test runs.
                string now = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH':'mm':'ss'.000Z'");
                // Thirty days back always falls outside the requested week, so ticket 504 must not
                // be returned.
                string monthAgo = DateTime.UtcNow.AddDays(-30).ToString("yyyy-MM-dd'T'HH':'mm':'ss'.000Z'");
                return new JObject
                {
                    ["UserName"] = "svc",
                    ["Password"] = "p@ss word",
                    ["Companies"] = new JArray(new JObject { ["CompanyId"] = 12, ["CompanyName"] = "Ortiz Auto" }),
                    ["Shops"] = new JArray(new JObject { ["CompanyId"] = 12, ["ShopNumber"] = 3, ["ShopName"] = "Main St" }),
                    ["PhoneNumberTypes"] = new JArray(new JObject { ["PhoneNumberTypeID"] = 1, ["PhoneNumberType"] = "Cell" }),
                    ["Tickets"] = new JArray(
                        new JObject
                        {
                            ["CompanyId"] = 12, ["ShopNumber"] = 3, ["TicketNumber"] = 501, ["InvoiceNumber"] = 9001,
                            ["RepairOrderDateUtc"] = now, ["RepairOrderStatus"] = "In Shop", ["MileageIn"] = 45120, ["Total"] = 412.5,
                            ["TicketCustomer"] = new JObject { ["CustomerId"] = 77, ["FirstName"] = "Ana", ["LastName"] = "Ortiz", ["PhoneNumber1"] = "555-201-3344", ["PhoneNumber3"] = "555-201-9988" },
                            ["TicketVehicle"] = new JObject { ["VehicleID"] = 88, ["Year"] = 2019, ["Make"] = "Honda", ["Model"] = "Civic", ["License"] = "7xkl123" },
                        },
                        new JObject { ["CompanyId"] = 12, ["ShopNumber"] = 3, ["TicketNumber"] = 502, ["EstimateDateUtc"] = now },
                        new JObject { ["CompanyId"] = 12, ["ShopNumber"] = 4, ["TicketNumber"] = 503, ["EstimateDateUtc"] = now },
                        new JObject { ["CompanyId"] = 12, ["ShopNumber"] = 3, ["TicketNumber"] = 504, ["EstimateDateUtc"] = monthAgo }),
                }.ToString();
            }
        }
    }
}
