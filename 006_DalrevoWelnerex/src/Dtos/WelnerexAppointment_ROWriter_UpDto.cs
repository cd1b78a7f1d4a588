using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Dalrevo.Welnerex.Dtos
{
    /// <summary>
    /// RO Writer copy of an appointment with the row identity and version used to match the remote
    /// row.
    /// </summary>
    public sealed class WelnerexAppointment_ROWriter_UpDto
    {
        /// <summary>
        /// All parameters lack defaults, yet only customer and vehicle numbers are checked for
        /// null; time, description, subject and status may still be null.
        /// </summary>
        [JsonConstructor]
        public WelnerexAppointment_ROWriter_UpDto(
            [JsonProperty("custNo")] string custNo,
            [JsonProperty("vehNo")] string vehNo,
            [JsonProperty("csGuid")] Guid csGuid,
            [JsonProperty("licNo")] int licNo,
            [JsonProperty("rowGuid")] Guid rowGuid,
            [JsonProperty("roVersion")] long roVersion,
            [JsonProperty("date")] DateTime date,
            [JsonProperty("hours")] double? hours,
            [JsonProperty("time")] string time,
            [JsonProperty("descLines")] string descLines,
            [JsonProperty("subject")] string subject,
            [JsonProperty("status")] string status) {
            this.CustNo = custNo ?? throw new ArgumentNullException(nameof(custNo));
            this.VehNo = vehNo ?? throw new ArgumentNullException(nameof(vehNo));
            // GUID and numeric members are value types, so absent ones arrive as Guid.Empty or 0
            // instead of failing.
            this.CSGuid = csGuid;
            this.LicNo = licNo;
            this.RowGuid = rowGuid;
            // The remote row version is carried as a long, so the value is kept exactly as sent.
            this.ROVersion = roVersion;
            this.Date = date;
            this.Hours = hours;
            this.Time = time;
            this.DescLines = descLines;
            this.Subject = subject;
            this.Status = status;
        }

        /// <summary>
        /// Customer number.
        /// </summary>
        [JsonProperty("custNo")]
        public string CustNo { get; }

        /// <summary>
        /// Vehicle number.
        /// </summary>
        [JsonProperty("vehNo")]
        public string VehNo { get; }

        /// <summary>
        /// Expected customer sub-row (from Shop Management).
        /// </summary>
        [JsonProperty("csGuid")]
        public Guid CSGuid { get; }

        /// <summary>
        /// Expected vehicle sub-row (from Shop Management).
        /// </summary>
        [JsonProperty("licNo")]
        public int LicNo { get; }

        /// <summary>
        /// The RowGuid of the appointment in ROWriter.
        /// </summary>
        [JsonProperty("rowGuid")]
        public Guid RowGuid { get; }
        
        /// <summary>
        /// The RowVersion of the remote appointment.
        /// </summary>
        [JsonProperty("roVersion")]
        public long ROVersion { get; }

        /// <summary>
        /// The date of the appointment.
        /// </summary>
        [JsonProperty("date")]
        public DateTime Date { get; }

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
        /// The status of the appointment.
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
