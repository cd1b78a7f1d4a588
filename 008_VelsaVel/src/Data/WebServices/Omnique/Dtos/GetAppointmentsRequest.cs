/*
 * Immutable request naming a shop and a time window. The constructor fixes all values, and the
 * get-only properties exist to be read back during serialization.
 */
using System;
using Newtonsoft.Json;
using VelsaVel.Data;

namespace VelsaVel.Data.WebServices.Omnique.Dtos
{
    public class GetAppointmentsRequest
    {
        public GetAppointmentsRequest(int shopNumber, DateTime start, DateTime end)
        {
            this.ShopNumber = shopNumber;
            this.StartTime = start;
            this.EndTime = end;
        }

        [JsonProperty("ShopNumber")]
        public int ShopNumber { get; }

        /// <summary>
        /// Both window bounds are written through OmniqueDateTimeJsonConverter instead of
        /// Newtonsoft's default date handling.
        /// </summary>
        [JsonProperty("StartTime")]
        [JsonConverter(typeof(OmniqueDateTimeJsonConverter))]
        public DateTime StartTime { get; }

        [JsonProperty("EndTime")]
        [JsonConverter(typeof(OmniqueDateTimeJsonConverter))]
        public DateTime EndTime { get; }
    }
}
