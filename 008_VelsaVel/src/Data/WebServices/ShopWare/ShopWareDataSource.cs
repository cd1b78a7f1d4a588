/*
 * Adapts a ShopWare web service to the application's data-source interfaces: it lists Tenants and
 * Shops, tests connectivity, and loads repair orders for one selected Shop. The constructor parses
 * the connection string into a ShopWareClient and an optional TenantId. Before any repair-order
 * call, a Shop must be set through CurrentShopId; EnsureStoreAsync then resolves that Shop's
 * Tenant and keeps a ShopWareStore for the pair. Reads reuse the store's loaded data while it is
 * under a minute old and reload it otherwise. Tenant and Shop lookups fill two concurrent caches,
 * so later Tenant resolution can skip the network.
 */
using VelsaVel.Config;
using VelsaVel.Data.WebServices.ShopWare.Dtos;
using VelsaVel.Model;
using Meldanor.Utility;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data.WebServices.ShopWare;

/// <summary>
/// RepairOrders and Shops both return this instance, so one object serves all three data-source
/// roles.
/// </summary>
public sealed class ShopWareDataSource : IDataSource, IRepairOrdersDataSource, IMultipleShopDataSource, IDisposable
{
    private readonly ShopWareClient client;
    private readonly WebServiceApiMetrics? apiMetrics;
    private readonly WebServiceApiMetrics? aggregateMetrics;
    /// <summary>
    /// Cache of Tenants keyed by TenantId, filled by GetAllShopsByTenantAsync and
    /// GetTenantOrRefreshTenantsAndGetTenantAsync; entries are overwritten and never removed.
    /// </summary>
    private readonly ConcurrentDictionary<int, TenantDto> tenantsById = new();
    /// <summary>
    /// Maps each ShopId seen during Shop enumeration to its Tenant; if a Shop is listed under two
    /// Tenants, the one enumerated last wins.
    /// </summary>
    private readonly ConcurrentDictionary<int, int> tenantIdByShopId = new();
    /// <summary>
    /// Comes from the connection string, or is filled lazily by EnsureStoreAsync from the ShopId
    /// cache.
    /// </summary>
    private int? tenantId;
    private int? shopId;
    /// <summary>
    /// Only one store is kept; it is replaced whenever the selected Tenant or Shop no longer
    /// matches it.
    /// </summary>
    private ShopWareStore? store;

    public string Name => DataResources.Data_ShopWare;
    public string WindowTitleName => DataResources.Data_ShopWare_Title;
    public DatabaseType DatabaseType => DatabaseType.WebService;
    public TargetSystem TargetSystem => TargetSystem.ShopWare;
    public IRepairOrdersDataSource? RepairOrders => this;
    public IMultipleShopDataSource? Shops => this;

    public string ConnectionString { get; }

    public DalrevoIdentifier? CurrentShopId
    {
        get
        {
            // A ShopId of 0 counts as no selection, the same as null.
            if (!this.shopId.HasValue || this.shopId is 0)
                return null;
            return DalrevoIdentifier.FromNumber(this.shopId.Value, false);
        }
        set
        {
            // Identifiers without a number, or with a number below 1, clear the selection; for
            // example Number 0 gives null and Number 42 gives 42.
            if (value is null)
                this.shopId = null;
            else
                this.shopId = value.Number is >= 1 ? value.Number.Value : null;
        }
    }

