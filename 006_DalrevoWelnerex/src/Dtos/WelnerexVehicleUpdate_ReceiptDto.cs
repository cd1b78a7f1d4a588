/*
 * Per-vehicle update receipt read through the attributed constructor. Nothing is required: the id
 * and version fall back to 0, and timing, error and FromROWriter fall back to null when absent. A
 * receipt may therefore carry an error, a FromROWriter result, both or neither.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexVehicleUpdate_ReceiptDto : IEntityRcptDto<WelnerexEntityUpdate_ReceiptErrorDto>
    {
        [JsonProperty("welnerexVehicleId")]
        public int WelnerexVehicleId { get; }

        [JsonProperty("welnerexVehicleVersion")]
        public long WelnerexVehicleVersion { get; }

        [JsonProperty("timeTakenMS")]
        public int? TimeTakenMS { get; }

        [JsonProperty("error")]
        public WelnerexEntityUpdate_ReceiptErrorDto Error { get; }

        [JsonProperty("fromROWriter")]
        public WelnerexVehicleUpdate_ROWriter_ReceiptDto FromROWriter { get; }

        [JsonConstructor]
        public WelnerexVehicleUpdate_ReceiptDto(
            [JsonProperty("welnerexVehicleId")] int welnerexVehicleId,
            [JsonProperty("welnerexVehicleVersion")] long welnerexVehicleVersion,
            [JsonProperty("timeTakenMS")] int? timeTakenMS = default,
            [JsonProperty("error")] WelnerexEntityUpdate_ReceiptErrorDto error = default,
            [JsonProperty("fromROWriter")] WelnerexVehicleUpdate_ROWriter_ReceiptDto fromROWriter = default)
        {
            WelnerexVehicleId = welnerexVehicleId;
            WelnerexVehicleVersion = welnerexVehicleVersion;
            // TimeTakenMS is nullable, so a receipt with no timing can be told apart from one that
            // reports 0 milliseconds.
            TimeTakenMS = timeTakenMS;
            Error = error;
            FromROWriter = fromROWriter;
        }

        /// <summary>
        /// Unknown receipt keys are kept here for a round trip.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
