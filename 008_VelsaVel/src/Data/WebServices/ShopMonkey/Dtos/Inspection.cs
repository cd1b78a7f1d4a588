/*
 * Holds one inspection attached to an order, with its creator, template, completion state and
 * display position, bound from JSON by Newtonsoft.Json.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
	public class Inspection : BaseDto {
		[JsonProperty("id")] public string Id { get; set; }

		[JsonProperty("createdDate")] public DateTime CreatedDate { get; set; }

		[JsonProperty("updatedDate")] public DateTime? UpdatedDate { get; set; }

		[JsonProperty("companyId")] public string CompanyId { get; set; }

		[JsonProperty("locationId")] public string LocationId { get; set; }

		[JsonProperty("orderId")] public string OrderId { get; set; }

		[JsonProperty("name")] public string Name { get; set; }

		[JsonProperty("createdById")] public string CreatedById { get; set; }

		[JsonProperty("templateId")] public string TemplateId { get; set; }

		[JsonProperty("completed")] public bool Completed { get; set; }

		/// <summary>
		/// Completion is split over a flag and a nullable date and id; nothing here makes them
		/// agree, so a reader should check Completed rather than assume CompletedDate is set.
		/// </summary>
		[JsonProperty("completedDate")] public DateTime? CompletedDate { get; set; }

		[JsonProperty("completedById")] public string CompletedById { get; set; }

		/// <summary>
		/// A plain int, so an absent ordinal key yields 0.
		/// </summary>
		[JsonProperty("ordinal")] public int Ordinal { get; set; }
	}
}