    /// <summary>
    /// Resolves the selected Shop's Tenant, first from the configured or cached TenantId and then
    /// by enumerating all Tenants and Shops, and returns a store for that pair.
    /// </summary>
    private async Task<ShopWareStore> EnsureStoreAsync(CancellationToken cancellationToken)
    {
        if (this.shopId is not int ourShopId)
        {
            throw new UserReadableException("No ShopWare Shop is currently selected. A Shop must be selected before Repair Orders can be loaded.");
        }

        // A TenantId from the connection string skips this lookup altogether.
        if (!this.tenantId.HasValue)
        {
            // See if we already know the Tenant (e.g. user previously enumerated Shops)
            if (this.tenantIdByShopId.TryGetValue(ourShopId, out int tid))
            {
                this.tenantId = tid;
            }
            else
            {
                // Have to load entire Tenants & Shops list to figure it out
                await GetAllShopsByTenantAsync(cancellationToken).ConfigureAwait(false);
                if (this.tenantIdByShopId.TryGetValue(ourShopId, out tid))
                {
                    this.tenantId = tid;
                }
                else
                {
                    // The full enumeration has just run, so a ShopId still missing belongs to no
                    // Tenant that has authorized this PartnerId.
                    throw new UserReadableException("The configured ShopId ({0:D}) is invalid or no-longer permits access from this client.".FmtInv(ourShopId));
                }
            }
        }

        int ourTenantId = this.tenantId.Value;

        // Building a new store discards the repair orders loaded for the previous Tenant or Shop,
        // so the next read loads fresh data.
        if (this.store is null || this.store.TenantId != ourTenantId || this.store.ShopId != ourShopId)
        {
            this.store = new ShopWareStore(this.client, ourTenantId, ourShopId);
        }

        return this.store;
    }

    public ShopWareDataSource(IHttpClientFactory hcf, string connectionString, bool enableApiMetrics = false, string? instanceIdentifier = null)
    {
        if (hcf is null)
            throw new ArgumentNullException(nameof(hcf));

        // The connection string is validated before it is parsed, so CreateClient never receives
        // null.
        this.ConnectionString = connectionString ?? throw new ArgumentNullException(nameof(connectionString));

        if (enableApiMetrics)
        {
            // Both metrics objects stay null unless metrics are enabled and are passed to the
            // client as they are.
            this.apiMetrics = new WebServiceApiMetrics("ShopWare", instanceIdentifier: instanceIdentifier);
            this.aggregateMetrics = AggregateApiMetrics.GetOrCreateAggregate(dataSourceName: "ShopWare");
        }

        (ShopWareClient c, int? tenantId) = CreateClient(hcf, connectionString, this.apiMetrics, this.aggregateMetrics);
        this.client = c;
        this.tenantId = tenantId;
    }

    IDataSourceSignalRHttpRequestOptions? IDataSource.SignalRHttpRequestOptions => null;

    private static (ShopWareClient, int? tenantId) CreateClient(IHttpClientFactory hcf, string connectionString, WebServiceApiMetrics? apiMetrics, WebServiceApiMetrics? aggregateMetrics)
    {
        // The connection string uses query-string form, such as
        // partnerId=...&secret=...&sandbox=true&tenantId=12.
        if (!WebServiceUtility.TryParseQueryStringToDictionary(connectionString, out var cs))
        {
            throw new UserReadableException("The ShopWare connection-string is not set correctly.");
        }

        string? partnerId = cs.GetValueOrNull("partnerId");
        string? secret = cs.GetValueOrNull("secret");

        //  "cs" stands for connection-string here, not "cyclosporine" or "credit score" lol
        string? csSandbox = cs.GetValueOrNull("sandbox");
        string? csTenantId = cs.GetValueOrNull("tenantId");

        // PartnerId and Secret are mandatory to specify.
        if (!partnerId.IsSet() || !secret.IsSet())
        {
            throw new UserReadableException("The required ShopWare connection parameters 'partnerId' and 'secret' are not set correctly.");
        }

        // An absent sandbox key selects the production endpoint; a key present with an unparseable
        // value is an error rather than a silent default.
        bool sandbox = false; // default to production
        if (csSandbox is not null)
        {
            if (!Boolean2.TryParse(csSandbox, out sandbox))
            {
                throw new UserReadableException("The 'sandbox' parameter is specified but could not be parsed as a boolean value.");
            }
        }

        // Any value that Parse.NullableInt32Inv cannot read, such as "abc", throws below, so a
        // present but malformed tenantId is never ignored.
        int? tenantId = null; // default to "try to guess a default Tenant naively later"
        if (csTenantId is not null)
        {
            tenantId = Parse.NullableInt32Inv(csTenantId);
            if (tenantId is null)
            {
                throw new UserReadableException("The 'tenantId' parameter is specified but could not be parsed as an integer value.");
            }
        }

        // The sandbox flag picks between the two ShopWare base URIs.
        var c = new ShopWareClient(hcf, sandbox ? ShopWareUris.Sandbox : ShopWareUris.Production, partnerId, secret, apiMetrics: apiMetrics, aggregateMetrics: aggregateMetrics);
        return (c, tenantId);
    }

