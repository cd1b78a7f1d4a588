/*
 * Adapts the ShopMonkey web service to the application's data-source interfaces, exposing shops,
 * repair-order statuses with counts, and repair-order lists. The constructor parses the connection
 * string into credentials and a base URI and builds the one ShopMonkeyClient that every call goes
 * through. A caller lists shops, sets CurrentShopId, and then asks for status values. Each
 * returned status carries a workflow status id and a date window, which GetRepairOrdersAsync turns
 * back into a query. Customers and vehicles referenced by repair orders are fetched separately and
 * kept in one-hour caches shared by all calls on the instance.
 */
using VelsaVel.Config;
using VelsaVel.Data.WebServices.ShopMonkey.Dtos;
using VelsaVel.Data.WebServices.ShopMonkey.Types;
using VelsaVel.Model;
using Sfcd.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data.WebServices.ShopMonkey
{
  public sealed class ShopMonkeyDataSource : IDataSource, IRepairOrdersDataSource, IMultipleShopDataSource, IDisposable
  {
    private readonly ShopMonkeyClientConfiguration configuration;
    private readonly ShopMonkeyClient client;

    /// <summary>
    /// Per-instance and aggregate metrics are created only when metrics are enabled in the
    /// constructor; otherwise both stay null and null is passed to the client.
    /// </summary>
    private readonly WebServiceApiMetrics apiMetrics;
    private readonly WebServiceApiMetrics aggregateMetrics;

    /// <summary>
    /// Default work-order list names, set once in the static constructor and folded into the
    /// prototype configuration.
    /// </summary>
    private static readonly IReadOnlyList<string> _defaultSelectedWorkOrderLists;

    public string Name
    {
      get { return "ShopMonkey"; }
    }

    public string WindowTitleName
    {
      get { return "ShopMonkey"; }
    }

    public DatabaseType DatabaseType
    {
      get { return DatabaseType.WebService; }
    }

    public TargetSystem TargetSystem
    {
      get { return TargetSystem.ShopMonkey; }
    }


    /// <summary>
    /// Both facet properties return the instance itself, because the class implements those
    /// interfaces directly.
    /// </summary>
    public IRepairOrdersDataSource RepairOrders
    {
      get { return this; }
    }

    public IMultipleShopDataSource Shops
    {
      get { return this; }
    }

    public string ConnectionString { get; }

    /// <summary>
    /// Caches the lookup task rather than its result, so concurrent requests for the same customer
    /// share one web call. The timestamp records when the task was started and drives the one-hour
    /// expiry.
    /// </summary>
    private readonly Dictionary<SMCustomerId, (Task<SMCustomer> Task, DateTime Timestamp)> cachedCustomers
     = new Dictionary<SMCustomerId, (Task<SMCustomer>, DateTime)>();

    /// <summary>
    /// Same scheme as the customer cache, but the tuple fields are unnamed, so the getter reads
    /// Item1 for the task and Item2 for the timestamp.
    /// </summary>
    private readonly Dictionary<SMVehicleId, (Task<SMVehicle>, DateTime)> cachedVehicles
      = new Dictionary<SMVehicleId, (Task<SMVehicle>, DateTime)>();

    public ShopMonkeyDataSource(IHttpClientFactory hcf, string connectionString, bool enableApiMetrics = false, string instanceIdentifier = null)
    {
      this.ConnectionString = connectionString ?? throw new ArgumentNullException(nameof(connectionString));

      ShopMonkeyClientConfiguration parsedConfiguration;
      string error;
      // A parse failure surfaces the parser's error text as a UserReadableException, so a bad
      // connection string fails at construction rather than on first use.
      if (ShopMonkeyClientConfiguration.TryParseConfiguration(connectionString, out parsedConfiguration, out error))
      {
        configuration = parsedConfiguration;
        if (enableApiMetrics && this.apiMetrics == null)
        {
          this.apiMetrics = new WebServiceApiMetrics("ShopMonkey", instanceIdentifier, true, 1);
          this.aggregateMetrics = AggregateApiMetrics.GetOrCreateAggregate("ShopMonkey");
        }
        // A BaseUri missing from the connection string falls back to the production service URI.
        this.client = new ShopMonkeyClient(hcf, parsedConfiguration.BaseUri ?? ShopMonkeyUris.ProductionServiceUri, parsedConfiguration.Email, parsedConfiguration.Password, this.apiMetrics, this.aggregateMetrics);
      }
      else
      {
        throw new UserReadableException(error);
      }
    }

    private ShopMonkeyClient RequireClient()
    {
      if (client == null)
      {
        throw new UserReadableException("Invalid or missing ShopMonkey connection settings.");
      }
      return client;
    }

    /// <summary>
    /// Requires a chosen shop; its identifier text is reused as the ShopMonkey location id for
    /// every query scoped to that shop.
    /// </summary>
    private ShopMonkeyClient RequireClientWithLocationId(out SMLocationId locationId)
    {
      if (CurrentShopId == null || CurrentShopId.IsEmpty)
      {
        throw new ShopRequiredUserReadableException();
      }
      locationId = new SMLocationId(CurrentShopId.Text);

      return RequireClient();
    }

    /// <summary>
    /// Must be set before status or repair-order calls; a null or empty value makes them throw
    /// ShopRequiredUserReadableException.
    /// </summary>
    public DalrevoIdentifier CurrentShopId { get; set; }

    public async Task<IReadOnlyList<Shop>> GetShopsAsync(CancellationToken cancellationToken)
    {
      var locations = await RequireClient().GetCurrentUserLocationsAsync(true, cancellationToken).ConfigureAwait(false);
      // Each location returned by the client is mapped to a Shop through ShopMonkeyDtoMapping.
      return locations.Select(ShopMonkeyDtoMapping.ToShop).ToList();
    }

    IDataSourceSignalRHttpRequestOptions IDataSource.SignalRHttpRequestOptions
    {
      get { return null; }
    }

    internal static DataSourceDefaultConfig PrototypeConfig { get; }

    static ShopMonkeyDataSource()
    {
      _defaultSelectedWorkOrderLists = new string[]
      {
        "Waiting for Bay",
        "Appointments",
        "Inshop",
        "Wating for Approval",
        "Parts On Order",
        "Work Orders",
      };

      int index = 23;
      bool resetDefaults = false;

      // The list names are joined with ';' into one string, which is the form the prototype
      // configuration stores.
      string selectedWorkOrderLists = _defaultSelectedWorkOrderLists.StringJoin(';');

      // Connection-string properties specific to this source: Email and Password are flagged as
      // encrypted, while BaseUri is stored plain.
      var dataSourceSpecificDefaultOptions = new (string PropertyName, bool Encrypted, Type ValueType)[]
      {
        (nameof(ShopMonkeyClientConfiguration.Email), true, typeof(string)),
        (nameof(ShopMonkeyClientConfiguration.Password), true, typeof(string)),
        (nameof(ShopMonkeyClientConfiguration.BaseUri), false, typeof(string)),
      };

      // Positional constructor call; apart from the target system, the reset flag, the selected
      // work-order lists and the specific options, every argument takes its default.
      PrototypeConfig = new DataSourceDefaultConfig(
        (TargetSystem)index,
        resetDefaults,
        default,
        default,
        default,
        default,
        default,
        default,
        default,
        default,

        selectedWorkOrderLists,
        default,
        default,

        default,
        default,
        default,
        default,
        default,
        default,
        default,
        default,
        default,
        default,
        default,
        default,
        default,
        default,
        default,
        default,
        default,
        default,
        default,
        default,
        default,
        default,
        default,

        dataSourceSpecificDefaultOptions
      );
    }


    /// <summary>
    /// Checks connectivity by listing locations and then fetching repair orders for the first one
    /// with no filter parameters. The orders themselves are not inspected; only that both calls
    /// complete.
    /// </summary>
    public async Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken)
    {
      var client = RequireClient();
      try
      {
        var shops = await client.GetCurrentUserLocationsAsync(false, cancellationToken).ConfigureAwait(false);
        if (shops.Count == 0)
        {
          return new DatabaseTestResult("There are no shops in the ShopMonkey account.");
        }

        var shop = shops[0];
        var repairOrders = await client.GetRepairOrdersAsync(shop.LocationId, null, cancellationToken).ConfigureAwait(false);
        return DatabaseTestResult.Success;
      }
      catch (InvalidOperationException e)
      {
        // Unexpected responses, user-readable errors and cancellations or timeouts become failed
        // test results instead of propagating to the caller.
        return new DatabaseTestResult("The ShopMonkey web-service responded unexpectedly.", e);
      }
      catch (UserReadableException e)
      {
        return new DatabaseTestResult(e);
      }
      catch (OperationCanceledException e)
      {
        return new DatabaseTestResult("Operation cancelled or timed-out.", e);
      }
      catch (Exception e) when (e is ArgumentException || e is InvalidOperationException)
      {
        return new DatabaseTestResult("Exception while testing connection.", e);
      }
    }

    private Task<SMCustomer> GetCustomerAsync(ShopMonkeyClient client, SMCustomerId customerId, CancellationToken cancellationToken)
    {
      // The lock is held only while looking up the entry and starting the request, not while the
      // request runs.
      lock (cachedCustomers)
      {
        if (cachedCustomers.TryGetValue(customerId, out var v))
        {
          // Entries younger than an hour are reused. For example, an entry stored 59 minutes ago
          // returns its task, while one stored 61 minutes ago triggers a new request whose task
          // replaces the entry.
          if (v.Timestamp > DateTime.UtcNow.AddHours(-1))
          {
            return v.Task;
          }
        }
        var task = client.GetCustomerAsync((string)customerId, cancellationToken);
        cachedCustomers[customerId] = (task, DateTime.UtcNow);
        return task;
      }
    }

    private async Task<IReadOnlyList<SMCustomer>> GetCustomersAsync(ShopMonkeyClient client, IReadOnlyCollection<SMCustomerId> customerIds, CancellationToken cancellationToken)
    {
      // An empty id set returns at once without touching the cache.
      if (customerIds.Count == 0) return Array.Empty<SMCustomer>();

      var tasks = new List<Task<SMCustomer>>(customerIds.Count);
      foreach (var customerId in customerIds)
      {
        var task = GetCustomerAsync(client, customerId, cancellationToken);
        tasks.Add(task);
      }

      // All lookups run concurrently; null results are dropped, so the list can be shorter than
      // the id set.
      return (await Task.WhenAll(tasks).ConfigureAwait(false)).Where(c => c != null).ToList();
    }

    private Task<SMVehicle> GetVehicleAsync(ShopMonkeyClient client, SMVehicleId vehicleId, CancellationToken cancellationToken)
    {
      lock (cachedVehicles)
      {
        if (cachedVehicles.TryGetValue(vehicleId, out var v))
        {
          // Same one-hour rule as customers, with Item2 holding the timestamp and Item1 the task.
          if (v.Item2 > DateTime.UtcNow.AddHours(-1))
          {
            return v.Item1;
          }
        }
        var task = client.GetVehicleAsync(vehicleId, cancellationToken);
        cachedVehicles[vehicleId] = (task, DateTime.UtcNow);
        return task;
      }
    }

    private async Task<IReadOnlyList<SMVehicle>> GetVehiclesAsync(ShopMonkeyClient client, IReadOnlyCollection<SMVehicleId> vehicleIds, CancellationToken cancellationToken)
    {
      if (vehicleIds.Count == 0) return Array.Empty<SMVehicle>();

      var tasks = new List<Task<SMVehicle>>(vehicleIds.Count);
      foreach (var vehicleId in vehicleIds)
      {
        var task = GetVehicleAsync(client, vehicleId, cancellationToken);
        tasks.Add(task);
      }

      // Null vehicles are dropped, just as null customers are.
      return (await Task.WhenAll(tasks).ConfigureAwait(false)).Where(v => v != null).ToList();
    }

    /// <summary>
    /// Produces one status per workflow status. Each status counts the repair orders in that status
    /// over a window from 30 days before now to one day after now.
    /// </summary>
    public async Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync(CancellationToken cancellationToken)
    {
      StopwatchLog log = new StopwatchLog($"Started...");
      var client = RequireClientWithLocationId(out var locationId);

      DateTimeOffset now = DateTimeOffset.UtcNow; 
      var past30Start = now.AddDays(-30);     
      var past30End = now.AddDays(1);

      var workflowStatuses = await client.GetWorkflowStatusesAsync(cancellationToken).ConfigureAwait(false);
      var tasks = new List<Task<ShopMonkeyRepairOrderStatus>>();
      log.Add($"Creating Tasks");
      foreach (var status in workflowStatuses.Data)
      {
        // The count queries start together and are awaited as one batch below, so total time
        // follows the slowest query rather than the sum of all of them.
        tasks.Add(GetStatusCountFromParametersAsync(client, locationId, status, past30Start, past30End, cancellationToken));
      }
      log.Add($"Created Tasks");
      var result = await Task.WhenAll(tasks).ConfigureAwait(false);
      log.Add($"Awaited Tasks");
      return result;
    }

    private async Task<ShopMonkeyRepairOrderStatus> GetStatusCountFromParametersAsync(
      ShopMonkeyClient client,
      SMLocationId locationId, 
      WorkflowStatus status, 
      DateTimeOffset from, 
      DateTimeOffset to, 
      CancellationToken cancellationToken)
    {
       // Limit 1 keeps the response small, since only TotalCount from the result is used.
       RepairOrderListParameters sMQueryDto = new RepairOrderListParameters
        {
          EndDate = to,
          StartDate = from,
          LocationId = locationId,
          Limit = 1
        };
       sMQueryDto.Status.Add(status.WorkflowStatusId);

      var result = await client.GetRepairOrdersAsync(locationId, sMQueryDto, cancellationToken).ConfigureAwait(false);

      // The third argument is true only for the workflow status at position 0; the stored window
      // lets a later listing reuse the same date range.
      return new ShopMonkeyRepairOrderStatus(
        status.WorkflowStatusId, 
        status.Name, 
        status.Position == 0,
        from,
        to,
        (int)result.TotalCount);
    }

    public IReadOnlyList<RepairOrder> GetCachedRepairOrders(RepairOrderStatus status)
    {
      return null;
    }

    /// <summary>
    /// Rebuilds the query from the status's own workflow id and window, so a listing covers the
    /// same status and dates that produced its count.
    /// </summary>
    private static RepairOrderListParameters GetParameters(SMLocationId locationId, ShopMonkeyRepairOrderStatus smStatus)
    {
      return GetParameters(locationId, smStatus.WorkflowStatusId, smStatus.DateFrom, smStatus.DateTo);
    }

    private static RepairOrderListParameters GetParameters(SMLocationId locationId, SMWorkflowStatusId statusId, DateTimeOffset? from, DateTimeOffset? to)
    {
      var parameters = new RepairOrderListParameters();

      parameters.LocationId = locationId;
      parameters.Status.Add(statusId);
      // A null bound leaves that side of the date range open.
      if (from != null)
      {
        parameters.StartDate = from;
      }
      if (to != null)
      {
        parameters.EndDate = to;
      }
      // Asks for the newest orders first, at most 100 per request. The counting query sets no
      // sort.
      parameters.SortDirection = OrderByDir.Desc;
      parameters.Sort = RepairOrderOrderBy.CreatedDate;
      parameters.Limit = 100;
      return parameters;
    }

    /// <summary>
    /// Accepts only statuses built by GetStatusValuesAsync. A null status throws
    /// ArgumentNullException, and any other subtype throws ArgumentException.
    /// </summary>
    public async Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync(RepairOrderStatus status, CancellationToken cancellationToken = default(CancellationToken))
    {
      if (status is ShopMonkeyRepairOrderStatus shopMonkeyRepairOrderStatus)
      {
        return await GetRepairOrdersAsync(shopMonkeyRepairOrderStatus, cancellationToken).ConfigureAwait(false);
      }
      else if (status is null)
      {
        throw new ArgumentNullException(nameof(status));
      }
      else
      {
        throw new ArgumentException($"Value must be of type {nameof(ShopMonkeyRepairOrderStatus)}.", nameof(status));
      }
    }

    public async Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync(ShopMonkeyRepairOrderStatus ShopMonkeyStatus, CancellationToken cancellationToken = default(CancellationToken))
    {
      if (ShopMonkeyStatus is null)
      {
        throw new ArgumentNullException(nameof(ShopMonkeyStatus));
      }
      var client = RequireClientWithLocationId(out var locationId);

      var parameters = GetParameters(locationId, ShopMonkeyStatus);
      var repairOrders = await client.GetRepairOrdersAsync(locationId, parameters, cancellationToken).ConfigureAwait(false);

      // Distinct ids are taken from embedded customer and vehicle objects. Both fetches are
      // started before either is awaited, so they run concurrently.
      var customerTasks = GetCustomersAsync(client, repairOrders.Data.Where(ro => ro.Customer is object && ro.Customer.CustomerId is object).Select(ro => ro.Customer.CustomerId.Value).Distinct().ToList(), cancellationToken);

      var vehicleTasks = GetVehiclesAsync(client, repairOrders.Data.Where(ro => ro.Vehicle is object && ro.Vehicle.VehicleId is object).Select(ro => ro.Vehicle.VehicleId.Value).Distinct().ToList(), cancellationToken);

      var customers = await customerTasks.ConfigureAwait(false);
      var vehicles = await vehicleTasks.ConfigureAwait(false);

      // Keyed by id so each order below can find its customer and vehicle with a dictionary
      // lookup.
      var customersById = customers.ToDictionary(c => c.CustomerId);
      var vehiclesById = vehicles.ToDictionary(v => v.VehicleId);

      var result = new List<RepairOrder>();
      foreach (var repairOrder in repairOrders.Data)
      {
        SMCustomer smCustomer = null;
        SMVehicle smVehicle = null;
        // Prefers the id on the embedded object and falls back to the order's own field. When
        // nothing matches, the order is still mapped, with a null customer or vehicle.
        var customerId = repairOrder.Customer?.CustomerId ?? repairOrder.CustomerId;
        if (customerId is SMCustomerId foundCustomerId && customersById.TryGetValue(foundCustomerId, out var c1))
        {
          smCustomer = c1;
        }

        var vehicleId = repairOrder.Vehicle?.VehicleId ?? repairOrder.VehicleId;
        if (vehicleId is SMVehicleId foundVehicleId && vehiclesById.TryGetValue(foundVehicleId, out var v1))
        {
          smVehicle = v1;
        }

        var ro = ShopMonkeyDtoMapping.ToRepairOrder(repairOrder, smCustomer, smVehicle);
        result.Add(ro);
      }
      return result;
    }

    public void Dispose()
    {
      // Only the per-instance metrics are disposed; the aggregate obtained from
      // GetOrCreateAggregate and the client are left untouched.
      this.apiMetrics?.Dispose();
    }
  }


}
