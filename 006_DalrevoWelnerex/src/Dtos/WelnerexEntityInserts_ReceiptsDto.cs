/*
 * Wraps the list of appointment insert receipts. The constructor rejects a null list and any null
 * element, so code reading AppointmentsInsertsReceipts can index it without null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexEntityInserts_ReceiptsDto
    {
        [JsonProperty("appointmentsInsertsReceipts")]
        public IReadOnlyList<WelnerexAppointmentInsert_ReceiptDto> AppointmentsInsertsReceipts { get; }

        /// <summary>
        /// Computed from the list and left out of the JSON; an empty list gives 0.
        /// </summary>
        [JsonIgnore]
        public int TotalCount => AppointmentsInsertsReceipts.Count;

        [JsonConstructor]
        public WelnerexEntityInserts_ReceiptsDto(
            [JsonProperty("appointmentsInsertsReceipts")]
                IReadOnlyList<WelnerexAppointmentInsert_ReceiptDto> appointmentsInsertsReceipts)
        {
            AppointmentsInsertsReceipts = appointmentsInsertsReceipts
                ?? throw new ArgumentNullException(nameof(appointmentsInsertsReceipts));

            // Any stops at the first null, so a list of 4 receipts whose third entry is null
            // throws ArgumentException after checking three items.
            if (appointmentsInsertsReceipts.Any(i => i == null))
                throw new ArgumentException(
                    "Collection cannot contain null entries, but at least 1 null was encountered in this parameter argument.", nameof(appointmentsInsertsReceipts));
        }

        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
