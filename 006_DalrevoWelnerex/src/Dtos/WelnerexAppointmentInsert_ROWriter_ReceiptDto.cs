/*
 * Receipt for an appointment insert that wraps the resulting appointment snapshot under the JSON
 * key current. A null or missing current makes the constructor throw, so a constructed receipt
 * always has a snapshot.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexAppointmentInsert_ROWriter_ReceiptDto
    {
        [JsonProperty("current")]
        public WelnerexAppointment_ROWriter_UpDto Current { get; }

        [JsonConstructor]
        public WelnerexAppointmentInsert_ROWriter_ReceiptDto(
            [JsonProperty("current")] WelnerexAppointment_ROWriter_UpDto current)
        {
            Current = current ?? throw new ArgumentNullException(nameof(current));
        }

        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
