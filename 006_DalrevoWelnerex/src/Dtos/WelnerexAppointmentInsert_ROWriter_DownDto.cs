/*
 * Immutable appointment-insert payload that Json.NET builds through the attributed constructor,
 * which maps the upper-case and mixed-case JSON keys to the properties. CUST_NO, VEH_NO and TIME
 * are required: a missing or null value makes the constructor throw, so deserialization fails.
 * Subject, DESC_LINES and Status may be null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexAppointmentInsert_ROWriter_DownDto
    {
        [JsonProperty("CUST_NO")]
        public string CustNo { get; }

        [JsonProperty("VEH_NO")]
        public string VehNo { get; }

        [JsonProperty("Subject")]
        public string Subject { get; }

        [JsonProperty("DESC_LINES")]
        public string DescLines { get; }

        [JsonProperty("DATE")]
        public DateTime Date { get; }

        [JsonProperty("TIME")]
        public string Time { get; }

        [JsonProperty("HOURS")]
        public double Hours { get; }

        [JsonProperty("Status")]
        public string Status { get; }

        [JsonConstructor]
        public WelnerexAppointmentInsert_ROWriter_DownDto(
            [JsonProperty("CUST_NO")] string custNo,
            [JsonProperty("VEH_NO")] string vehNo,
            [JsonProperty("Subject")] string subject,
            [JsonProperty("DESC_LINES")] string descLines,
            [JsonProperty("DATE")] DateTime date,
            [JsonProperty("TIME")] string time,
            [JsonProperty("HOURS")] double hours,
            [JsonProperty("Status")] string status)
        {
            CustNo = custNo ?? throw new ArgumentNullException(nameof(custNo));
            VehNo = vehNo ?? throw new ArgumentNullException(nameof(vehNo));
            Subject = subject;
            DescLines = descLines;
            // DATE and HOURS are value types, so an absent key gives default(DateTime) and 0
            // rather than an error.
            Date = date;
            Time = time ?? throw new ArgumentNullException(nameof(time));
            Hours = hours;
            Status = status;
        }

        /// <summary>
        /// Keys not matched above are kept here on read and written back on serialization, so
        /// unknown fields survive a round trip.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
