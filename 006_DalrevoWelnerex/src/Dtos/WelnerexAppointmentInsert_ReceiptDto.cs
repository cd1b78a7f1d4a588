/*
 * Per-appointment insert receipt read through the attributed constructor. operationId,
 * welnerexAppointmentId and welnerexAppointmentVersion have no defaults. The timing, the error and
 * the nested FromROWriter receipt stay null when the JSON omits them, so callers check Error and
 * FromROWriter before use.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    public sealed class WelnerexAppointmentInsert_ReceiptDto : IEntityRcptDto<WelnerexEntityUpdate_ReceiptErrorDto>
    {
        [JsonProperty("operationId")]
        public string OperationId { get; }

        [JsonProperty("welnerexAppointmentId")]
        public int WelnerexAppointmentId { get; }

        [JsonProperty("welnerexAppointmentVersion")]
        public long WelnerexAppointmentVersion { get; }

        [JsonProperty("timeTakenMS")]
        public int? TimeTakenMS { get; }

        [JsonProperty("error")]
        public WelnerexEntityUpdate_ReceiptErrorDto Error { get; }

        [JsonProperty("fromROWriter")]
        public WelnerexAppointmentInsert_ROWriter_ReceiptDto FromROWriter { get; }

        [JsonConstructor]
        public WelnerexAppointmentInsert_ReceiptDto(
            [JsonProperty("operationId")] string operationId,
            [JsonProperty("welnerexAppointmentId")] int welnerexAppointmentId,
            [JsonProperty("welnerexAppointmentVersion")] long welnerexAppointmentVersion,
            [JsonProperty("timeTakenMS")] int? timeTakenMS = default,
            [JsonProperty("error")] WelnerexEntityUpdate_ReceiptErrorDto error = default,
            [JsonProperty("fromROWriter")] WelnerexAppointmentInsert_ROWriter_ReceiptDto fromROWriter = default)
        {
            // operationId is the only required reference, and a null here makes the constructor
            // throw; the update receipts carry no operation id at all.
            OperationId = operationId ?? throw new ArgumentNullException(nameof(operationId));

            // Absent ids and versions become 0 because int and long cannot be null.
            WelnerexAppointmentId = welnerexAppointmentId;
            WelnerexAppointmentVersion = welnerexAppointmentVersion;

            TimeTakenMS = timeTakenMS;
            Error = error;
            FromROWriter = fromROWriter;
        }

        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
