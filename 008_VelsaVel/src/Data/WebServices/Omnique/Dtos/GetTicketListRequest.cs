/*
 * Immutable request for a shop's tickets within a date range. Optional flags choose which related
 * sections are included. The constructor sets every value, and get-only properties expose them for
 * serialization.
 */
using System;
using Newtonsoft.Json;
using VelsaVel.Data;

namespace VelsaVel.Data.WebServices.Omnique.Dtos
{
    public class GetTicketListRequest
    {
        /// <summary>
        /// All four flags default to false, so new GetTicketListRequest(7, from, to) sends every
        /// Include key as false and requests none of the extra sections.
        /// </summary>
        public GetTicketListRequest(
            int shopNumber,
            DateTimeOffset beginDateUtc,
            DateTimeOffset endDateUtc,
            bool includeLineItems = false,
            bool includeEstimates = false,
            bool includeRepairOrders = false,
            bool includeInvoices = false)
        {
            this.ShopNumber = shopNumber;
            this.BeginDateUtc = beginDateUtc;
            this.EndDateUtc = endDateUtc;
            this.IncludeLineItems = includeLineItems;
            this.IncludeEstimates = includeEstimates;
            this.IncludeRepairOrders = includeRepairOrders;
            this.IncludeInvoices = includeInvoices;
        }

        [JsonProperty("ShopNumber")]
        public int ShopNumber { get; }

        /// <summary>
        /// Uses the same converter as the appointment request, here applied to DateTimeOffset
        /// values so the offset travels with each bound.
        /// </summary>
        [JsonProperty("BeginDateUtc")]
        [JsonConverter(typeof(OmniqueDateTimeJsonConverter))]
        public DateTimeOffset BeginDateUtc { get; }

        [JsonProperty("EndDateUtc")]
        [JsonConverter(typeof(OmniqueDateTimeJsonConverter))]
        public DateTimeOffset EndDateUtc { get; }

        [JsonProperty("IncludeLineItems")]
        public bool IncludeLineItems { get; }

        [JsonProperty("IncludeEstimates")]
        public bool IncludeEstimates { get; }

        [JsonProperty("IncludeRepairOrders")]
        public bool IncludeRepairOrders { get; }

        [JsonProperty("IncludeInvoices")]
        public bool IncludeInvoices { get; }
    }
}
