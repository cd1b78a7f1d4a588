using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    /// <summary>
    /// Appointment operation wrapper with an operation id and type, a shop id and the appointment
    /// data; the id, type and data are required.
    /// </summary>
    public sealed class AutoAppsAppointmentDto
    {
        /// <summary>
        /// Member names use snake_case in JSON, so each constructor parameter is bound by its
        /// JsonProperty name rather than its C# name.
        /// </summary>
        [JsonConstructor]
        public AutoAppsAppointmentDto(
            [JsonProperty("operation_id")]
            string operationId,
            [JsonProperty("operation_type")]
            string operationType,
            [JsonProperty("shop_id")]
            int shopId,
            [JsonProperty("data")]
            AutoAppsAppointmentData_Dto data)
        {
            // A missing operation_id, operation_type or data member fails deserialization at once
            // with ArgumentNullException.
            this.OperationId = operationId ?? throw new ArgumentNullException(nameof(operationId));
            this.OperationType = operationType ?? throw new ArgumentNullException(nameof(operationType));
            // ShopId is an int, so an absent shop_id deserializes as 0 instead of failing.
            this.ShopId = shopId;
            this.Data = data ?? throw new ArgumentNullException(nameof(data));
        }
        
        /// <summary>
        /// The operation ID.
        /// </summary>
        [JsonProperty("operation_id")]
        public string OperationId { get; }

        /// <summary>
        /// The operation type string that was requested.
        /// </summary>
        [JsonProperty("operation_type")]
        public string OperationType { get; }

        /// <summary>
        /// The Shop ID.
        /// </summary>
        [JsonProperty("shop_id")]
        public int ShopId { get; }

        /// <summary>
        /// The DTO with data pertaining to the appointment.
        /// </summary>
        [JsonProperty("data")]
        public AutoAppsAppointmentData_Dto Data { get; }

        /// <summary>
        /// Overflow members sent untransacted.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }

    /// <summary>
    /// Appointment fields in Shop Management form; only customer and vehicle numbers are required,
    /// and every other field may be omitted.
    /// </summary>
    public sealed class AutoAppsAppointmentData_Dto
    {
        /// <summary>
        /// Optional parameters take their defaults when the JSON omits a member, so a missing
        /// appointment_id stays null instead of 0.
        /// </summary>
        [JsonConstructor]
        public AutoAppsAppointmentData_Dto(
            [JsonProperty("cust_no")]
            string custNo,
            [JsonProperty("veh_no")]
            string vehNo,
            [JsonProperty("appointment_id")]
            int? appointmentId = default,
            [JsonProperty("date")]
            string date = null,
            [JsonProperty("time")]
            string time = null,
            [JsonProperty("hours")]
            double? hours = default,
            [JsonProperty("subject")]
            string subject = null,
            [JsonProperty("desc_lines")]
            string descLines = null,
            [JsonProperty("status")]
            string status = null)
        {
            this.AppointmentId = appointmentId;
            // Customer and vehicle numbers are the only required members, since the appointment is
            // tied to them.
            this.CustNo = custNo ?? throw new ArgumentNullException(nameof(custNo));
            this.VehNo = vehNo ?? throw new ArgumentNullException(nameof(vehNo));
            // Date and time stay as strings, unparsed, so they reach the other side in the same
            // form they arrived.
            this.Date = date;
            this.Time = time;
            this.Hours = hours;
            this.Subject = subject;
            this.DescLines = descLines;
            this.Status = status;
        }
        
        /// <summary>
        /// Appointment Number in Shop Management.
        /// </summary>
        [JsonProperty("appointment_id")]
        public int? AppointmentId { get; }

        /// <summary>
        /// Customer Number in Shop Management.
        /// </summary>
        [JsonProperty("cust_no")]
        public string CustNo { get; }

        /// <summary>
        /// Vehicle Number in Shop Management.
        /// </summary>
        [JsonProperty("veh_no")]
        public string VehNo { get; }

        /// <summary>
        /// Appointment date (date part only). This date must be determined correctly using the shop's time zone.
        /// </summary>
        [JsonProperty("date")]
        public string Date { get; }

        /// <summary>
        /// Appointment time (time part only).
        /// </summary>
        [JsonProperty("time")]
        public string Time { get; }

        /// <summary>
        /// The number of hours configured for the appointment.
        /// </summary>
        [JsonProperty("hours")]
        public double? Hours { get; }

        /// <summary>
        /// Subject / summary line.
        /// </summary>
        [JsonProperty("subject")]
        public string Subject { get; }

        /// <summary>
        /// Full description lines with embedded newlines.
        /// </summary>
        [JsonProperty("desc_lines")]
        public string DescLines { get; }

        /// <summary>
        /// Code that is associated with a different color within the Shop Management app.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; }

        /// <summary>
        /// Overflow members sent untransacted.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