    /// <summary>
    /// Returns success when at least one tested Tenant has a Shop; otherwise it returns a result
    /// carrying the failure message.
    /// </summary>
    public async Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken)
    {
        IReadOnlyList<TenantDto> tenantsToCheck;

        // Get *all* Tenants that authorize this PartnerId.
        try
        {
            // Client, HTTP and invalid-operation failures while listing Tenants become a failed
            // test result instead of propagating.
            ListDto<TenantDto> response = await this.client.GetTenantsAsync(cancellationToken).ConfigureAwait(false);

            // No Results means No Tenants have authorized this PartnerId
            if (response.TotalCount == 0)
            {
                return new DatabaseTestResult("No Tenants have authorized access for this PartnerId.");
            }

            tenantsToCheck = response.Results;

            // If a TenantId is specified then make sure it's one of those returned, then test against that
            // Tenant specifically (so we're consistent with the data source if the user checks their Shop for data).
            if (this.tenantId != null)
            {
                // With a configured TenantId, only that Tenant is tested, matching the Tenant the
                // repair-order path will use.
                if (response.Results.Any(t => t.TenantId == this.tenantId.Value))
                {
                    tenantsToCheck = [response.Results.First(t => t.TenantId == this.tenantId.Value)];
                }
                else
                {
                    return new DatabaseTestResult("The configured TenantId ({0:N0}) has not authorized access for this PartnerId.".Fmt(this.tenantId.Value));
                }
            }
        }
        catch (Exception ex) when (ex is ShopWareClientException or HttpRequestException or InvalidOperationException)
        {
            return new DatabaseTestResult("Failed to get list of Tenants.", ex);
        }

        // Test every Tenant for at least one accessible Shop.
        var tests = tenantsToCheck.Select(TestTenantAsync).ToList();

        // Each Tenant's Shop query runs at the same time; the array holds one (tenantId,
        // HasAccess) tuple per Tenant in tenantsToCheck.
        var badTenantIds = await Task.WhenAll(tests).ConfigureAwait(false);

        // If there's no Tenants then just return a generic error--this should never happen so it's not worth a special message.
        if (badTenantIds.Length == 0)
        {
            // Reachable when TotalCount is non-zero but Results is empty.
            return new DatabaseTestResult("No Tenants were tested.");
        }

        // We can sanely say connectivity is OK if at least one works.
        if (badTenantIds.Any(t => t.HasAccess is true))
        {
            return DatabaseTestResult.Success;
        }

        string message = "None of the Tenants returned have any Shops.";

        return new DatabaseTestResult(message);
    }

    /// <summary>
    /// Reports whether a Tenant has at least one accessible Shop, turning ShopWare client errors
    /// into no access; other exceptions propagate out of Task.WhenAll.
    /// </summary>
    private async Task<(int tenantId, bool HasAccess)> TestTenantAsync(TenantDto tenant)
    {
        int tenantId = tenant.TenantId;

        try
        {
            // No cancellation token is passed here, so these per-Tenant checks run to completion.
            ListDto<ShopDto> shops = await this.client.GetShopsAsync(tenantId: tenantId).ConfigureAwait(false);

            // If TotalCount is zero then the Tenant exists, but doesn't have any accessible Shops!
            return (tenantId, HasAccess: shops.TotalCount > 0);
        }
        catch (ShopWareClientException)
        {
            return (tenantId, HasAccess: false);
        }
    }

    /// <summary>
    /// Makes one Tenants request followed by one Shops request per Tenant, one after another, and
    /// fills both caches as it goes.
    /// </summary>
    private async Task<Dictionary<TenantDto, IReadOnlyList<ShopDto>>> GetAllShopsByTenantAsync(CancellationToken cancellationToken)
    {
        // Cache every Tenant+Shop returned so we don't need to hit '/tenants' (which returns ALL Tenants, a potentially large set). 
        ListDto<TenantDto> allTenants = await this.client.GetTenantsAsync(cancellationToken).ConfigureAwait(false);

        var shopsByTenant = new Dictionary<TenantDto, IReadOnlyList<ShopDto>>();
        foreach (TenantDto tenant in allTenants.Results)
        {
            this.tenantsById[tenant.TenantId] = tenant; // Cache each tenant

            // Each Tenant's Shops are requested only after the previous request finishes, so the
            // total time grows with the number of Tenants.
            ListDto<ShopDto> shopsForTenant = await this.client.GetShopsAsync(tenantId: tenant.TenantId, cancellationToken).ConfigureAwait(false);
            shopsByTenant.Add(tenant, shopsForTenant.Results);

            // Cache each Shop => TenantId as well.
            foreach (ShopDto s in shopsForTenant.Results)
                this.tenantIdByShopId[s.ShopId] = tenant.TenantId;
        }

        return shopsByTenant;
    }

    /// <summary>
    /// With includeTenantName, a Tenant "North" and Shop "Main" give the name "North - Main";
    /// otherwise the name is just "Main".
    /// </summary>
    private static Shop ToTenantShop(TenantDto tenantDto, ShopDto shopDto, bool includeTenantName)
        => new Shop(
            shopId: DalrevoIdentifier.FromNumber(shopDto.ShopId, false),
            name: includeTenantName ? tenantDto.Name + " - " + shopDto.Name : shopDto.Name
        );

    /// <summary>Gets a <see cref="TenantDto"/> instance corresponding to a TenantId as returned by GET /auth/shops</summary>
    /// <param name="tenantId"></param>
    /// <returns></returns>
    /// <exception cref="InvalidOperationException"></exception>
    /// <exception cref="ShopWareClientException"></exception>
    private async Task<TenantDto> GetTenantOrRefreshTenantsAndGetTenantAsync(int tenantId, CancellationToken cancellationToken)
    {
        // A shorter form: if there's cached TenantDto data then use it
        if (this.tenantsById.TryGetValue(tenantId, out TenantDto? tenantDto))
        {
            // A cache hit returns without any network request.
            return tenantDto;
        }

        // Otherwise get all Tenant data and cache it
        ListDto<TenantDto> getTenantsResp = await this.client.GetTenantsAsync(cancellationToken).ConfigureAwait(false);

        // A miss refreshes every Tenant into the cache before checking again, and throws
        // InvalidOperationException if the Tenant is still absent.
        foreach (TenantDto t in getTenantsResp.Results)
        {
            this.tenantsById[t.TenantId] = t;
        }

        // Now check the cache again (this is the longer form part) and return it
        if (this.tenantsById.TryGetValue(tenantId, out TenantDto? tenant))
            return tenant;

        // Otherwise Tenant doesn't exist or we can't access it.
        throw new InvalidOperationException("Couldn't get TenantDto for TenantId {0:N0}".Fmt(tenantId));
    }

    /// <summary>
    /// Lists Shops for the configured Tenant, or for every Tenant when none is configured; the
    /// second path also fills the ShopId-to-Tenant cache that EnsureStoreAsync relies on.
    /// </summary>
    public async Task<IReadOnlyList<Shop>> GetShopsAsync(CancellationToken cancellationToken)
    {
        // Try to use our configured Tenant first.
        // If not specified, get all Tenants and attribute Shops to them.

        if (this.tenantId is int configuredTenantId)
        {
            // Get Tenant data for this TenantId
            // (GET /shops doesn't return Tenant data, which we need for Tenant name)
            TenantDto tenantDto = await GetTenantOrRefreshTenantsAndGetTenantAsync(configuredTenantId, cancellationToken).ConfigureAwait(false);
            ListDto<ShopDto> shopsDto = await this.client.GetShopsAsync(configuredTenantId, cancellationToken).ConfigureAwait(false);

            // With a single Tenant, names omit the Tenant and the sort is by Shop name.
            var shops = shopsDto.Results
                .OrderBy(s => s.Name)
                .Select(s => ToTenantShop(tenantDto, s, false))
                .ToList()
                ;

            return shops;
        }
        else
        {
            // Flattens each Tenant's Shops into (Tenant, Shop) pairs so that each name gets its
            // Tenant prefix before sorting.
            var shops = (await GetAllShopsByTenantAsync(cancellationToken).ConfigureAwait(false))
                .SelectMany(kvp => kvp.Value.Select(s => (kvp.Key, s)))
                .Select(t => ToTenantShop(t.Key, t.s, true))
                .OrderBy(s => s.Name) // Sort final results by their combined Tenant and Shop name
                .ToList();

            return shops;
        }
    }

    /// <summary>
    /// Returns the three statuses with counts taken from the store's loaded repair orders.
    /// </summary>
    public async Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync(CancellationToken cancellationToken)
    {
        // Load cache first--only re-load if necessary
        ShopWareStore store = await EnsureStoreAsync(cancellationToken).ConfigureAwait(false);

        // Data under one minute old is reused; for example a store loaded 45 seconds earlier is
        // read as is, while one loaded 90 seconds earlier is reloaded.
        if (store.LastUpdateUtc is not { } lastUpdate || lastUpdate < DateTime.UtcNow.AddMinutes(-1))
        {
            // Counting needs only the repair orders, so customers and vehicles are not requested
            // here.
            await store.LoadRepairOrdersAsync(includeCustomersAndVehicles: false, cancellationToken).ConfigureAwait(false);
        }

        // The local count names do not match every status; cnt_InShop counts InProgress orders.
        var cnt_Estimate = store.GetRepairOrderCount(ro => ro.Status == SWRepairOrderStatus.Estimate);
        var cnt_InShop = store.GetRepairOrderCount(ro => ro.Status == SWRepairOrderStatus.InProgress);
        var cnt_Invoice = store.GetRepairOrderCount(ro => ro.Status == SWRepairOrderStatus.Invoice);

        // All count values are eagerly loaded.
        return [
            RepairOrderStatus.FromEnum(SWRepairOrderStatus.Estimate, cnt_Estimate),
            RepairOrderStatus.FromEnum(SWRepairOrderStatus.InProgress, cnt_InShop),
            RepairOrderStatus.FromEnum(SWRepairOrderStatus.Invoice, cnt_Invoice, isClosed: true)
        ];
    }

    /// <summary>
    /// Uses the same one-minute reuse rule as GetStatusValuesAsync, but a reload here also requests
    /// customers and vehicles so that names, phones and vehicle details can be filled in.
    /// </summary>
    public async Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync(RepairOrderStatus status, CancellationToken cancellationToken)
    {
        ShopWareStore store = await EnsureStoreAsync(cancellationToken).ConfigureAwait(false);

        if (store.LastUpdateUtc is not { } lastUpdate || lastUpdate < DateTime.UtcNow.AddMinutes(-1))
        {
            await store.LoadRepairOrdersAsync(includeCustomersAndVehicles: true, cancellationToken).ConfigureAwait(false);
        }

        // The store was just loaded or found to be recent, so the static overload never returns
        // null here.
        return GetCachedRepairOrders(status, store);
    }

    /// <summary>
    /// Reads only what the current store already holds and makes no request; it returns null when
    /// no store exists or the store has never been loaded.
    /// </summary>
    public IReadOnlyList<RepairOrder>? GetCachedRepairOrders(RepairOrderStatus status)
    {
        if (status is null) throw new ArgumentNullException(nameof(status));

        // A status identifier that does not parse as a ShopWare status yields an empty list rather
        // than null.
        if (!EnumParser.TryParse(status.DatabaseIdentifier, true, true, out SWRepairOrderStatus swStatus))
            return Array.Empty<RepairOrder>();

        // Copied to a local so the checks and the query below all use the same store even if the
        // field is replaced meanwhile.
        var store = this.store;
        if (store is null || store.LastUpdateUtc is null)
        {
            return null;
        }

        var comparer = new Func<RepairOrderDto, bool>(ro => ro.Status == swStatus);
        var records = store.GetRepairOrders(comparer).Select(ToRepairOrder);
        // Orders are returned newest first by MaxDate.
        var results = records
            .OrderByDescending(ro => ro.MaxDate)
            .ToList();

        return results;
    }

    /// <summary>
    /// Same filtering and ordering as the instance overload, but against a store the caller
    /// supplies, and never returns null.
    /// </summary>
    public static IReadOnlyList<RepairOrder> GetCachedRepairOrders(RepairOrderStatus status, ShopWareStore storeWithLastUpdateUtc)
    {
        if (status is null) throw new ArgumentNullException(nameof(status));
        if (storeWithLastUpdateUtc is null) throw new ArgumentNullException(nameof(storeWithLastUpdateUtc));

        if (!EnumParser.TryParse(status.DatabaseIdentifier, true, true, out SWRepairOrderStatus swStatus))
            return Array.Empty<RepairOrder>();

        var comparer = new Func<RepairOrderDto, bool>(ro => ro.Status == swStatus);
        var records = storeWithLastUpdateUtc.GetRepairOrders(comparer).Select(ToRepairOrder);
        var results = records
            .OrderByDescending(ro => ro.MaxDate)
            .ToList();

        return results;
    }

    /// <summary>
    /// Unpacks the (order, customer, vehicle) tuples that store.GetRepairOrders yields so they can
    /// be passed to Select.
    /// </summary>
    private static RepairOrder ToRepairOrder((RepairOrderDto ro, CustomerDto? cus, VehicleDto? veh) t) => ToRepairOrder(t.ro, t.cus, t.veh);

    /// <summary>
    /// Maps one ShopWare repair order, plus its optional customer and vehicle, into the
    /// application's RepairOrder; a missing customer or vehicle leaves those fields null.
    /// </summary>
    private static RepairOrder ToRepairOrder(RepairOrderDto ro, CustomerDto? cus, VehicleDto? veh)
    {
        DalrevoIdentifier id = DalrevoIdentifier.FromNumber(ro.RepairOrderId, false);
        // Passed as primaryKeyPrefix to mark the identifier as coming from ShopWare.
        const string idConnector = "ShopWare/";
        DalrevoIdentifier roNumber = DalrevoIdentifier.FromNumber(ro.Number, true); // Display as US-English format, e.g. "12,300".
        string? statusDescription = ro.Status.FmtInv();

        string? cusFirst = cus?.FirstName;
        string? cusLast = cus?.LastName;

        string? vehMake = veh?.Make;
        string? vehModel = veh?.Model;
        // A vehicle year that is missing or not an integer becomes null.
        int? vehYear = Parse.NullableInt32Inv(veh?.Year);

        int? odo = ro.Odometer;

        var phones = GetPhonesList(cus?.Phones).ToList();

        // The creation time is passed as dateCreated; cached results are ordered newest first by
        // MaxDate, the latest of the order's dates.
        DateTime? dateIn = ro.CreatedAt;
        // DueOutAt is passed as the due date and DueInAt as the appointment date.
        DateTime? dueOut = ro.DueOutAt;
        DateTime? dueIn = ro.DueInAt;
        DateTime? closedAt = ro.ClosedAt;

        // The paid date is the earliest payment's CreatedAt; with no payments, or a null list, it
        // stays null.
        DateTime? paidAt = ro.Payments?.Count > 0 ? ro.Payments.Select(p => p.CreatedAt).Min() : null;

        // Promised date, actual hours and actual mileage stay null; none of them is read from the
        // ShopWare order.
        DateTime? promisedAt = null;

        // Adds every labor's hours across all services; for example labors of 1.5, 2.0 and null
        // give 3.5, and an order with no labors gives null.
        decimal? hrsFlat = SumOpt(ro.Services.SelectMany(svc => svc.Labors).Select(lab => lab.Hours)); // Naive
        decimal? hrsActual = null;
        decimal? mileageActual = null;


        var roCustomerId = DalrevoIdentifier.FromNumber(ro.CustomerId, false);
        var roCustLast = cusLast;
        var roCustFirst = cusFirst;
        var roCustEmail = cus?.Email;
        string? roCustSalutation = null;
        DateTime? roCustBirthday = null;

        var roVehId = DalrevoIdentifier.FromNumber(ro.VehicleId, false);
        string? roVehMake = vehMake;
        string? roVehModel = vehModel;
        int? roVehYear = vehYear;
        string? roVehPlate = veh?.Plate;
        string? roVehVin = veh?.Vin;

        var record = new RepairOrder(
            primaryKey: id,
            primaryKeyPrefix: idConnector,
            repairOrderNumber: roNumber,
            status: statusDescription,
            customerId: roCustomerId,
            customerFirstName: roCustFirst,
            customerLastName: roCustLast,
            vehicleId: roVehId,
            vehicleMake: roVehMake,
            vehicleModel: roVehModel,
            vehicleYear: roVehYear,
            vehicleMileage: odo,
            customerPhones: phones,
            dateCreated: dateIn,
            dateDue: dueOut,
            dateAppointment: dueIn,
            dateFinished: closedAt,
            datePaid: paidAt,
            datePromised: promisedAt,
            timeBilledHours: hrsFlat,
            timeActualHours: hrsActual,
            customerEmail: roCustEmail,
            customerBusiness: null,
            vehiclePlate: roVehPlate,
            vehicleVin: roVehVin
        );

        return record;
    }

    /// <summary>
    /// Converts ShopWare phones, dropping entries that are null or have blank numbers; it returns
    /// an empty list when none remain.
    /// </summary>
    private static IReadOnlyList<PhoneNumber> GetPhonesList(IReadOnlyList<PhoneDto>? phones)
    {
        if (phones is null || phones.Count is 0 || phones.All(p => string.IsNullOrWhiteSpace(p.Number)))
        {
            return Array.Empty<PhoneNumber>();
        }

        // Returns null for a null entry or a blank number so the caller can filter it out.
        static PhoneNumber? ToPhoneDto(PhoneDto phoneDto)
        {
            if (phoneDto is null || string.IsNullOrWhiteSpace(phoneDto.Number)) return null;

            string? label = phoneDto.Label;
            // A blank label on the preferred phone becomes "Preferred", so the user can still tell
            // which number is preferred.
            if (string.IsNullOrWhiteSpace(label) && phoneDto.Preferred is true)
                label = "Preferred";

            var phone = new PhoneNumber(
                kind: label,
                isSms: null,
                number: phoneDto.Number,
                extension: null
            );

            return phone;
        }

        IReadOnlyList<PhoneNumber> records = phones
            .Select(ToPhoneDto)
            .Where(p => p is not null)
            .Select(p => p!)
            .ToList();

        return records;
    }

    /// <summary>
    /// Sums the collection, returning null if the collection is null or empty (does not return zero in those cases).
    /// </summary>
    /// <param name="values"></param>
    /// <returns></returns>
    private static decimal? SumOpt(IEnumerable<decimal?> values)
    {
        // Counts items separately from adding non-null values, so a sequence of only null values
        // returns zero, not null.
        decimal total = default;
        int nItems = 0;

        foreach (decimal? val in values)
        {
            ++nItems;
            if (val is not null)
            {
                total += val.Value;
            }
        }

        return nItems == 0 ? null : total;
    }

    /// <summary>
    /// Default configuration for this data source; the parameter tuples give each connection-string
    /// key, whether it is required, and its type, matching the keys CreateClient reads.
    /// </summary>
    internal static DataSourceDefaultConfig PrototypeConfig { get; } = new(
        targetSystem: TargetSystem.ShopWare,
        discoveryWasSuccessful: false,
        null,
        null,
        600,
        webServiceParameters: new[] {
            ("partnerId", true, typeof(string)),
            ("secret", true, typeof(string)),
            ("sandbox", false, typeof(bool)),
            ("tenantId", false, typeof(int)),
        }
    );

    public void Dispose()
    {
        // Only the per-instance metrics are disposed; aggregateMetrics comes from
        // AggregateApiMetrics.GetOrCreateAggregate and is not disposed here.
        this.apiMetrics?.Dispose();
    }
}
