/*
 * Receipt for a work order update: the status before the update, two row versions and the
 * resulting work order snapshot under current. It carries statusBefore, which the vehicle and
 * appointment update receipts do not.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexWorkOrderUpdate_ROWriter_ReceiptDto
    {
        [JsonProperty("statusBefore")]
        public string StatusBefore { get; }

        [JsonProperty("rowVersionDown")]
        public long RowVersionDown { get; }

        [JsonProperty("rowVersionBefore")]
        public long RowVersionBefore { get; }

        [JsonProperty("current")]
        public WelnerexWorkOrder_ROWriter_UpDto Current { get; }

        [JsonConstructor]
        public WelnerexWorkOrderUpdate_ROWriter_ReceiptDto(
            [JsonProperty("statusBefore")] string statusBefore,
            [JsonProperty("rowVersionDown")] long rowVersionDown,
            [JsonProperty("rowVersionBefore")] long rowVersionBefore,
            [JsonProperty("current")] WelnerexWorkOrder_ROWriter_UpDto current)
        {
            // statusBefore may be null, and the versions default to 0 when missing. Only current
            // is required; a null there throws ArgumentNullException.
            StatusBefore = statusBefore;
            RowVersionDown = rowVersionDown;
            RowVersionBefore = rowVersionBefore;
            Current = current ?? throw new ArgumentNullException(nameof(current));
        }

        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
