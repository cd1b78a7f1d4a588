using VelsaVel.Config;
using VelsaVel.Model;
using VelsaVel.MimeRixEnterpriseClient;
using VelsaVel.MimeRixEnterpriseClient.OData;
using VelsaVel.MimeRixEnterpriseClient.TracsApi;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VelsaVel.Data.WebServices
{
	/// <summary>
	/// MIMERIX Enterprise data source, using OData and the public API.
	/// </summary>
	/// <seealso cref="IDataSource" />
	public class MimeRixEnterpriseODataDataSource :
		IDataSource,
		IRepairOrdersDataSource,
		IMultipleShopDataSource
	{
		private static readonly Dictionary<string, (bool required, Type type)> _parametersByName = new Dictionary<string, (bool required, Type type)>()
		{
			{ "hostName", (true, typeof(string)) },
			{ "userName", (true, typeof(string)) },
			{ "password", (false, typeof(string)) },
		};

		private readonly NteClient client;
		private readonly ConcurrentDictionary<string, IReadOnlyList<RepairOrder>> repairOrdersCache = new ConcurrentDictionary<string, IReadOnlyList<RepairOrder>>();

		private static NteClient CreateClient(string connectionString)
		{
			if (string.IsNullOrWhiteSpace(connectionString))
				throw new ArgumentNullException(nameof(connectionString));

			var connSettings = WebServiceUtility.ParseConnectionString(connectionString);

			var hostName = connSettings["hostName"];
			var userName = connSettings["userName"];
			var password = connSettings["password"];

			if (string.IsNullOrWhiteSpace(hostName))
				throw new ArgumentException("'hostName' value missing", nameof(connectionString));
			if (string.IsNullOrWhiteSpace(userName))
				throw new ArgumentException("'userName' value missing", nameof(connectionString));

			// Password is optional; a missing one is passed as an empty string.
			return new NteClient(hostName, userName, password ?? string.Empty);
		}

		/// <summary>
		/// Gets the name of the data source.
		/// </summary>
		/// <value>
		/// The name of the data source.
		/// </value>
		public string Name => DataResources.Data_MimeRixEnterpriseOData;

		/// <inheritdoc/>
		public string WindowTitleName => DataResources.Data_MimeRixEnterprise;

		/// <summary>
		/// Gets a value indicating the type of database that represents this data source.
		/// </summary>
		/// <value>
		/// The type of database relevant for this data source.
		/// </value>
		public DatabaseType DatabaseType => DatabaseType.WebService;

		/// <summary>
		/// Gets the type of the target system.
		/// </summary>
		/// <value>
		/// The type of the target system.
		/// </value>
		public TargetSystem TargetSystem => TargetSystem.MimeRixEnterpriseOData;

		/// <summary>
		/// Gets a collection of the supported parameters.
		/// </summary>
		/// <value>
		/// A collection of the supported parameters.
		/// </value>
		public IReadOnlyDictionary<string, (bool required, Type type)> ParametersByName => _parametersByName;

		/// <summary>
		/// Gets the repair orders data source object.
		/// </summary>
		/// <value>
		/// The repair orders data source object.
		/// </value>
		public IRepairOrdersDataSource RepairOrders => this;

		/// <inheritdoc/>
		public IMultipleShopDataSource Shops => this;

		IDataSourceSignalRHttpRequestOptions IDataSource.SignalRHttpRequestOptions => null;

		/// <summary>
		/// Gets the connection string to be used for connecting to this data source.
		/// </summary>
		/// <value>
		/// The connection string to be used for connecting to this data source.
		/// </value>
		public string ConnectionString { get; }

		/// <summary>
		/// Initializes a new instance of the <see cref="MimeRixEnterpriseODataDataSource"/> class.
		/// </summary>
		/// <param name="connectionString">The connection string.</param>
		/// <exception cref="ArgumentNullException">connectionString.</exception>
		public MimeRixEnterpriseODataDataSource(string connectionString)
		{
			// A null string gets its own exception here; a blank one is rejected in CreateClient.
			ConnectionString = connectionString ?? throw new ArgumentNullException(nameof(connectionString));

			client = CreateClient(connectionString);
		}

		/// <summary>
		/// Tests the database connection.
		/// </summary>
		/// <returns>
		/// The database test result.
		/// </returns>
		public async Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken)
		{
			try
			{
				// Any call that reaches the service is enough for the test; the status text and
				// the count of 1 only keep the query small. Any exception, including cancellation,
				// is returned as a failed result, not thrown.
				await client.GetWorkOrdersAsWorkOrdersAsync(1, "Dummy", cancellationToken).ConfigureAwait(false);

				return DatabaseTestResult.Success;
			}
			catch (Exception ex)
			{
				return new DatabaseTestResult("Failed to perform test query.", ex);
			}
		}

		/// <summary>
		/// Returns collection of repair orders with supplied <paramref name="status"/>, if they are already in cache. Otherwise return <c>null</c>.
		/// </summary>
		/// <param name="status">The status of repair orders to retrieve.</param>
		/// <returns>
		/// Collection of repair orders, or <c>null</c>.
		/// </returns>
		public IReadOnlyList<RepairOrder> GetCachedRepairOrders(RepairOrderStatus status)
		{
			if (status == null)
				throw new ArgumentNullException(nameof(status));

			return repairOrdersCache.TryGetValue(status.DatabaseIdentifier, out var result) ? result : null;
		}

		/// <summary>
		/// Gets the repair orders with the specified status.
		/// </summary>
		/// <param name="status">The status of repair orders to retrieve.</param>
		/// <returns>
		/// Task, containing collection of repair orders.
		/// </returns>
		public async Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync(RepairOrderStatus status, CancellationToken cancellationToken)
		{
			if (status == null)
				throw new ArgumentNullException(nameof(status));

			// The caller's token is not passed on; CancellationToken.None is used, so once started
			// the fetch runs to completion and its result is still stored in the cache.
			var result = await GetRepairOrdersInnerAsync(status, CancellationToken.None).ConfigureAwait(false);

			// The cache is keyed by DatabaseIdentifier and each call overwrites the entry, so
			// GetCachedRepairOrders returns the result of the latest completed fetch for that
			// status.
			repairOrdersCache[status.DatabaseIdentifier] = result;

			return result;
		}

		private async Task<IReadOnlyList<RepairOrder>> GetRepairOrdersInnerAsync(RepairOrderStatus status, CancellationToken cancellationToken)
		{
			string statusText = status.DatabaseIdentifier;

			bool? isCompleted = null;
			// "Completed" is not a status of its own in the request: it maps to the default status
			// text with isCompleted true, while the default status asks for isCompleted false.
			// "All" sends a null status and leaves isCompleted null; any other identifier is sent
			// as-is with isCompleted null.
			switch (statusText)
			{
				case DefaultStatus_RepairOrder:
					statusText = DefaultStatus_RepairOrder;
					isCompleted = false;
					break;
				case "Completed":
					statusText = DefaultStatus_RepairOrder;
					isCompleted = true;
					break;
				case "All":
					statusText = null;
					break;
			}

			// Get sales info.
			var sales = await client.GetWorkOrdersAsSalesAsync(GetCurrentShopId(), statusText, isCompleted).ConfigureAwait(false);

			// Work-order numbers are grouped into ranges of at most 50, and each range becomes one
			// request. The upper bound is passed as Max + 1, so for a range 100..149 the request
			// covers 100 to 150.
			var getWorkOrderDetailsTasks = sales
				.Select(s => s.WoNumber)
				.GetRanges(maxChunkSize: 50)
				.Take(300) // just in case
				.Select(range => client.GetTracsWorkOrdersAsync(GetCurrentShopId(), range.Min, range.Max + 1, cancellationToken))
				.ToList();

			// Customer IDs are made distinct before ranging, in chunks of at most 10. Unlike work
			// orders, Max is passed without the + 1.
			var getCustomerDetailsTasks = sales
				.Select(s => s.CustomerId)
				.Distinct()
				.GetRanges(maxChunkSize: 10)
				.Take(300) // just in case
				.Select(range => client.GetTracsCustomersAsync(range.Min, range.Max, cancellationToken))
				.ToList();

			// All detail requests are started before any is awaited, so the work-order and
			// customer requests run together; one failure makes WhenAll throw and no orders are
			// returned.
			var allTasks = Enumerable.Empty<Task>()
				.Concat(getWorkOrderDetailsTasks.Cast<Task>())
				.Concat(getCustomerDetailsTasks.Cast<Task>())
				.ToList();

			await Task.WhenAll(allTasks).ConfigureAwait(false);

			// ToDictionary throws on a duplicate key, so two detail records with the same WoNumber
			// (or CustomerId below) fail the whole load.
			var workOrderDetails = getWorkOrderDetailsTasks
				.SelectMany(task => task.Result)
				.ToDictionary(wo => wo.WoNumber);

			var customerDetails = getCustomerDetailsTasks
				.SelectMany(task => task.Result)
				.ToDictionary(cus => cus.CustomerId);

			return sales
				.Select(s =>
				{
					// A sale whose details were not returned, for example because its range fell
					// past the 300-range cap, keeps going with null details rather than being
					// dropped.
					workOrderDetails.TryGetValue(s.WoNumber, out var workOrderDetail);
					customerDetails.TryGetValue(s.CustomerId, out var customerDetail);
					return (s, workOrderDetail, customerDetail);
				})
				.Select(tuple => new RepairOrder(
					primaryKey: DalrevoIdentifier.FromNumber(tuple.s.WoId),
					primaryKeyPrefix: "NapaOData/",
					repairOrderNumber: DalrevoIdentifier.FromNumber(tuple.s.WoNumber),
					status: tuple.s.WoStatus,
					customerId: DalrevoIdentifier.FromNumber(tuple.s.CustomerId),
					customerBusiness: tuple.customerDetail?.CompanyName ?? GetCompanyName(tuple.s.CustomerName, tuple.s.FirstName, tuple.s.LastName),
					customerFirstName: tuple.s.FirstName,
					customerLastName: tuple.s.LastName,
					vehicleId: DalrevoIdentifier.FromNumber(tuple.s.VehicleId, allowZero: false),
					vehicleMake: tuple.s.Make,
					vehicleModel: tuple.s.Model,
					vehicleYear: (tuple.s.Year == 0) ? null : (int?)tuple.s.Year,
					vehiclePlate: tuple.s.LicenseTag,
					vehicleVin: tuple.s.Vin,
					vehicleMileage: (tuple.workOrderDetail == null) ? null : (int?)Convert.ToInt32(tuple.workOrderDetail.OdometerIn),
					customerPhones: GetPhones(customerPhone: tuple.s.CustomerPhone, tracsWorkOrder: tuple.workOrderDetail, phones: tuple.customerDetail?.Phones),
					customerEmail: tuple.s.PrimaryEmail,
					dateCreated: tuple.s.CreatedOn.DateTime,
					datePromised: tuple.s.PromisedOn?.DateTime,
					dateAppointment: tuple.s.ScheduledOn?.DateTime))
				.ToList();
		}

		/// <summary>
		/// Trimming tabs and commas as well as spaces removes the separator left over after a name
		/// is taken out of "Last, First".
		/// </summary>
		private static readonly char[] _nameTrimChars = new[] { ' ', '\t', ',' };

		private const string DefaultStatus_RepairOrder = "Repair Order";

		/// <summary>
		/// Derives a business name by stripping the first and last names out of the combined
		/// customer name. For "Smith, John" with first name "John" and last name "Smith", nothing
		/// is left and an empty string comes back, not null, so the caller's ?? fallback does not
		/// apply. Replace removes every occurrence, including ones inside other words.
		/// </summary>
		private static string GetCompanyName(string customerName, string firstName, string lastName)
		{
			if (string.IsNullOrWhiteSpace(customerName))
				return null;

			customerName = customerName.Trim(_nameTrimChars);

			// remove first name if there
			if (!string.IsNullOrWhiteSpace(firstName))
			{
				firstName = firstName.Trim(_nameTrimChars);
				customerName = customerName.Replace(firstName, "").Trim(_nameTrimChars);
			}

			// remove last name if there
			if (!string.IsNullOrWhiteSpace(lastName))
			{
				lastName = lastName.Trim(_nameTrimChars);
				customerName = customerName.Replace(lastName, "").Trim(_nameTrimChars);
			}

			return customerName;
		}

		private static readonly PhoneNumber[] _noPhones = new PhoneNumber[0];

		/// <summary>
		/// Phones are listed in a fixed order: the work-order customer phone, then the work-order
		/// contact phone labelled with the contact name (or "Contact"), then the customer's own
		/// phones. Values that FromNullableString rejects are skipped, and no duplicates are
		/// removed.
		/// </summary>
		private static IReadOnlyList<PhoneNumber> GetPhones(string customerPhone, TracsWorkOrder tracsWorkOrder, IList<TracsPhoneInfo> phones)
		{
			var result = new List<PhoneNumber>();

			// customer phone on the work order
			var cusPhone = PhoneNumber.FromNullableString("Customer", customerPhone);
			if (cusPhone != null)
				result.Add(cusPhone);

			// additional phone on the work order
			if (tracsWorkOrder != null && !string.IsNullOrWhiteSpace(tracsWorkOrder.ContactPhone))
			{
				var phoneType = string.IsNullOrWhiteSpace(tracsWorkOrder.ContactName) ? "Contact" : tracsWorkOrder.ContactName;
				var resultItem = PhoneNumber.FromNullableString(phoneType, tracsWorkOrder.ContactPhone);
				if (resultItem != null)
					result.Add(resultItem);
			}

			if (phones != null)
			{
				foreach (var item in phones)
				{
					var resultItem = PhoneNumber.FromNullableString(item.PhoneType, item.Number);
					if (resultItem != null)
						result.Add(resultItem);
				}
			}

			// An empty result returns the shared empty array, so no new list is kept for orders
			// without phones.
			return result.Count == 0
				? _noPhones
				: result;
		}

		/// <summary>
		/// Gets the list of repair order status values.
		/// </summary>
		/// <returns>Task with collection of repair order statuses.</returns>
		public async Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync(CancellationToken cancellationToken)
		{
			var statuses = await client.GetWorkOrderStatusValuesAsync(GetCurrentShopId(), cancellationToken).ConfigureAwait(false);

			var result = statuses
				.Select(ws => RepairOrderStatus.FromHumanReadableDatabaseText(ws.Status, ws.Count, ws.Status == DefaultStatus_RepairOrder))
				.ToList();

			// Makes sure the default status is in the list even when the service reports no work
			// orders with it.
			RepairOrderStatus.EnsureDefault(result, DefaultStatus_RepairOrder);

			return result;
		}

		/// <summary>
		/// Gets all shops.
		/// </summary>
		public async Task<IReadOnlyList<Shop>> GetShopsAsync(CancellationToken cancellationToken)
		{
			var shops = await client.GetShopsAsync(cancellationToken).ConfigureAwait(false);
			return shops
				.Select(s => new Shop(
					shopId: DalrevoIdentifier.FromNumber(s.ShopId),
					name: s.ShopName))
				.ToList();
		}

		/// <summary>
		/// Gets or sets the current shop identifier.
		/// </summary>
		/// <value>
		/// The current shop identifier.
		/// </value>
		/// <remarks>
		/// MIMERIX Enterprise OData API has a mandatory parameter (in URI and payloads) of shop ID, even on searches. This is set from this property,
		/// and if not set an exception is thrown when it is accessed internally.
		/// </remarks>
		/// <exception cref="ShopRequiredUserReadableException"></exception>
		public DalrevoIdentifier CurrentShopId { get; set; }

		/// <summary>
		/// Every shop-scoped request goes through here, so a missing shop or a shop ID with no
		/// number raises a readable error before any request is sent.
		/// </summary>
		private int GetCurrentShopId()
		{
			if (CurrentShopId?.Number == null)
				throw new ShopRequiredUserReadableException();

			return CurrentShopId.Number.Value;
		}

		internal static DataSourceDefaultConfig PrototypeConfig { get; }
			= new DataSourceDefaultConfig(
				targetSystem: TargetSystem.MimeRixEnterpriseOData,
				discoveryWasSuccessful: false,
				null, null, null, null, null, null, null, null, null, null, null, null,
				true,
				null,
				true,
				null, null, null,
				true,
				null, null,
				true,
				true,
				null, null, null, null, null, null, null,
				webServiceParameters:
					new[]
					{
						("hostName", true, typeof(string)),
						("userName", true, typeof(string)),
						("password", false, typeof(string)),
					});
	}
}
