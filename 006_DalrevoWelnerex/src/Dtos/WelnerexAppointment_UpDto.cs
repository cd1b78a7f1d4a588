using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Dalrevo.Welnerex.Dtos
{
    /// <summary>
    /// Appointment payload sent up to the service, keyed by shop database, customer and vehicle
    /// primary keys.
    /// </summary>
    public sealed class WelnerexAppointment_UpDto
    {
        /// <summary>
        /// Only date and the three ids are positional and required; the rest, RO Writer details
        /// included, default to null.
        /// </summary>
        [JsonConstructor]
        public WelnerexAppointment_UpDto(
            [JsonProperty("date")] DateTime date,
            [JsonProperty("shopDbId")] int shopDbId,
            [JsonProperty("customerId")] int customerId,
            [JsonProperty("vehicleId")] int vehicleId,
            [JsonProperty("hours")] double? hours = default,
            [JsonProperty("time")] string time = null,
            [JsonProperty("descLines")] string descLines = null,
            [JsonProperty("subject")] string subject = null,
            [JsonProperty("fromROWriter")] WelnerexAppointment_ROWriter_UpDto fromROWriter = null
        ) {
            // The ids are ints and are not checked, so an absent id arrives as 0.
            this.Date = date;
            this.ShopDbId = shopDbId;
            this.CustomerId = customerId;
            this.VehicleId = vehicleId;
            this.Hours = hours;
            this.Time = time;
            this.DescLines = descLines;
            this.Subject = subject;
            // Null FromROWriter means the appointment carries no RO Writer row details.
            this.FromROWriter = fromROWriter;
        }

        /// <summary>
        /// The date of the appointment.
        /// </summary>
        [JsonProperty("date")]
        public DateTime Date { get; }

        /// <summary>
        /// The Welnerex TShop database that information is sourced from.
        /// </summary>
        [JsonProperty("shopDbId")]
        public int ShopDbId { get; }

        /// <summary>
        /// Primary key of the TCustomer record.
        /// </summary>
        [JsonProperty("customerId")]
        public int CustomerId { get; }

        /// <summary>
        /// Primary key of the TVehicle record.
        /// </summary>
        [JsonProperty("vehicleId")]
        public int VehicleId { get; }
        
        /// <summary>
        /// Number of hours.
        /// </summary>
        [JsonProperty("hours")]
        public double? Hours { get; }

        /// <summary>
        /// The time of the appointment.
        /// </summary>
        [JsonProperty("time")]
        public string Time { get; }

        /// <summary>
        /// Description.
        /// </summary>
        [JsonProperty("descLines")]
        public string DescLines { get; }

        /// <summary>
        /// Summary/schedule subject.
        /// </summary>
        [JsonProperty("subject")]
        public string Subject { get; }
        
        /// <summary>
        /// Optional RO Writer appointment details.
        /// </summary>
        [JsonProperty("fromROWriter")]
        public WelnerexAppointment_ROWriter_UpDto FromROWriter { get; }

        /// <summary>
        /// Overflow members sent untransacted.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
