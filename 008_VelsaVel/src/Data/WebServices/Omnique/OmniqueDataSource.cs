/*
 * Adapts the Omnique web service to the app's data-source interfaces and exposes repair orders
 * built from the current week's tickets. The constructor parses the connection string into an
 * OmniqueClient, optionally wiring per-instance and aggregate API metrics into it.
 * GetRepairOrdersAsync first ensures phone-number types are loaded, then fetches tickets for a
 * seven-day window and maps each one to a RepairOrder. It stores that list under mutableDataLock
 * so GetCachedRepairOrders can return a copy. TestDatabaseAsync and GetStatusValuesAsync both end
 * in that ticket query, so a connection test performs a full repair-order fetch and refreshes the
 * cache.
 */
using VelsaVel.Config;
using VelsaVel.Data.WebServices.Omnique.Dtos;
using VelsaVel.Model;
using VelsaVel.Utility;
using Meldanor.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data.WebServices.Omnique {
    public sealed class OmniqueDataSource : IDataSource, IRepairOrdersDataSource, IDisposable {
        private readonly OmniqueClient client;

        public string Name => DataResources.Data_Omnique;
        public string WindowTitleName => DataResources.Data_Omnique;
        public DatabaseType DatabaseType => DatabaseType.WebService;
        public TargetSystem TargetSystem => TargetSystem.Omnique;
        /// <summary>
        /// Returns this same instance, so repair-order queries share this client and cache.
        /// </summary>
        public IRepairOrdersDataSource RepairOrders => this;
        /// <summary>
        /// Null here, so this source provides no multi-shop data.
        /// </summary>
        public IMultipleShopDataSource Shops => null;

        public string ConnectionString { get; }
        /// <summary>
        /// Guards both the lazily created phone-type task and the cached repair-order list,
        /// covering reads as well as writes.
        /// </summary>
        private readonly Object mutableDataLock = new Object();

        /// <summary>
        /// Both metrics fields stay null unless enableApiMetrics is true. The aggregate is shared
        /// under the name "Omnique", so Dispose releases only apiMetrics.
        /// </summary>
        private readonly WebServiceApiMetrics apiMetrics;
        private readonly WebServiceApiMetrics aggregateMetrics;

        public OmniqueDataSource(IHttpClientFactory hcf, string connectionString,
            bool enableApiMetrics = false, string instanceIdentifier = null) {
            if (hcf == null) {
                throw new ArgumentNullException(nameof(hcf));
            }
            ConnectionString = connectionString ?? throw new ArgumentNullException(nameof(connectionString));

            if (enableApiMetrics) {
                apiMetrics = new WebServiceApiMetrics("Omnique", instanceIdentifier, true);
                aggregateMetrics = AggregateApiMetrics.GetOrCreateAggregate("Omnique");
            }

            // TryParse builds the client from the connection string. On failure its error text
            // becomes a UserReadableException, so a bad connection string stops construction.
            if (OmniqueParameters.TryParse(hcf, ConnectionString, out var c, out var error, apiMetrics, aggregateMetrics)) {
                this.client = c;
            } else {
                throw new UserReadableException(error);
            }
        }

        /// <summary>
        /// Default configuration for this target system: most slots are null, with 300 and "Repair
        /// Order" as set values and the Omnique web-service parameters in the last slot.
        /// </summary>
        internal static DataSourceDefaultConfig PrototypeConfig { get; } =
            new DataSourceDefaultConfig(
                TargetSystem.Omnique,
                false,
                null,
                null,
                300,
                "Repair Order",
                null, null, null, null, null, null, null,
                null, null, null, null, null, null, null, null, null, null, null, null, null,
                false,
                null, null, null,
                null, null, null, null, null,
                null,
                OmniqueParameters.WebServiceParameters
            );

        /// <summary>
        /// No SignalR request options are supplied for this source.
        /// </summary>
        IDataSourceSignalRHttpRequestOptions IDataSource.SignalRHttpRequestOptions => null;

        // queries

        public async Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken) {
            // The checks run in order: company, shop, then a full repair-order fetch through
            // GetStatusValuesAsync. The first call that throws decides the result.
            try {
                await client.GetCompanyAsync(cancellationToken).ConfigureAwait(false);
                await client.GetShopAsync(cancellationToken).ConfigureAwait(false);
                await GetStatusValuesAsync(cancellationToken).ConfigureAwait(false);
                return DatabaseTestResult.Success;
            } catch (UserReadableException ex) {
                return new DatabaseTestResult(ex);
            } catch (Exception ex) {
                return new DatabaseTestResult(WebServiceUtility.GetTestWebServiceMessageFromException(ex), ex);
            }
        }

        /// <summary>
        /// Once set, this task is returned to every later caller, so the phone types are requested
        /// at most once per instance.
        /// </summary>
        private Task<IReadOnlyDictionary<Int32, String>> phoneNumberTypesTask;

        /// <summary>
        /// Double-checked creation: the fast path skips the lock, and the ??= inside the lock
        /// ensures that concurrent first callers start only one request.
        /// </summary>
        private Task<IReadOnlyDictionary<Int32, String>> EnsurePhoneNumberTypesAsync(CancellationToken cancellationToken) {
            if (phoneNumberTypesTask != null) { return phoneNumberTypesTask; }
            lock (mutableDataLock) {
                phoneNumberTypesTask ??= GetPhoneNumberTypesAsync(cancellationToken);
            }
            return phoneNumberTypesTask;
        }

        private async Task<IReadOnlyDictionary<Int32, String>> GetPhoneNumberTypesAsync(CancellationToken cancellationToken) {
            var rawPhoneNumberTypes = await client.GetPhoneTypesAsync(cancellationToken).ConfigureAwait(false);
            // ToDictionary throws if the service returns the same PhoneNumberTypeId twice.
            return rawPhoneNumberTypes.ToDictionary(pt => pt.PhoneNumberTypeId, pt => pt.PhoneNumberType);
        }

        private IReadOnlyList<RepairOrder> lastROListOrNull;
        /// <summary>
        /// The status argument is not consulted. This returns a copy of the last fetched list, or
        /// null if no fetch has completed yet.
        /// </summary>
        public IReadOnlyList<RepairOrder> GetCachedRepairOrders(RepairOrderStatus status) {
            lock (mutableDataLock) {
                return lastROListOrNull?.ToList();
            }
        }

        public async Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync(RepairOrderStatus status, CancellationToken cancellationToken) {
            // Awaiting here means a failure while loading phone types aborts the call before any
            // ticket request is made.
            await EnsurePhoneNumberTypesAsync(cancellationToken).ConfigureAwait(false);

            // The window is seven days from the computed start of the current UTC week; for
            // example, a start at 00:00 on day D gives an end at 00:00 on D+7. The status argument
            // does not affect the query.
            var startOfWeek = DateTimeExtensions.GetStartOfWeek(DateTimeOffset.UtcNow);
            var endOfWeek = startOfWeek.AddDays(7);

            var tickets = await client.GetTicketsAsync(startOfWeek, endOfWeek, cancellationToken).ConfigureAwait(false);

            IReadOnlyList<RepairOrder> result = tickets.Select((TicketDto t) => ToRepairOrder(t)).ToList();

            // The cache is replaced only after every ticket has been mapped, so a failed fetch
            // leaves the previous list in place.
            lock (mutableDataLock) {
                lastROListOrNull = result;
            }

            return result;
        }

        private static RepairOrder ToRepairOrder(TicketDto ticket) {
            var phone1 = PhoneNumber.FromNullableString("Phone 1", ticket.TicketCustomer?.PhoneNumber1);
            var phone2 = PhoneNumber.FromNullableString("Phone 2", ticket.TicketCustomer?.PhoneNumber2);
            var phone3 = PhoneNumber.FromNullableString("Phone 3", ticket.TicketCustomer?.PhoneNumber3);

            IReadOnlyList<PhoneNumber> phoneNumbers;
            // Keeps only the non-null numbers in the order 1, 2, 3. For example, if only phones 1
            // and 3 are present, the list has two entries labelled "Phone 1" and "Phone 3". With
            // none present, a shared empty array is used.
            if (phone1 != null || phone2 != null || phone3 != null) {
                var list = new List<PhoneNumber>();
                if (phone1 != null) { list.Add(phone1); }
                if (phone2 != null) { list.Add(phone2); }
                if (phone3 != null) { list.Add(phone3); }
                phoneNumbers = list;
            } else {
                phoneNumbers = Array.Empty<PhoneNumber>();
            }

            // The ticket number supplies the primary key, while the invoice number becomes the
            // repair-order number.
            return new RepairOrder(
                primaryKey: DalrevoIdentifier.FromNumber(ticket.TicketNumber),
                primaryKeyPrefix: "Omnique/",
                status: ticket.RepairOrderStatus.Coalesce(""),
                customerId: DalrevoIdentifier.FromNumber(ticket.TicketCustomer?.CustomerId),
                customerFirstName: ticket.TicketCustomer?.FirstName,
                customerLastName: ticket.TicketCustomer?.LastName,
                vehicleId: DalrevoIdentifier.FromNumber(ticket.TicketVehicle?.VehicleID),
                vehicleMake: ticket.TicketVehicle?.Make,
                vehicleModel: ticket.TicketVehicle?.Model,
                vehicleYear: ticket.TicketVehicle?.Year,
                vehicleMileage: ticket.MileageIn,
                customerPhones: phoneNumbers,
                repairOrderNumber: DalrevoIdentifier.FromNumber(ticket.InvoiceNumber),
                dateCreated: ticket.EstimateDateUtc?.UtcDateTime,
                dateArrived: ticket.RepairOrderDateUtc?.UtcDateTime,
                dateFinished: null,
                amountBilled: ticket.Total.HasValue ? (decimal?)ticket.Total.Value : null,
                customerBusiness: ticket.TicketCustomer?.BusinessName,
                customerEmail: ticket.TicketCustomer?.Email,
                vehicleReference: DalrevoIdentifier.FromText(ticket.TicketVehicle?.OtherIDNumber),
                vehiclePlateIssuer: ticket.TicketVehicle?.LicenseStateCode,
                vehiclePlate: ticket.TicketVehicle?.License,
                vehicleVin: ticket.TicketVehicle?.VIN
            );
        }

        /// <summary>
        /// The count of current-week repair orders becomes the count for the single default status
        /// "Repair Order". Computing it needs a full ticket fetch, which also refreshes the cache.
        /// </summary>
        public async Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync(CancellationToken cancellationToken) {
            var uniqueSources = (await GetRepairOrdersAsync(null, cancellationToken).ConfigureAwait(false)).Count;
            return new[] {
                RepairOrderStatus.FromHumanReadableDatabaseText(OmniqueTicketStatusNames.RepairOrder, uniqueSources, isDefault: true),
            };
        }

        /// <summary>
        /// Status labels; RepairOrder matches the status text given in PrototypeConfig.
        /// </summary>
        private static class OmniqueTicketStatusNames {
            public const String RepairOrder = "Repair Order";
            public const String Empty = "";
        }

        /// <summary>
        /// Only the per-instance metrics are released; the aggregate metrics are shared and left
        /// alone.
        /// </summary>
        public void Dispose() {
            apiMetrics?.Dispose();
        }
    }
}
