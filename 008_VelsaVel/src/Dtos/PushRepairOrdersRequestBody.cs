/*
 * Defines the request body that carries a company key, a status filter and a list of repair
 * orders, plus an optional machine name and mode. Newtonsoft.Json deserializes it through the
 * annotated constructor and serializes it with the same property names, so each constructor
 * parameter must keep the same JSON name as its property.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelsaVel.Dtos;

namespace VelsaVel.Dtos
{
    /// <summary>
    /// Dto for the VelsaVel JSON message for /RepairOrders.
    /// </summary>
    public sealed class PushRepairOrdersRequestBody
    {
        [JsonConstructor]
        public PushRepairOrdersRequestBody
        (
            [JsonProperty(Required = Required.Always, PropertyName = "companyKey")]
                string companyKey,

            [JsonProperty(Required = Required.Always, PropertyName = "statusFilter")]
                string statusFilter,

            [JsonProperty(Required = Required.Always, PropertyName = "repairOrders")]
                IReadOnlyList<RepairOrderDto> repairOrders,

            [JsonProperty(Required = Required.Default, PropertyName = "machineName")]
                string machineName,

            [JsonProperty(Required = Required.Default, PropertyName = "mode")]
                string mode
        )
        {
            // The three required values throw when null, so a constructed body always carries
            // them, while machineName and mode are stored even when null.
            CompanyKey = companyKey ?? throw new ArgumentNullException(nameof(companyKey));
            StatusFilter = statusFilter ?? throw new ArgumentNullException(nameof(statusFilter));
            RepairOrders = repairOrders ?? throw new ArgumentNullException(nameof(repairOrders));
            MachineName = machineName;
            Mode = mode;
        }

        [JsonProperty(Required = Required.Always, PropertyName = "companyKey")]
        public string CompanyKey { get; }

        [JsonProperty(Required = Required.Always, PropertyName = "statusFilter")]
        public string StatusFilter { get; }

        /// <summary>
        /// Records of repair items.
        /// </summary>
        [JsonProperty(Required = Required.Always, PropertyName = "repairOrders")]
        public IReadOnlyList<RepairOrderDto> RepairOrders { get; }

        /// <summary>
        /// Unlike the required members, MachineName and Mode have setters, so a caller can fill
        /// them in or change them after construction.
        /// </summary>
        [JsonProperty(Required = Required.Default, PropertyName = "machineName")]
        public string MachineName { get; set; }

        [JsonProperty(Required = Required.Default, PropertyName = "mode")]
        public string Mode { get; set; }

        /// <summary>
        /// Collects incoming JSON properties that match no member, so unknown fields are kept
        /// instead of being dropped or rejected.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
