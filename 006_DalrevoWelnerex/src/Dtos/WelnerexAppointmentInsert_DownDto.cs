using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Dalrevo.Welnerex.Dtos
{
    /// <summary>
    /// A single appointment insert. OperationId is the only value the constructor requires.
    /// </summary>
    public sealed class WelnerexAppointmentInsert_DownDto
    {
        /// <summary>
        /// The WCF WelnerexEntitiesSync_Down2 Synchronize client must [optionally] pass each Operation ID back to the service after the entire set --
        /// so it knows what went well, and what didn't with a response payload from the HttpClient/store-side -- which can be acted on in various ways.
        /// All appointment inserts _must_ have one of these.
        /// </summary>
        [JsonProperty("operationId")]
        public string OperationId { get; }
        
        /// <summary>
        /// Only populated under certain circumstances.
        /// </summary>
        [JsonProperty("welnerexAppointmentId")]
        public int WelnerexAppointmentId { get; }
        
        /// <summary>
        /// Only populated under certain circumstances.
        /// </summary>
        [JsonProperty("welnerexAppointmentVersion")]
        public long WelnerexAppointmentVersion { get; }
        
        [JsonProperty("forROWriter")]
        public WelnerexAppointmentInsert_ROWriter_DownDto ForROWriter { get; }

        /// <summary>
        /// welnerexAppointmentId and welnerexAppointmentVersion are value types, so an absent field binds
        /// as 0 and cannot be told apart from an explicit 0.
        /// </summary>
        [JsonConstructor]
        public WelnerexAppointmentInsert_DownDto(
              [JsonProperty("operationId")] string operationId
            , [JsonProperty("welnerexAppointmentId")] int welnerexAppointmentId
            , [JsonProperty("welnerexAppointmentVersion")] long welnerexAppointmentVersion
            , [JsonProperty("forROWriter")] WelnerexAppointmentInsert_ROWriter_DownDto forROWriter = null
        )
        {
            // A null operationId throws, but an empty string is accepted. Uniqueness across a
            // batch is not checked.
            OperationId = operationId ?? throw new ArgumentNullException(nameof(operationId));
            WelnerexAppointmentId = welnerexAppointmentId;
            WelnerexAppointmentVersion = welnerexAppointmentVersion;
            // ForROWriter may be null.
            ForROWriter = forROWriter;
        }

        /// <summary>
        /// Keeps undeclared JSON fields across a round trip.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, Newtonsoft.Json.Linq.JToken> ExtensionData { get; set; }
    }
}
