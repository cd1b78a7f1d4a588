using System;
using System.Net.Http;
using Newtonsoft.Json;
using VelsaVel.Data.WebServices.ShopMonkey.Types;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
    /// <summary>
    /// A short status reference carrying only id and name. Both are read-only, and a null name
    /// throws during deserialization.
    /// </summary>
    public sealed class WorkflowStatusRef : BaseDto {
        [JsonConstructor]
        public WorkflowStatusRef([JsonProperty("id")] SMWorkflowStatusId workflowStatusId, [JsonProperty("name")] string name) {
            WorkflowStatusId = workflowStatusId;
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }
        [JsonProperty("id")]
        public SMWorkflowStatusId WorkflowStatusId { get; }
        // The name of the status.
        [JsonProperty("name")]
        public string Name { get; }
    }

    /// <summary>
    /// The full workflow status. The name is required and fixed, while the id, unlike the one in
    /// WorkflowStatusRef, is settable.
    /// </summary>
    public sealed class WorkflowStatus : BaseDto {
        [JsonConstructor]
        public WorkflowStatus([JsonProperty("id")] SMWorkflowStatusId workflowStatusId, [JsonProperty("name")] string name) {
            WorkflowStatusId = workflowStatusId;
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }
        [JsonProperty("id")]
        public SMWorkflowStatusId WorkflowStatusId { get; set; }
        // The name of the status.
        [JsonProperty("name")]
        public string Name { get; }
        // A timestamp indicating when the status was created.
        [JsonProperty("createdDate")]
        public DateTime CreatedDate { get; set; }
        // A timestamp indicating when the status was last updated.
        [JsonProperty("updatedDate")]
        public DateTime? UpdatedDate { get; set; }
        // Company ID of the status. Returned for synced statuses.
        [JsonProperty("companyId")]
        public string CompanyId { get; set; }
        // Location ID of the status. Returned for synced statuses.
        [JsonProperty("locationId")]
        public string LocationId { get; set; }
        // The position of the status in the workflow. This determines the order the statuses
        // appear in the interface.
        [JsonProperty("position")]
        public long Position { get; set; }
        // The number of days after which the order should be archived.
        [JsonProperty("daysToArchive")]
        public int DaysToArchive { get; set; }
        // If set to true, the order should be archived if the order is inactive for longer
        // than the configured days.
        [JsonProperty("archiveWhenInactive")]
        public bool ArchiveWhenInactive { get; set; }
        // If set to true, the status is part of the invoicing workflow.
        [JsonProperty("invoiceWorkflow")]
        public bool InvoiceWorkflow { get; set; }
    }
}
