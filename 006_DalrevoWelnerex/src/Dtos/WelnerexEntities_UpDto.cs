using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    /// <summary>
    /// Upload payload for one sync pass. Work orders are split into an active list and an inactive
    /// list, and the constructor rejects any order that sits in the wrong list.
    /// </summary>
    public sealed class WelnerexEntities_UpDto : BaseWelnerexEntities_UpDto
    {
        /// <summary>
        /// Takes one mixed sequence and sorts each order by its IsActiveWorkOrder flag, so callers
        /// need not split it. LocalTime is stamped with this machine's current time and offset.
        /// </summary>
        public static WelnerexEntities_UpDto ForUpdates
        (
              long token
            , IEnumerable<WelnerexWorkOrder_UpDto> activeAndInactiveWorkOrders
            , IReadOnlyList<WelnerexCustomer_UpDto> customers
            , IReadOnlyList<WelnerexVehicle_UpDto> vehicles
        )
        {
            // Checked here because the Where calls below would otherwise fail on a null source
            // before the constructor could report the real argument name.
            if (activeAndInactiveWorkOrders == null)
            {
                throw new ArgumentNullException(nameof(activeAndInactiveWorkOrders));
            }

            // Filter the given single work order collection into the proper 2 collections
            // to construct the double-collection work order type instance.
            return new WelnerexEntities_UpDto
            (
                  localTime: DateTimeOffset.Now
                , token: token
                , activeWorkOrders: activeAndInactiveWorkOrders.Where(w => w.IsActiveWorkOrder).ToList()
                , updatedInactiveWorkOrders: activeAndInactiveWorkOrders.Where(w => !w.IsActiveWorkOrder).ToList()
                , customers: customers
                , vehicles: vehicles
            );
        }

        /// <summary>
        /// For callers that have already split the orders. The constructor still checks each list,
        /// so a misplaced order throws ArgumentException instead of being moved.
        /// </summary>
        public static WelnerexEntities_UpDto ForUpdates
        (
              long token
            , IReadOnlyList<WelnerexWorkOrder_UpDto> activeWorkOrders
            , IReadOnlyList<WelnerexWorkOrder_UpDto> updatedInactiveWorkOrders
            , IReadOnlyList<WelnerexCustomer_UpDto> customers
            , IReadOnlyList<WelnerexVehicle_UpDto> vehicles
        )
        {
            // Construct the instance with the parallel collections regularly through the ctor.
            return new WelnerexEntities_UpDto
            (
                  localTime: DateTimeOffset.Now
                , token: token
                , activeWorkOrders: activeWorkOrders
                , updatedInactiveWorkOrders: updatedInactiveWorkOrders
                , customers: customers
                , vehicles: vehicles
            );
        }

        /// <summary>
        /// The time of day and timezone at this location for which it will subsequently be stamped in the REST client request header.
        /// Send by both the HTTP client and server since they potentially reside in different timezones.
        /// </summary>
        [JsonProperty("localTime")]
        public DateTimeOffset LocalTime { get; }

        /// <summary>
        /// The request/response object property counter/comparison value used to identify hits of updated data.
        /// Is zero (0) for the intial synchronization (synchronize the entire intended update set).
        /// </summary>
        [JsonProperty("token")]
        public long Token { get; }

        /// <summary>
        /// The collection container of both active and inactive work order resource types.<para></para>
        /// <![CDATA[
        /// To be clear on access terminology:<para></para>
        /// HttpClient and REST API service exchanges -> always modifies and responds with "Active" work order items<para></para>
        /// This "ActiveWorkOrders" mixed collection container -> supports only instances of "Active" work order(s)<para></para>
        /// Internal work order aggregating collection container -> supports any combination of "Active" and/or "Inactive" work order(s)
        /// ]]>
        /// </summary>
        [JsonProperty("activeWorkOrders")]
        public IReadOnlyList<WelnerexWorkOrder_UpDto> ActiveWorkOrders { get; }
        
        /// <summary>
        /// The collection container of inactive work order resource types that were created or updated after a particular time,
        /// plus all of their current associations (customer, vehicle, notes, etc).<para></para>
        /// It may be obvious, but...<para></para>
        /// None of these inactive work orders exist in the "activeWorkOrders" collection above.
        /// </summary>
        [JsonProperty("updatedInactiveWorkOrders")]
        public IReadOnlyList<WelnerexWorkOrder_UpDto> UpdatedInactiveWorkOrders { get; }

        /// <summary>
        /// Will include all parties associated with any modified work order composite.<para></para>
        /// Be VERY careful in overriden WelnerexClient implementations that the parties/customers cannot result in all party IDs across the whole database.
        /// </summary>
        [JsonProperty("customers")]
        public IReadOnlyList<WelnerexCustomer_UpDto> Customers { get; }
        
        /// <summary>
        /// This should always match the "Customers" collection in size as vice versa.
        /// </summary>
        [JsonProperty("vehicles")]
        public IReadOnlyList<WelnerexVehicle_UpDto> Vehicles { get; }

        /// <summary>
        /// Deserialization also runs through this constructor, so a JSON body with a missing list,
        /// a null entry or a misplaced order fails at parse time with the same exceptions as
        /// code-built instances. The base receives a null long?.
        /// </summary>
        [JsonConstructor]
        public WelnerexEntities_UpDto(
            [JsonProperty("localTime")] DateTimeOffset localTime,
            [JsonProperty("token")] long token,
            [JsonProperty("activeWorkOrders")] IReadOnlyList<WelnerexWorkOrder_UpDto> activeWorkOrders,
            [JsonProperty("updatedInactiveWorkOrders")] IReadOnlyList<WelnerexWorkOrder_UpDto> updatedInactiveWorkOrders,
            [JsonProperty("customers")] IReadOnlyList<WelnerexCustomer_UpDto> customers,
            [JsonProperty("vehicles")] IReadOnlyList<WelnerexVehicle_UpDto> vehicles
        ) : base(default(long?))
        {
            LocalTime = localTime;
            Token = token;
            // All four lists are required. An empty list is accepted, but a missing or null one
            // throws.
            ActiveWorkOrders = activeWorkOrders ?? throw new ArgumentNullException(nameof(activeWorkOrders));
            UpdatedInactiveWorkOrders = updatedInactiveWorkOrders ?? throw new ArgumentNullException(nameof(updatedInactiveWorkOrders));
            Customers = customers ?? throw new ArgumentNullException(nameof(customers));
            Vehicles = vehicles ?? throw new ArgumentNullException(nameof(vehicles));
            // Null entries are rejected here, before ValidateCtorArgs, because that method reads
            // IsActiveWorkOrder on each item and would fail on a null entry.
            if (activeWorkOrders?.Any(i => i == null) ?? false)
            {
                throw new ArgumentException($"Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.", nameof(activeWorkOrders));
            }
            if (updatedInactiveWorkOrders?.Any(i => i == null) ?? false)
            {
                throw new ArgumentException($"Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.", nameof(updatedInactiveWorkOrders));
            }
            if (customers?.Any(i => i == null) ?? false)
            {
                throw new ArgumentException($"Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.", nameof(customers));
            }
            if (vehicles?.Any(i => i == null) ?? false)
            {
                throw new ArgumentException($"Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.", nameof(vehicles));
            }

            // Runs last, after every list is known to be non-null and free of null entries.
            ValidateCtorArgs(this, localTime, token, activeWorkOrders, updatedInactiveWorkOrders, customers, vehicles);
        }

        /// <summary>
        /// Enforces that the two work order lists are disjoint by state. An order with
        /// IsActiveWorkOrder true may only sit in ActiveWorkOrders, and one with false may only sit
        /// in UpdatedInactiveWorkOrders. Both lists may be empty.
        /// </summary>
        private static void ValidateCtorArgs(WelnerexEntities_UpDto self, DateTimeOffset localTime, long token
            , IReadOnlyList<WelnerexWorkOrder_UpDto> activeWorkOrders, IReadOnlyList<WelnerexWorkOrder_UpDto> updatedInactiveWorkOrders
            , IReadOnlyList<WelnerexCustomer_UpDto> customers, IReadOnlyList<WelnerexVehicle_UpDto> vehicles)
        {
            if (activeWorkOrders.Any(wo => !wo.IsActiveWorkOrder))
            {
                throw new ArgumentException($"Encountered an inactive WorkOrder in the {nameof(ActiveWorkOrders)} collection.", nameof(activeWorkOrders));
            }
            if (updatedInactiveWorkOrders.Any(wo => wo.IsActiveWorkOrder))
            {
                throw new ArgumentException($"Encountered an active WorkOrder in the {nameof(UpdatedInactiveWorkOrders)} collection.", nameof(updatedInactiveWorkOrders));
            }
        }

        /// <summary>
        /// Keeps any JSON fields this type does not declare, so they are written back out on
        /// re-serialization instead of being dropped.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, Newtonsoft.Json.Linq.JToken> ExtensionData { get; set; }
    }
}
