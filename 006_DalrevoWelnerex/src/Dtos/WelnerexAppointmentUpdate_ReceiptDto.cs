/*
 * Per-appointment update receipt read through the attributed constructor, with the same shape as
 * the vehicle and work order update receipts. No argument is checked, so any property may hold its
 * default: 0 for the id and version, and null for timing, error and FromROWriter when they are
 * absent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexAppointmentUpdate_ReceiptDto : IEntityRcptDto<WelnerexEntityUpdate_ReceiptErrorDto>
    {
        [JsonProperty("welnerexAppointmentId")]
        public int WelnerexAppointmentId { get; }

        [JsonProperty("welnerexAppointmentVersion")]
        public long WelnerexAppointmentVersion { get; }

        [JsonProperty("timeTakenMS")]
        public int? TimeTakenMS { get; }

        [JsonProperty("error")]
        public WelnerexEntityUpdate_ReceiptErrorDto Error { get; }

        [JsonProperty("fromROWriter")]
        public WelnerexAppointmentUpdate_ROWriter_ReceiptDto FromROWriter { get; }

        [JsonConstructor]
        public WelnerexAppointmentUpdate_ReceiptDto(
            [JsonProperty("welnerexAppointmentId")] int welnerexAppointmentId,
            [JsonProperty("welnerexAppointmentVersion")] long welnerexAppointmentVersion,
            [JsonProperty("timeTakenMS")] int? timeTakenMS = default,
            [JsonProperty("error")] WelnerexEntityUpdate_ReceiptErrorDto error = default,
            [JsonProperty("fromROWriter")] WelnerexAppointmentUpdate_ROWriter_ReceiptDto fromROWriter = default)
        {
            WelnerexAppointmentId = welnerexAppointmentId;
            WelnerexAppointmentVersion = welnerexAppointmentVersion;
            // A receipt may carry Error, FromROWriter, both or neither. The constructor enforces
            // no relationship between them, so consumers test each for null.
            TimeTakenMS = timeTakenMS;
            Error = error;
            FromROWriter = fromROWriter;
        }

        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
