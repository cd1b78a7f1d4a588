/*
 * Per-work-order update receipt read through the attributed constructor. Only the id and version
 * lack defaults. timeTakenMS, error and fromROWriter stay null when the JSON omits them, so
 * consumers test Error and FromROWriter before reading them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexWorkOrderUpdate_ReceiptDto : IEntityRcptDto<WelnerexEntityUpdate_ReceiptErrorDto>
    {
        [JsonProperty("welnerexWorkOrderId")]
        public int WelnerexWorkOrderId { get; }

        [JsonProperty("welnerexWorkOrderVersion")]
        public long WelnerexWorkOrderVersion { get; }

        [JsonProperty("timeTakenMS")]
        public int? TimeTakenMS { get; }

        [JsonProperty("error")]
        public WelnerexEntityUpdate_ReceiptErrorDto Error { get; }

        [JsonProperty("fromROWriter")]
        public WelnerexWorkOrderUpdate_ROWriter_ReceiptDto FromROWriter { get; }

        [JsonConstructor]
        public WelnerexWorkOrderUpdate_ReceiptDto(
            [JsonProperty("welnerexWorkOrderId")] int welnerexWorkOrderId,
            [JsonProperty("welnerexWorkOrderVersion")] long welnerexWorkOrderVersion,
            [JsonProperty("timeTakenMS")] int? timeTakenMS = default,
            [JsonProperty("error")] WelnerexEntityUpdate_ReceiptErrorDto error = default,
            [JsonProperty("fromROWriter")] WelnerexWorkOrderUpdate_ROWriter_ReceiptDto fromROWriter = default)
        {
            // No checks run, so an absent id or version becomes 0.
            WelnerexWorkOrderId = welnerexWorkOrderId;
            WelnerexWorkOrderVersion = welnerexWorkOrderVersion;
            TimeTakenMS = timeTakenMS;
            // Error and FromROWriter are independent; the constructor accepts both set, one set or
            // neither.
            Error = error;
            FromROWriter = fromROWriter;
        }

        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
