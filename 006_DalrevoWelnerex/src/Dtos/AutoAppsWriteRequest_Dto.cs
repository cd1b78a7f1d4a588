using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrevo.Welnerex.Dtos
{
    /// <summary>
    /// Record of a queued write operation, covering the request, its outcome and the callback sent
    /// afterward.
    /// </summary>
    public sealed class AutoAppsWriteRequest_Dto
    {
        /// <summary>
        /// Operation id, entity type, operation and status are required, while payloads, callback
        /// details and completion times stay null until set.
        /// </summary>
        [JsonConstructor]
        public AutoAppsWriteRequest_Dto(
            [JsonProperty("operation_id")]
            string operationId,
            [JsonProperty("shop_db_id")]
            int shopDbId,
            [JsonProperty("entity_type")]
            string entityType,
            [JsonProperty("operation")]
            string operation,
            [JsonProperty("status")]
            string status,
            [JsonProperty("queued_at")]
            DateTime queuedAt,
            [JsonProperty("request_payload")]
            string requestPayload = null,
            [JsonProperty("response_data")]
            string responseData = null,
            [JsonProperty("error_message")]
            string errorMessage = null,
            [JsonProperty("callback_status")]
            string callbackStatus = null,
            [JsonProperty("callback_attempts")]
            int? callbackAttempts = default,
            [JsonProperty("callback_payload")]
            string callbackPayload = null,
            [JsonProperty("callback_response_data")]
            string callbackResponseData = null,
            [JsonProperty("completed_at")]
            DateTime? completedAt = default,
            [JsonProperty("callback_sent_at")]
            DateTime? callbackSentAt = default)
        {
            this.OperationId = operationId ?? throw new ArgumentNullException(nameof(operationId));
            // ShopDbId and QueuedAt are value types, so when absent they become 0 and
            // DateTime.MinValue instead of throwing.
            this.ShopDbId = shopDbId;
            this.EntityType = entityType ?? throw new ArgumentNullException(nameof(entityType));
            this.Operation = operation ?? throw new ArgumentNullException(nameof(operation));
            this.Status = status ?? throw new ArgumentNullException(nameof(status));
            // Payloads are stored as raw strings, so the JSON inside them is not parsed or checked
            // here.
            this.RequestPayload = requestPayload;
            this.ResponseData = responseData;
            this.ErrorMessage = errorMessage;
            this.CallbackStatus = callbackStatus;
            // Null callback attempts means the count was not supplied, which differs from an
            // explicit 0.
            this.CallbackAttempts = callbackAttempts;
            this.CallbackPayload = callbackPayload;
            this.CallbackResponseData = callbackResponseData;
            // The DateTime members are stored as received, with no conversion to UTC here.
            this.QueuedAt = queuedAt;
            this.CompletedAt = completedAt;
            this.CallbackSentAt = callbackSentAt;
        }

        /// <summary>
        /// The operation ID.
        /// </summary>
        [JsonProperty("operation_id")]
        public string OperationId { get; }

        /// <summary>
        /// The Shop DB ID.
        /// </summary>
        [JsonProperty("shop_db_id")]
        public int ShopDbId { get; }

        /// <summary>
        /// The entity type string that was requested.
        /// </summary>
        [JsonProperty("entity_type")]
        public string EntityType { get; }

        /// <summary>
        /// The type of operation string that was requested.
        /// </summary>
        [JsonProperty("operation")]
        public string Operation { get; }

        /// <summary>
        /// A string indicating the status of the operation.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; }

        /// <summary>
        /// The data sent by the caller.
        /// </summary>
        [JsonProperty("request_payload")]
        public string RequestPayload { get; }

        /// <summary>
        /// The data returned to the caller from the Auto-Apps API.
        /// </summary>
        [JsonProperty("response_data")]
        public string ResponseData { get; }

        /// <summary>
        /// The error message returned to the caller when the operation completed with an error.
        /// </summary>
        [JsonProperty("error_message")]
        public string ErrorMessage { get; }

        /// <summary>
        /// The status of the call to the callback URI.
        /// </summary>
        [JsonProperty("callback_status")]
        public string CallbackStatus { get; }

        /// <summary>
        /// The number of attempts that were made on the callback.
        /// </summary>
        [JsonProperty("callback_attempts")]
        public int? CallbackAttempts { get; }

        /// <summary>
        /// The data sent to the callback URI.
        /// </summary>
        [JsonProperty("callback_payload")]
        public string CallbackPayload { get; }

        /// <summary>
        /// The data returned from the callback URI.
        /// </summary>
        [JsonProperty("callback_response_data")]
        public string CallbackResponseData { get; }

        /// <summary>
        /// The date time in UTC when the operation was queued.
        /// </summary>
        [JsonProperty("queued_at")]
        public DateTime QueuedAt { get; }

        /// <summary>
        /// The date time in UTC when the operation completed.
        /// </summary>
        [JsonProperty("completed_at")]
        public DateTime? CompletedAt { get; }

        /// <summary>
        /// The date time in UTC when the callback was sent.
        /// </summary>
        [JsonProperty("callback_sent_at")]
        public DateTime? CallbackSentAt { get; }

        /// <summary>
        /// Overflow members sent untransacted.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
