/*
 * Collects the update receipts for work orders and vehicles into two lists that the constructor
 * guarantees are non-null and free of null elements. Each element is a per-entity receipt whose
 * own Error and FromROWriter may still be null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexEntityUpdates_ReceiptsDto
    {
        [JsonProperty("workOrdersUpdatesReceipts")]
        public IReadOnlyList<WelnerexWorkOrderUpdate_ReceiptDto> WorkOrdersUpdatesReceipts { get; }

        [JsonProperty("vehiclesUpdatesReceipts")]
        public IReadOnlyList<WelnerexVehicleUpdate_ReceiptDto> VehiclesUpdatesReceipts { get; }

        [JsonIgnore]
        public int TotalCount
        {
            // Sum of both list counts, not serialized; an empty batch gives 0.
            get => WorkOrdersUpdatesReceipts.Count + VehiclesUpdatesReceipts.Count;
        }

        [JsonConstructor]
        public WelnerexEntityUpdates_ReceiptsDto(
            [JsonProperty("workOrdersUpdatesReceipts")]
                IReadOnlyList<WelnerexWorkOrderUpdate_ReceiptDto> workOrdersUpdatesReceipts,
            [JsonProperty("vehiclesUpdatesReceipts")]
                IReadOnlyList<WelnerexVehicleUpdate_ReceiptDto> vehiclesUpdatesReceipts)
        {
            // The null checks on both lists come first, so an ArgumentNullException takes
            // precedence over the ArgumentException from the element scans.
            WorkOrdersUpdatesReceipts = workOrdersUpdatesReceipts
                ?? throw new ArgumentNullException(nameof(workOrdersUpdatesReceipts));

            VehiclesUpdatesReceipts = vehiclesUpdatesReceipts
                ?? throw new ArgumentNullException(nameof(vehiclesUpdatesReceipts));

            // The work order list is scanned before the vehicle list, so when both contain nulls
            // the exception names workOrdersUpdatesReceipts.
            if (workOrdersUpdatesReceipts.Any(i => i == null))
                throw new ArgumentException(
                    "Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.", nameof(workOrdersUpdatesReceipts));

            if (vehiclesUpdatesReceipts.Any(i => i == null))
                throw new ArgumentException(
                    "Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.", nameof(vehiclesUpdatesReceipts));
        }

        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
