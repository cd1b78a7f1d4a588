/*
 * Reads repair orders from a remote work-order web service and exposes them through the
 * IDataSource and IRepairOrdersDataSource interfaces. Every HTTP call goes through
 * MakeRequestAsync, which first parses the connection string lazily and then appends the
 * connection id, the API key and an HMAC authentication value to the query string. A fetch loads
 * work orders for a date range, then loads each distinct contact once through a time-limited task
 * cache, then merges the contacts' extra phone numbers into the orders. GetStatusValuesAsync runs
 * eight such fetches in parallel, one per period and mode. Results are stored in a per-query cache
 * that GetCachedRepairOrders reads without going to the network.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using VelsaVel.Config;
using VelsaVel.Data.Protractor;
using VelsaVel.Model;
using DalrevoCommon;
using Sfcd.Utility;
using Sfcd.Utility.Linq.Objects;

namespace VelsaVel.Data
{
    public class ProtractorDataSource : IDataSource, IRepairOrdersDataSource
    {
        /// <summary>
        /// Holds the last result for each ProtractorQuery. GetRepairOrdersAsync and
        /// GetStatusValuesAsync overwrite entries, and GetCachedRepairOrders reads them.
        /// </summary>
        private readonly ConcurrentDictionary<ProtractorQuery, IReadOnlyList<RepairOrder>> cache =
            new ConcurrentDictionary<ProtractorQuery, IReadOnlyList<RepairOrder>>();

        private static readonly Uri _baseUri = new Uri("https://integration.protractor.com/IntegrationServices/1.0/");
        /// <summary>
        /// Stays false until ParseConnectionString has run for the current ConnectionString, so
        /// credentials are parsed at most once per value.
        /// </summary>
        private bool connectionStringIsParsed;
        private Guid connectionId;
        private Guid apiKey;
        private string authentication;
        private string connectionString;

        public string ConnectionString
        {
            get => connectionString;
            // Setting a new value clears the parsed flag, so the next request reads the new apiKey
            // and connectionId and recomputes the authentication value.
            set
            {
                connectionString = value;
                connectionStringIsParsed = false;
            }
        }

        /// <summary>
        /// Returns at once if the current string is already parsed. The lookup keys come from
        /// nameof, so the string must contain "apiKey" and "connectionId" pairs. Each value must
        /// parse as a Guid, or a UserReadableException is thrown before any field changes.
        /// </summary>
        private void ParseConnectionString()
        {
            if (connectionStringIsParsed) return;
            var pairs = WebServiceUtility.ParseConnectionString(this.ConnectionString);

            var apiKeyString = pairs[nameof(this.apiKey)];
            var connectionIdString = pairs[nameof(this.connectionId)];
            if (!Guid.TryParse(apiKeyString, out Guid apiKey))
                throw new UserReadableException("The 'apiKey' value is missing or invalid");
            if (!Guid.TryParse(connectionIdString, out Guid connectionId))
                throw new UserReadableException("The 'connectionId' value is missing or invalid");
            this.connectionId = connectionId;
            this.apiKey = apiKey;

            // Computed only after both GUIDs are stored, because the value is derived from them.
            authentication = GenerateAuthenticationValue(this.apiKey, this.connectionId);

            connectionStringIsParsed = true;
        }

        /// <summary>
        /// The client is configured once with the base address and a JSON Accept header, and it is
        /// shared by all instances through the static _client below.
        /// </summary>
        private static HttpClient CreateClient()
        {
            var client = new HttpClient()
            {
                BaseAddress = _baseUri,
                DefaultRequestHeaders =
                {
                    Accept = { new MediaTypeWithQualityHeaderValue("application/json") }
                }
            };
            return client;
        }
        private static readonly HttpClient _client = CreateClient();

        public string Name => DataResources.Data_Protractor;
        public string WindowTitleName => DataResources.Data_Protractor_Title;

        public DatabaseType DatabaseType => DatabaseType.WebService;

        /// <summary>
        /// Pairs a contact request task with the UTC time it was created, so a caller can reuse the
        /// task until it ages out. Concurrent callers then share one HTTP request and its result,
        /// whether it succeeds or fails.
        /// </summary>
        internal class ContactRequest
        {
            public readonly Guid ContactId;
            public readonly Task<ProtractorContactDetails> Task;
            public readonly DateTime Created;

            public ContactRequest(Guid contactId, Task<ProtractorContactDetails> task, DateTime created)
            {
                ContactId = contactId;
                Task = task;
                Created = created;
            }
        }

        /// <summary>
        /// Guarded by lock in GetContactAsync, because it is a plain Dictionary and fetches run
        /// concurrently.
        /// </summary>
        private readonly Dictionary<Guid, ContactRequest> contactsCache = new Dictionary<Guid, ContactRequest>();

        #region Configuration

        /// <summary>
        /// Uses the mode name of Scheduled_Today as the default status and 300 as the auto-refresh
        /// interval.
        /// </summary>
        internal static readonly DataSourceDefaultConfig _defaultConfig =
            new DataSourceDefaultConfig(
                TargetSystem.Protractor,
                false,
                allNameComponents: true,
                null,
                autoRefreshInterval: 300,
                defaultStatus: nameof(ProtractorStatusMode.Scheduled_Today));

        public Task<IReadOnlyList<DataSourceDefaultConfig>> GetConfigDefaultsAsync(
            long token, bool networkDiscovery, CancellationToken cancellationToken) => DataSourceUtility.CreateDefaultConfigResultAsTask(_defaultConfig);

        #endregion

        #region Web API

        /// <summary>
        /// Builds the URI by appending path to the base path, which ends in "/". For example,
        /// "WorkOrder/" becomes ".../1.0/WorkOrder/". The credential pairs are added to the
        /// caller's collection itself, and a null query is replaced by a new collection first.
        /// ParseConnectionString runs first, so a bad connection string fails here before any
        /// network call.
        /// </summary>
        private async Task<HttpResponseMessage> MakeRequestAsync(
            string method, string path, NameValueCollection query, CancellationToken cancellationToken)
        {
            ParseConnectionString();

            var uriBuilder = new UriBuilder(_baseUri);
            uriBuilder.Path += path;
            if (query == null) query = new NameValueCollection();
            // The "N" format gives 32 hex digits without hyphens, the same form that
            // GenerateAuthenticationValue hashes.
            query.Add(nameof(connectionId), connectionId.ToStringInvariant("N"));
            query.Add(nameof(apiKey), apiKey.ToStringInvariant("N"));
            query.Add(nameof(authentication), authentication);

            uriBuilder.Query = WebServiceUtility.CreateQueryString(query);
            var uri = uriBuilder.Uri;
            if (method == "GET") return await _client.GetAsync(uri, cancellationToken).ConfigureAwait(false);

            // Methods other than GET are sent as a request message with no body. The message is
            // disposed once the response has been returned.
            using (var req = new HttpRequestMessage(new HttpMethod(method), uri))
            {
                return await _client.SendAsync(req, cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Throws HttpRequestException through EnsureSuccessStatusCode on a non-success status.
        /// Otherwise it streams the body through the shared JsonSerializer instead of reading it
        /// into a string.
        /// </summary>
        private async Task<T> MakeRequestAndDeserializeJsonAsync<T>(
            string method, string path, NameValueCollection query, CancellationToken cancellationToken)
        {
            using (var response = await MakeRequestAsync(method, path, query, cancellationToken).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                var stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
                using (stream)
                using (var streamReader = new StreamReader(stream))
                using (var reader = new JsonTextReader(streamReader))
                    return _jsonSerializer.Deserialize<T>(reader);
            }
        }
        private static readonly JsonSerializer _jsonSerializer = new JsonSerializer();

        #endregion

        #region DueItems

        public TargetSystem TargetSystem => TargetSystem.Protractor;
        /// <summary>
        /// This source provides no due items and no multi-shop data, so both properties return
        /// null.
        /// </summary>
        public IDueItemsDataSource DueItems => null;
        public IMultipleShopDataSource Shops => null;

        #endregion

        #region RepairOrders

        public IRepairOrdersDataSource RepairOrders => this;

        IDataSourceSignalRHttpRequestOptions IDataSource.SignalRHttpRequestOptions => null;

        /// <summary>
        /// Reads only the cache and never calls the service. It returns null when the query has not
        /// been fetched yet. A null status fails the type test and also raises ArgumentException.
        /// </summary>
        public IReadOnlyList<RepairOrder> GetCachedRepairOrders(RepairOrderStatus status)
        {
            if (!(status is ProtractorRepairOrderStatus protractorStatus))
                throw new ArgumentException("Value must be a ProtractorRepairOrderStatus object.", nameof(status));

            return cache.TryGetValue(protractorStatus.Query, out IReadOnlyList<RepairOrder> cachedResult) ? cachedResult : null;
        }

        /// <summary>
        /// Always fetches fresh data, then replaces the cache entry for the query. If the fetch
        /// throws, the old cache entry stays.
        /// </summary>
        public async Task<IReadOnlyList<RepairOrder>> GetRepairOrdersAsync(
            RepairOrderStatus status, CancellationToken cancellationToken)
        {
            if (status == null) throw new ArgumentNullException(nameof(status));
            if (!(status is ProtractorRepairOrderStatus protractorStatus))
                throw new ArgumentException("Value must be a ProtractorRepairOrderStatus object.", nameof(status));
            var query = protractorStatus.Query;
            var result = await GetRepairOrdersImplAsync(
                query.StartDateTime, query.EndDateTime, query.Type, cancellationToken).ConfigureAwait(false);
            cache[query] = result;
            return result;
        }

        /// <summary>
        /// Runs three steps in order: work orders, then the contacts they reference, then a merge
        /// of contact phones. The merge needs both earlier results.
        /// </summary>
        private async Task<IReadOnlyList<RepairOrder>> GetRepairOrdersImplAsync(
            DateTime startDateTimeInclusive, DateTime endDateTimeExclusive, ProtractorWorkOrdersQuery type,
            CancellationToken cancellationToken)
        {
            var repairOrdersTemp = await GetProtractorWorkOrdersAsync(
                startDateTimeInclusive, endDateTimeExclusive, type, cancellationToken).ConfigureAwait(false);
            var contactsById = await GetProtractorContactsAsync(repairOrdersTemp, cancellationToken)
                .ConfigureAwait(false);
            return MergeContactPhoneNumbers(repairOrdersTemp, contactsById);
        }

        private async Task<List<RepairOrderTemp>> GetProtractorWorkOrdersAsync(
            DateTime startDateTimeInclusive, DateTime endDateTimeExclusive, ProtractorWorkOrdersQuery type,
            CancellationToken cancellationToken)
        {
            var query = new NameValueCollection();
            // Only the date part is sent. For example, a start of 2:30 PM on some day is sent as
            // that day's yyyy-MM-dd value, so the time of day is dropped.
            query.Add("startDate", startDateTimeInclusive.ToStringInvariant("yyyy-MM-dd"));
            query.Add("endDate", endDateTimeExclusive.ToStringInvariant("yyyy-MM-dd"));
            // Only the InProgress type asks for in-progress orders. Any other type sends "false".
            query.Add("readInProgress", type == ProtractorWorkOrdersQuery.InProgress ? "true" : "false");
            var result = await MakeRequestAndDeserializeJsonAsync<ProtractorItemCollection<ProtractorWorkOrder>>(
                "GET", "WorkOrder/", query, cancellationToken).ConfigureAwait(false);
            // A null body or missing ItemCollection gives an empty list instead of an exception.
            var protractorRepairOrders = result?.ItemCollection;
            return (protractorRepairOrders ?? Enumerable.Empty<ProtractorWorkOrder>()).Select(wi =>
            {
                var rot = new RepairOrderTemp
                {
                    PrimaryKeyPrefix = "Protractor/",
                    PrimaryKey = DalrevoIdentifier.FromGuid(wi.Id),
                    RepairOrderNumber = DalrevoIdentifier.FromNumber(wi.WorkOrderNumber),
                    InvoiceNumber = DalrevoIdentifier.FromNumber(wi.InvoiceNumber),
                    AppointmentAt = wi.ScheduledTime.LocalDateTime,
                    Status = wi.WorkflowStage,
                    CustomerId = wi.Contact != null ? DalrevoIdentifier.FromGuid(wi.Contact.Id) : DalrevoIdentifier.Empty,
                    CustomerBusiness = wi.Contact?.Company,
                    CustomerFirstName = wi.Contact?.Name?.FirstName,
                    CustomerLastName = wi.Contact?.Name?.LastName,
                    CustomerEmail = wi.Contact?.Email,
                    VehicleMake = wi.ServiceItem?.Make,
                    VehicleModel = wi.ServiceItem?.Model,
                    VehicleYear = RepairOrder.GetVehicleYear(wi.ServiceItem?.Year),
                    VehiclePlate = wi.ServiceItem?.Lookup,
                    VehiclePlateIssuer = wi.ServiceItem?.PlateRegistration,
                    VehicleVin = wi.ServiceItem?.Vin,
                    VehicleMileage = new[] { wi.InUsage, wi.OutUsage, wi.ServiceItem?.Usage }.FirstOrDefault(),
                };
                // Both inline phone slots of the work-order contact are always added. The
                // contact-detail phones are added later by MergeContactPhoneNumbers.
                rot.CustomerPhones.Add(PhoneNumber.FromNullableString(wi.Contact?.Phone1Title, wi.Contact?.Phone1));
                rot.CustomerPhones.Add(PhoneNumber.FromNullableString(wi.Contact?.Phone2Title, wi.Contact?.Phone2));
                return rot;
            }).ToList();
        }

        /// <summary>
        /// Requests each distinct customer GUID once. If any contact request fails, Task.WhenAll
        /// throws and the whole fetch fails. Null contact results are dropped before the dictionary
        /// is keyed by contact Id.
        /// </summary>
        private async Task<Dictionary<Guid, ProtractorContactDetails>> GetProtractorContactsAsync(
            List<RepairOrderTemp> repairOrdersTemp, CancellationToken cancellationToken)
        {
            var contactDetailsTasks = repairOrdersTemp
                .Where(ri => !ri.CustomerId.IsEmpty && ri.CustomerId.Guid.HasValue)
                .Select(ri => ri.CustomerId.Guid.Value).Distinct().Select(
                    guid => GetContactAsync(guid, cancellationToken)).ToList();
            await Task.WhenAll(contactDetailsTasks).ConfigureAwait(false);
            return contactDetailsTasks.Where(t => t.Result != null)
                .Select(t => t.Result).ToDictionary(c => c.Id);
        }

        /// <summary>
        /// Returns the cached task if it was created less than 60 minutes ago, even if that task
        /// faulted. Otherwise it starts a new request and stores it under the current UTC time. The
        /// stored task carries the cancellation token of the call that created it.
        /// </summary>
        internal Task<ProtractorContactDetails> GetContactAsync(Guid contactId, CancellationToken cancellationToken)
        {
            lock (contactsCache)
            {
                var now = DateTime.UtcNow;
                if (contactsCache.TryGetValue(contactId, out ContactRequest preExisting) &&
                    preExisting.Created > now.AddMinutes(-60)) return preExisting.Task;
                var task = MakeContactRequestAsync(contactId, cancellationToken);
                contactsCache[contactId] = new ContactRequest(contactId, task, now);
                return task;
            }
        }

        internal Task<ProtractorContactDetails> MakeContactRequestAsync(
            Guid contactId, CancellationToken cancellationToken)
        {
            var urlPath = $"Contact/{contactId}";
            return MakeRequestAndDeserializeJsonAsync<ProtractorContactDetails>(
                "GET", urlPath, null, cancellationToken);
        }

        /// <summary>
        /// Adds each matched contact's additional phones to the order, formatted as
        /// "AreaCode-PhoneNumber" with an optional extension. A HashSet seeded with the existing
        /// phones skips numbers the order already has. Orders with no customer GUID, or with no
        /// matching contact, keep their phones unchanged.
        /// </summary>
        private static List<RepairOrder> MergeContactPhoneNumbers(
            List<RepairOrderTemp> repairOrdersTemp, Dictionary<Guid, ProtractorContactDetails> contactsById)
        {
            foreach (var roT in repairOrdersTemp.Where(
                ri => !ri.CustomerId.IsEmpty && ri.CustomerId.Guid.HasValue))
            {
                if (contactsById.TryGetValue(
                    roT.CustomerId.Guid.Value, out ProtractorContactDetails contactDetails))
                {
                    var contactAdditionalPhones = contactDetails.AdditionalPhones?.ItemCollection?.Where(
                        ap => ap != null).Select(
                        ap => PhoneNumber.FromNullableString(
                            ap.Title, $"{ap.BasePhoneNumber?.AreaCode}-{ap.BasePhoneNumber?.PhoneNumber}",
                            ap.BasePhoneNumber?.Extension)).Where(pn => pn != null).ToList();
                    // The list is null when AdditionalPhones or its ItemCollection is null, and
                    // then nothing is merged.
                    if (contactAdditionalPhones != null)
                    {
                        var existingNumbers = new HashSet<PhoneNumber>();
                        existingNumbers.AddRange(roT.CustomerPhones);
                        foreach (var phone in contactAdditionalPhones)
                            if (existingNumbers.Add(phone))
                                roT.CustomerPhones.Add(phone);
                    }
                }
            }
            // Sorts newest appointment first, and breaks ties by primary key in descending order.
            return repairOrdersTemp.Select(rit => rit.ToImmutable()).OrderByDescending(ro => ro.DateAppointment).
                ThenByDescending(ro => ro.PrimaryKey).ToList();
        }
        #endregion

        #region Among Statuses

        /// <summary>
        /// Steps back to the culture's first day of the week and returns midnight of that day.
        /// Adding 7 keeps the value non-negative, since the DayOfWeek difference ranges from -6 to
        /// 6. Example: if Monday is first and dt is a Sunday, (7 + (0 - 1)) % 7 = 6, so the result
        /// is six days earlier, the previous Monday.
        /// </summary>
        private static DateTime GetFirstDayOfWeekOfDate(DateTime dt)
        {
            var firstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            var dayOfWeek = dt.DayOfWeek;
            var daysSinceFirstDay = (7 + (dayOfWeek - firstDayOfWeek)) % 7;
            return dt.AddDays(-daysSinceFirstDay).Date;
        }

        /// <summary>
        /// Builds eight queries, InProgress and Scheduled for each of this year, this month, this
        /// week and today. The ranges use local time and have exclusive ends, such as Jan 1 to Jan
        /// 1 of the next year. All eight are fetched in parallel, and they share the contact cache.
        /// </summary>
        public async Task<IReadOnlyList<RepairOrderStatus>> GetStatusValuesAsync(CancellationToken cancellationToken)
        {
            var queries = new List<ProtractorQuery>();
            var today = DateTime.Now.Date;
            var firstOfYear = new DateTime(today.Year, 1, 1);
            var firstOfNextYear = firstOfYear.AddYears(1);
            queries.Add(new ProtractorQuery(
                ProtractorStatusMode.InProgress_ThisYear, firstOfYear, firstOfNextYear));
            queries.Add(new ProtractorQuery(
                ProtractorStatusMode.Scheduled_ThisYear, firstOfYear, firstOfNextYear));
            var firstOfThisMonth = new DateTime(today.Year, today.Month, 1);
            var firstOfNextMonth = firstOfThisMonth.AddMonths(1);
            queries.Add(new ProtractorQuery(
                ProtractorStatusMode.InProgress_ThisMonth, firstOfThisMonth, firstOfNextMonth));
            queries.Add(new ProtractorQuery(
                ProtractorStatusMode.Scheduled_ThisMonth, firstOfThisMonth, firstOfNextMonth));
            var firstOfThisWeek = GetFirstDayOfWeekOfDate(today);
            var firstOfNextWeek = firstOfThisWeek.AddDays(7);
            queries.Add(new ProtractorQuery(
                ProtractorStatusMode.InProgress_ThisWeek, firstOfThisWeek, firstOfNextWeek));
            queries.Add(new ProtractorQuery(
                ProtractorStatusMode.Scheduled_ThisWeek, firstOfThisWeek, firstOfNextWeek));
            var todayDate = today;
            var tomorrowDate = today.AddDays(1);
            queries.Add(new ProtractorQuery(
                ProtractorStatusMode.InProgress_Today, todayDate, tomorrowDate));
            queries.Add(new ProtractorQuery(
                ProtractorStatusMode.Scheduled_Today, todayDate, tomorrowDate));
            var tasks = queries.Select(
                    q => new
                    {
                        Query = q,
                        Task = GetRepairOrdersImplAsync(
                            q.StartDateTime, q.EndDateTime, q.Type, cancellationToken)
                    }).ToList();
            // If any query fails, this throws before the cache is touched, so no partial results
            // are stored.
            await Task.WhenAll(tasks.Select(t => t.Task)).ConfigureAwait(false);
            lock (cache)
            {
                foreach (var pair in tasks) cache[pair.Query] = pair.Task.Result;
            }
            // Each status carries its query and the number of orders found. The list is sorted by
            // Description, not by the order in which the queries were built.
            return tasks.Select((pair, idx) => ProtractorRepairOrderStatus.Create(
                pair.Query, pair.Task.Result.Count)).Select(
                pros => (RepairOrderStatus)pros).OrderBy(ros => ros.Description).ToList();
        }
        #endregion

        /// <summary>
        /// Tests the connection by running the full status load, which also fills the cache. Any
        /// exception, including a bad connection string, becomes a failed result with a message
        /// instead of being thrown.
        /// </summary>
        public async Task<DatabaseTestResult> TestDatabaseAsync(CancellationToken cancellationToken) 
        {
            try
            {
                await GetStatusValuesAsync(cancellationToken).ConfigureAwait(false);
                return DatabaseTestResult.Success;
            }
            catch (Exception exp)
            {
                return new DatabaseTestResult(WebServiceUtility.GetTestWebServiceMessageFromException(exp));
            }
        }

        /// <summary>
        /// Computes HMAC-SHA1 keyed with the UTF-8 bytes of the API key's 32-character "N" form,
        /// over the connection id's "N" form. The 20-byte hash is returned as a 28-character Base64
        /// string.
        /// </summary>
        public static string GenerateAuthenticationValue(Guid apiKey, Guid connectionId)
        {
            var keyHex = apiKey.ToStringInvariant("N");
            var key = Encoding.UTF8.GetBytes(keyHex);
            var dataHex = connectionId.ToStringInvariant("N");
            var data = Encoding.UTF8.GetBytes(dataHex);
            using (var hmac = new HMACSHA1(key))
            {
                return Convert.ToBase64String(hmac.ComputeHash(data));
            }
        }
    }
}
