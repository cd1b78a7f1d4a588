/*
 * Batch of work order and vehicle updates. After construction both lists are non-null and contain
 * no null entries. TotalCount adds the two list sizes and is not serialized, and ExtensionData
 * carries unknown keys through a round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexEntityUpdates_DownDto
    {
        [JsonProperty("workOrderUpdates")]
        public IReadOnlyList<WelnerexWorkOrderUpdate_DownDto> WorkOrderUpdates { get; }

        [JsonProperty("vehicleUpdates")]
        public IReadOnlyList<WelnerexVehicleUpdate_DownDto> VehicleUpdates { get; }

        [JsonIgnore]
        public int TotalCount
        {
            // For example, 3 work order updates and 2 vehicle updates give 5. Both lists are
            // non-null after construction, so this cannot fail on a null list.
            get => WorkOrderUpdates.Count + VehicleUpdates.Count;
        }

        [JsonConstructor]
        public WelnerexEntityUpdates_DownDto(
            [JsonProperty("workOrderUpdates")] IReadOnlyList<WelnerexWorkOrderUpdate_DownDto> workOrderUpdates,
            [JsonProperty("vehicleUpdates")] IReadOnlyList<WelnerexVehicleUpdate_DownDto> vehicleUpdates)
        {
            WorkOrderUpdates = workOrderUpdates
                ?? throw new ArgumentNullException(nameof(workOrderUpdates));

            VehicleUpdates = vehicleUpdates
                ?? throw new ArgumentNullException(nameof(vehicleUpdates));

            // Both null checks run before either element scan, so a null vehicle list throws
            // ArgumentNullException even when the work order list also holds a null entry.
            if (workOrderUpdates.Any(i => i == null))
                throw new ArgumentException(
                    "Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.", nameof(workOrderUpdates));

            if (vehicleUpdates.Any(i => i == null))
                throw new ArgumentException(
                    "Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.", nameof(vehicleUpdates));
        }

        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
