using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    /// <summary>
    /// Result of one write operation, echoing its operation id with a status string and the
    /// affected row GUID.
    /// </summary>
    public sealed class AutoAppsWriteResult
    {
        /// <summary>
        /// Operation id and status are required, and the error code and message are optional.
        /// </summary>
        [JsonConstructor]
        public AutoAppsWriteResult(
            [JsonProperty("operation_id")]
            string operationId,
            [JsonProperty("status")]
            string status,
            [JsonProperty("row_GUID")]
            Guid rowGuid,
            [JsonProperty("error_code")]
            string errorCode = null,
            [JsonProperty("error_message")]
            string errorMessage = null)
        {
            this.OperationId = operationId ?? throw new ArgumentNullException(nameof(operationId));
            this.Status = status ?? throw new ArgumentNullException(nameof(status));
            // A missing row_GUID deserializes as Guid.Empty rather than failing.
            this.RowGuid = rowGuid;
            this.ErrorCode = errorCode;
            // The error fields are stored as given, so they may be set even when the status is not
            // an error.
            this.ErrorMessage = errorMessage;
        }
        
        /// <summary>
        /// The operation ID supplied from the write request.
        /// </summary>
        [JsonProperty("operation_id")]
        public string OperationId { get; }

        /// <summary>
        /// The status of the operation (success, busy, conflict, error).
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; }

        /// <summary>
        /// The row_GUID value of the client_specific table row that was updated.
        /// </summary>
        [JsonProperty("row_GUID")]
        public Guid RowGuid { get; }

        /// <summary>
        /// Computer-readable code for the error.
        /// </summary>
        [JsonProperty("error_code")]
        public string ErrorCode { get; }

        /// <summary>
        /// If there was an error while processing the job, the error message.
        /// </summary>
        [JsonProperty("error_message")]
        public string ErrorMessage { get; }

        /// <summary>
        /// Overflow members sent untransacted.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
