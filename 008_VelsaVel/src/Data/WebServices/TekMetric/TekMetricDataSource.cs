/*
 * Serves a TekMetric account as a data source: it parses the connection string into a client when
 * constructed, lists shops, and loads repair orders for the shop chosen through CurrentShopId.
 * GetStatusValuesAsync sends one request per status value over a fixed window.
 * GetRepairOrdersAsync later rebuilds the query parameters from such a status. Customers and
 * vehicles named by those orders are fetched concurrently through per-id task caches that live for
 * an hour and are shared by every call on the instance. CurrentShopId must be set before any
 * shop-scoped call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using VelsaVel.Config;
using VelsaVel.Data.WebServices.TekMetric.Dtos;
using VelsaVel.Model;

using Meldanor.Utility;

using Shop = VelsaVel.Model.Shop;
using RepairOrder = VelsaVel.Model.RepairOrder;
using Customer = VelsaVel.Data.WebServices.TekMetric.Dtos.Customer;
using Vehicle = VelsaVel.Data.WebServices.TekMetric.Dtos.Vehicle;

namespace VelsaVel.Data.WebServices.TekMetric
{
	public sealed class TekMetricDataSource
		: IDataSource, IRepairOrdersDataSource, IMultipleShopDataSource, IDisposable
	{
		private readonly TekMetricClientConfiguration configuration;
		private readonly TekMetricClient? client;

		/// <summary>
		/// Both stay null unless metrics are enabled in the constructor; apiMetrics belongs to this
		/// instance and is disposed in Dispose, while aggregateMetrics comes from
		/// GetOrCreateAggregate under the name TekMetric.
		/// </summary>
		private readonly WebServiceApiMetrics? apiMetrics;
		private readonly WebServiceApiMetrics? aggregateMetrics;

		public string Name => "TekMetric";
		public string WindowTitleName => "TekMetric";
		public DatabaseType DatabaseType => DatabaseType.WebService;
		public TargetSystem TargetSystem => TargetSystem.TekMetric;

		public IRepairOrdersDataSource? RepairOrders => this;
		public IMultipleShopDataSource? Shops => this;

		public string? ConnectionString { get; }

		public TekMetricDataSource(IHttpClientFactory hcf, string? connectionString, bool enableApiMetrics = false, string? instanceIdentifier = null)
		{
			if (hcf is null) throw new ArgumentNullException(nameof(hcf));

			// Null is rejected here, but an empty string goes on to TryParseConfiguration and
			// fails there with a readable message.
			ConnectionString = connectionString ?? throw new ArgumentNullException(nameof(connectionString));

			if (TekMetricClientConfiguration.TryParseConfiguration(connectionString, out var config, out string? errorMessage))
			{
				this.configuration = config;

				if (enableApiMetrics && this.apiMetrics is null)
				{
					this.apiMetrics = new("TekMetric", instanceIdentifier);
					this.aggregateMetrics = AggregateApiMetrics.GetOrCreateAggregate("TekMetric");
				}

				client = new TekMetricClient(hcf, config, this.apiMetrics, this.aggregateMetrics);
			}
			else
			{
				// A connection string that cannot be parsed fails construction, carrying the
				// parser's message that lists the bad parameters.
				throw new UserReadableException(errorMessage);
			}
		}

		private TekMetricClient EnsureClient()
		{
			if (client is null)
				throw new UserReadableException("Invalid or missing TekMetric connection settings.");
			return client;
		}

		/// <summary>
		/// Throws ShopRequiredUserReadableException when no shop is selected, when the identifier
		/// is empty, or when it has no numeric part; that number becomes the shopId sent to the
		/// API.
		/// </summary>
		private TekMetricClient EnsureClientAndShop(out int shopId)
		{
			if (CurrentShopId is null || CurrentShopId.IsEmpty || !CurrentShopId.Number.HasValue)
				throw new ShopRequiredUserReadableException();
			shopId = CurrentShopId.Number.Value;
			return EnsureClient();
		}

		public DalrevoIdentifier? CurrentShopId { get; set; }

		public async Task<IReadOnlyList<Shop>> GetShopsAsync(CancellationToken cancellationToken)
		{
			var client = EnsureClient();
			var tmShops = await client.GetShopsAsync(cancellationToken).ConfigureAwait(false);
			// Each shop DTO is mapped to the model shop in the order the client returned them.
			var shops = tmShops.Select(TekMetricDtoMapping.ToShop).ToList();
			return shops;
		}

		IDataSourceSignalRHttpRequestOptions? IDataSource.SignalRHttpRequestOptions => null;

		/// <summary>
		/// Lists the three connection-string parameters: clientId and clientSecret are required and
		/// endpoint is optional, matching the first key spellings TryParseConfiguration reads.
		/// </summary>
		internal static DataSourceDefaultConfig PrototypeConfig { get; } = new
		(
			TargetSystem.TekMetric,
			false,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			new (string Name, bool Required, Type Type)[]
			{
				(Name: "clientId",     Required: true,  Type: typeof(string)),
				(Name: "clientSecret", Required: true,  Type: typeof(string)),
				(Name: "endpoint",     Required: false, Type: typeof(string)),
			}
		);

		/// <summary>
		/// Every value of RepairOrderStatusValue, computed once; GetStatusValuesAsync sends one
		/// request per entry.
		/// </summary>
		private static readonly RepairOrderStatusValue[] _statusValues = Enum.GetValues(typeof(RepairOrderStatusValue)).CastTo<RepairOrderStatusValue[]>();

		/// <summary>
		/// Probes the account by listing shops and then asking for repair orders of the first shop
		/// with no filter parameters, so it does not need CurrentShopId. Only the caught exception
		/// kinds become failed results; any other exception propagates.
		/// </summary>
		public async Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken)
		{
			var client = EnsureClient();

			try
			{
				var shops = await client.GetShopsAsync(cancellationToken).ConfigureAwait(false);
				if (shops.Count == 0)
					return new DatabaseTestResult("There are no shops in the TekMetric account.");
				var firstShop = shops[0];

				await client.GetRepairOrdersAsync(firstShop.ShopId, null, cancellationToken).ConfigureAwait(false);

				return DatabaseTestResult.Success;
			}
			catch (UserReadableException ex)
			{
				return new DatabaseTestResult(ex);
			}
			catch (OperationCanceledException ex)
			{
				return new DatabaseTestResult("Operation cancelled or timed-out.", ex);
			}
			catch (Exception e) when (e is ArgumentException or InvalidOperationException)
			{
				return new DatabaseTestResult("Exception while testing connection.", e);
			}
		}

		/// <summary>
		/// Caches the task rather than its result, so concurrent lookups of one id share a single
		/// request made with the first caller's token. Entries are never removed; a stale one is
		/// replaced on its next lookup. A faulted or cancelled task stays cached until it is an
		/// hour old.
		/// </summary>
		private readonly Dictionary<int, (Task<Customer?> Task, DateTime TimeStamp)> cachedCustomers = new();
		private Task<Customer?> GetCustomerAsync(TekMetricClient client, int customerId, CancellationToken cancellationToken)
		{
			lock (cachedCustomers)
			{
				if (cachedCustomers.TryGetValue(customerId, out var cached))
				{
					// An entry stored 50 minutes ago is newer than UtcNow minus one hour and is
					// reused; one stored 70 minutes ago fails the test and a new fetch replaces
					// it.
					if (cached.TimeStamp > DateTime.UtcNow.AddHours(-1))
						return cached.Task;
				}

				var task = client.GetCustomerAsync(customerId, cancellationToken);
				cachedCustomers[customerId] = (task, DateTime.UtcNow);
				return task;
			}
		}

		private async Task<IReadOnlyList<Customer>> GetCustomersAsync(TekMetricClient client, IReadOnlyCollection<int> customerIds, CancellationToken cancellationToken)
		{
			// Empty input returns without touching the cache, and null customers from the client
			// are dropped, so the result can be shorter than customerIds.
			if (customerIds.Count == 0) return Array.Empty<Customer>();
			var tasks = new List<Task<Customer?>>(customerIds.Count);
			foreach (var customerId in customerIds)
			{
				var task = GetCustomerAsync(client, customerId, cancellationToken);
				tasks.Add(task);
			}
			var customers = (await Task.WhenAll(tasks).ConfigureAwait(false))
				.Where(c => c is not null)
				.ToList();
			return customers!;
		}


		/// <summary>
		/// Same one-hour task cache as cachedCustomers, keyed by vehicle id and guarded by its own
		/// lock.
		/// </summary>
		private readonly Dictionary<int, (Task<Vehicle?> Task, DateTime TimeStamp)> cachedVehicles = new();
		private Task<Vehicle?> GetVehicleAsync(TekMetricClient client, int vehicleId, CancellationToken cancellationToken)
		{
			lock (cachedVehicles)
			{
				if (cachedVehicles.TryGetValue(vehicleId, out var cached))
				{
					if (cached.TimeStamp > DateTime.UtcNow.AddHours(-1))
						return cached.Task;
				}

				var task = client.GetVehicleAsync(vehicleId, cancellationToken);
				cachedVehicles[vehicleId] = (task, DateTime.UtcNow);
				return task;
			}
		}

		private async Task<IReadOnlyList<Vehicle>> GetVehiclesAsync(TekMetricClient client, IReadOnlyCollection<int> vehicleIds, CancellationToken cancellationToken)
		{
			// Same as GetCustomersAsync: empty input returns at once and null vehicles are dropped
			// from the result.
			if (vehicleIds.Count == 0) return Array.Empty<Vehicle>();
			var tasks = new List<Task<Vehicle?>>(vehicleIds.Count);
			foreach (var vehicleId in vehicleIds)
			{
				var task = GetVehicleAsync(client, vehicleId, cancellationToken);
				tasks.Add(task);
			}
			var r = (await Task.WhenAll(tasks).ConfigureAwait(false))
				.Where(v => v is not null)
				.ToList();
			return r!;
		}

		public async Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync(CancellationToken cancellationToken)
		{
			var log = new StopwatchLog("Started...");
			var client = EnsureClientAndShop(out int shopId);

			// The window runs from 30 days back to one day ahead, both in UTC, and is the same for
			// every status.
			var dateFrom = DateTimeOffset.UtcNow.AddDays(-30);
			var dateTo = DateTimeOffset.UtcNow.AddDays(1);
			var statusTasks = new List<Task<TekMetricRepairOrderStatus>>();
			log.Add("Creating Tasks");
			foreach (var status in _statusValues)
			{
				var parameters = GetParameters(shopId, status, dateFrom, dateTo);
				// Sorting is cleared and PageSize is set to 1, so each request returns at most one
				// order; the mapping receives the whole response together with the window and the
				// elapsed time.
				parameters.SortDirection = null;
				parameters.Sort = null;
				parameters.PageSize = 1;
				statusTasks.Add(GetStatusCountFromParametersAsync(client, shopId, parameters, cancellationToken));
			}
			log.Add("Created Tasks");
			// All status requests run concurrently, and the results keep the order of
			// _statusValues.
			var result = await Task.WhenAll(statusTasks).ConfigureAwait(false);
			log.Add("Awaited Tasks");

			return result;
		}

		private async Task<TekMetricRepairOrderStatus> GetStatusCountFromParametersAsync(TekMetricClient client, int shopId, RepairOrderListParameters p, CancellationToken cancellationToken)
		{
			var sw = Stopwatch.StartNew();
			var tmRepairOrders = await client.GetRepairOrdersAsync(shopId, p, cancellationToken).ConfigureAwait(false);

			// Single() holds because GetParameters always adds exactly one status.
			return TekMetricDtoMapping.ToRepairOrderStatus(p.Status.Single(), p.StartDate, p.EndDate, tmRepairOrders, sw.Elapsed);
		}

		/// <summary>
		/// No repair orders are kept locally, so this always returns null.
		/// </summary>
		public IReadOnlyList<RepairOrder>? GetCachedRepairOrders(RepairOrderStatus status) => null;

		private static RepairOrderListParameters GetParameters(int shopId, TekMetricRepairOrderStatus tmStatus)
		{
			// Rebuilds the query from a status produced earlier, including its date window, with
			// the default sort and page size.
			return GetParameters(shopId, tmStatus.TekMetricStatus, tmStatus.DateFrom, tmStatus.DateTo);
		}

		private static RepairOrderListParameters GetParameters(int shopId, RepairOrderStatusValue status, DateTimeOffset? from, DateTimeOffset? to)
		{
			var p = new RepairOrderListParameters()
			{
				ShopId = shopId,
			};

			p.Status.Add(status);

			if (from.HasValue)
				p.StartDate = from.Value;
			if (to.HasValue)
				p.EndDate = to.Value;

			// Newest orders first by creation date, with up to 100 per page.
			p.SortDirection = OrderByDir.Desc;
			p.Sort = RepairOrderOrderBy.CreatedDate;
			p.PageSize = 100;

			return p;
		}

		public async Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync(RepairOrderStatus status, CancellationToken cancellationToken = default)
		{
			// Null fails the type test and is then reported as ArgumentNullException; any other
			// status type gets ArgumentException.
			if (status is TekMetricRepairOrderStatus tms)
				return await GetRepairOrdersAsync(tms, cancellationToken).ConfigureAwait(false);

			if (status is null) throw new ArgumentNullException(nameof(status));
			throw new ArgumentException($"Value must be of type {nameof(TekMetricRepairOrderStatus)}.", nameof(status));
		}

		public async Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync(TekMetricRepairOrderStatus tekMetricStatus, CancellationToken cancellationToken = default)
		{
			if (tekMetricStatus is null) throw new ArgumentNullException(nameof(tekMetricStatus));
			var client = EnsureClientAndShop(out int shopId);
			var p = GetParameters(shopId, tekMetricStatus);

			// Get the Repair Orders
			var tmRepairOrders = await client.GetRepairOrdersAsync(shopId, p, cancellationToken).ConfigureAwait(false);

			// Get the Customer/Vehicle Ids
			var customerIds = tmRepairOrders.Content.Select(ro => ro.CustomerId).Distinct().ToList();
			// Ids are de-duplicated so each customer or vehicle is requested at most once per
			// call, and the caches also share requests across calls.
			var vehicleIds = tmRepairOrders.Content.Select(ro => ro.VehicleId).Distinct().ToList();

			// Start retrieving the Customer and Vehicle info
			var customerTasks = GetCustomersAsync(client, customerIds, cancellationToken);
			// Both lookups start before either is awaited, so customer and vehicle requests
			// overlap.
			var vehicleTasks = GetVehiclesAsync(client, vehicleIds, cancellationToken);

			// Get the results
			var customers = await customerTasks.ConfigureAwait(false);
			var vehicles = await vehicleTasks.ConfigureAwait(false);

			// Build dictionaries for quicker data lookups
			var customersById = customers.ToDictionary(c => c.CustomerId);
			// Ids whose fetch returned null are absent from these maps.
			var vehiclesById = vehicles.ToDictionary(v => v.VehicleId);

			var result = new List<RepairOrder>();
			foreach (var tmRepairOrder in tmRepairOrders.Content)
			{
				// An order whose customer or vehicle was not found is still mapped, with null for
				// that part.
				customersById.TryGetValue(tmRepairOrder.CustomerId, out var customer);
				vehiclesById.TryGetValue(tmRepairOrder.VehicleId, out var vehicle);

				var repairOrder = TekMetricDtoMapping.ToRepairOrder(tmRepairOrder, customer, vehicle);
				result.Add(repairOrder);
			}

			return result;
		}

		/// <summary>
		/// Only the per-instance metrics are disposed here; the aggregate metrics object is not.
		/// </summary>
		public void Dispose()
		{
			this.apiMetrics?.Dispose();
		}
	}
}
