/*
 * One vehicle update request: the vehicle id and version, plus an optional ForROWriter payload
 * that is null when the JSON omits forROWriter.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexVehicleUpdate_DownDto
    {
        [JsonProperty("welnerexVehicleId")]
        public int WelnerexVehicleId { get; }

        [JsonProperty("welnerexVehicleVersion")]
        public long WelnerexVehicleVersion { get; }

        [JsonProperty("forROWriter")]
        public WelnerexVehicleUpdate_ROWriter_DownDto ForROWriter { get; }

        [JsonConstructor]
        public WelnerexVehicleUpdate_DownDto(
            [JsonProperty("welnerexVehicleId")] int welnerexVehicleId,
            [JsonProperty("welnerexVehicleVersion")] long welnerexVehicleVersion,
            [JsonProperty("forROWriter")] WelnerexVehicleUpdate_ROWriter_DownDto forROWriter = default)
        {
            // No value is validated. Absent id and version keys leave 0, and a JSON null for
            // forROWriter is stored as null.
            WelnerexVehicleId = welnerexVehicleId;
            WelnerexVehicleVersion = welnerexVehicleVersion;
            ForROWriter = forROWriter;
        }

        /// <summary>
        /// Unmatched keys are kept here and written out again on serialization.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
