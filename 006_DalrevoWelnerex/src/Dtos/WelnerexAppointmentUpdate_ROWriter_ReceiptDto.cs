/*
 * Receipt for an appointment update that pairs two row version numbers with the resulting
 * appointment snapshot. current is required, and a null there makes the constructor throw.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexAppointmentUpdate_ROWriter_ReceiptDto
    {
        [JsonProperty("rowVersionDown")]
        public long RowVersionDown { get; }

        [JsonProperty("rowVersionBefore")]
        public long RowVersionBefore { get; }

        [JsonProperty("current")]
        public WelnerexAppointment_ROWriter_UpDto Current { get; }

        [JsonConstructor]
        public WelnerexAppointmentUpdate_ROWriter_ReceiptDto(
            [JsonProperty("rowVersionDown")] long rowVersionDown,
            [JsonProperty("rowVersionBefore")] long rowVersionBefore,
            [JsonProperty("current")] WelnerexAppointment_ROWriter_UpDto current)
        {
            // Both versions are copied without comparison or checks, and an absent key leaves 0,
            // so any relationship between them is left to the caller.
            RowVersionDown = rowVersionDown;
            RowVersionBefore = rowVersionBefore;
            Current = current ?? throw new ArgumentNullException(nameof(current));
        }

        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
