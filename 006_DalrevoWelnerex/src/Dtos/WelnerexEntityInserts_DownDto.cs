/*
 * Deserializes a list of appointment inserts into an immutable wrapper that rejects a null list or
 * null entries and exposes its size. Unknown JSON properties are kept in ExtensionData.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexEntityInserts_DownDto
    {
        [JsonProperty("appointmentInserts")]
        public IReadOnlyList<WelnerexAppointmentInsert_DownDto> AppointmentInserts { get; }

        /// <summary>
        /// Not written to JSON; an empty list gives 0.
        /// </summary>
        [JsonIgnore]
        public int TotalCount => AppointmentInserts.Count;

        [JsonConstructor]
        public WelnerexEntityInserts_DownDto(
            [JsonProperty("appointmentInserts")] IReadOnlyList<WelnerexAppointmentInsert_DownDto> appointmentInserts
        )
        {
            // A missing or null appointmentInserts key fails construction, while an empty array is
            // accepted.
            AppointmentInserts = appointmentInserts ?? throw new ArgumentNullException(nameof(appointmentInserts));
            if (appointmentInserts?.Any(i => i == null) ?? false)
            {
                throw new ArgumentException($"Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.", nameof(appointmentInserts));
            }
        }

        [JsonExtensionData]
        public IDictionary<string, Newtonsoft.Json.Linq.JToken> ExtensionData { get; set; }
    }
}
