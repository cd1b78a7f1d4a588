/*
 * Receipt for a vehicle update: two row versions plus the vehicle snapshot under current, which
 * the constructor requires.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexVehicleUpdate_ROWriter_ReceiptDto
    {
        [JsonProperty("rowVersionDown")]
        public long RowVersionDown { get; }

        [JsonProperty("rowVersionBefore")]
        public long RowVersionBefore { get; }

        [JsonProperty("current")]
        public WelnerexVehicle_ROWriter_UpDto Current { get; }

        [JsonConstructor]
        public WelnerexVehicleUpdate_ROWriter_ReceiptDto(
            [JsonProperty("rowVersionDown")] long rowVersionDown,
            [JsonProperty("rowVersionBefore")] long rowVersionBefore,
            [JsonProperty("current")] WelnerexVehicle_ROWriter_UpDto current)
        {
            // Both row versions are stored unchecked and default to 0 when missing. Only current
            // is required; a null there throws ArgumentNullException, so deserialization fails.
            RowVersionDown = rowVersionDown;
            RowVersionBefore = rowVersionBefore;
            Current = current ?? throw new ArgumentNullException(nameof(current));
        }

        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
