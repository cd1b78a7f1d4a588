/*
 * One work order update request: the work order id and version, plus the optional ForROWriter
 * payload, which is null when forROWriter is absent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexWorkOrderUpdate_DownDto
    {
        [JsonProperty("welnerexWorkOrderId")]
        public int WelnerexWorkOrderId { get; }

        [JsonProperty("welnerexWorkOrderVersion")]
        public long WelnerexWorkOrderVersion { get; }

        [JsonProperty("forROWriter")]
        public WelnerexWorkOrderUpdate_ROWriter_DownDto ForROWriter { get; }

        [JsonConstructor]
        public WelnerexWorkOrderUpdate_DownDto(
            [JsonProperty("welnerexWorkOrderId")] int welnerexWorkOrderId,
            [JsonProperty("welnerexWorkOrderVersion")] long welnerexWorkOrderVersion,
            [JsonProperty("forROWriter")] WelnerexWorkOrderUpdate_ROWriter_DownDto forROWriter = default)
        {
            // Nothing is validated. Missing id and version keys give 0, and ForROWriter is kept as
            // given, null included.
            WelnerexWorkOrderId = welnerexWorkOrderId;
            WelnerexWorkOrderVersion = welnerexWorkOrderVersion;
            ForROWriter = forROWriter;
        }

        /// <summary>
        /// Unmatched JSON keys are kept here and written back on serialization.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
