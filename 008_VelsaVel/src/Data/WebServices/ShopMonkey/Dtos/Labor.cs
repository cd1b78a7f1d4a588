/*
 * Holds one labor line of an order, bound from JSON by Newtonsoft.Json with unmapped keys kept in
 * the inherited ExtensionData. Money is carried as integer cents, and the related category, labor
 * matrix and labor rate arrive both as ids and as nested objects of their own DTO types. The class
 * only stores these values and computes no totals.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
	public class Labor : BaseDto {
		[JsonProperty("id")] public string Id { get; set; }

		[JsonProperty("createdDate")] public DateTime CreatedDate { get; set; }

		[JsonProperty("updatedDate")] public DateTime? UpdatedDate { get; set; }

		[JsonProperty("companyId")] public string CompanyId { get; set; }

		[JsonProperty("locationId")] public string LocationId { get; set; }

		[JsonProperty("serviceId")] public string ServiceId { get; set; }

		[JsonProperty("orderId")] public string OrderId { get; set; }

		/// <summary>
		/// Both discount forms are stored side by side and DiscountValueType is left as a raw
		/// string; nothing here picks which one applies.
		/// </summary>
		[JsonProperty("discountCents")] public int DiscountCents { get; set; }

		[JsonProperty("discountPercent")] public int DiscountPercent { get; set; }

		[JsonProperty("discountValueType")] public string DiscountValueType { get; set; }

		[JsonProperty("name")] public string Name { get; set; }

		/// <summary>
		/// Hours is int while CostHours is double?, so only the cost-side hours can hold a fraction
		/// in this model.
		/// </summary>
		[JsonProperty("hours")] public int Hours { get; set; }

		[JsonProperty("rateCents")] public int RateCents { get; set; }

		[JsonProperty("rateId")] public string RateId { get; set; }

		[JsonProperty("technicianId")] public string TechnicianId { get; set; }

		[JsonProperty("showHours")] public bool ShowHours { get; set; }

		[JsonProperty("showNote")] public bool ShowNote { get; set; }

		[JsonProperty("ordinal")] public int Ordinal { get; set; }

		/// <summary>
		/// The three cost fields are nullable and stay null when absent, unlike the int fields
		/// above, which read 0 when their key is missing.
		/// </summary>
		[JsonProperty("costHours")] public double? CostHours { get; set; }

		[JsonProperty("costRateCents")] public int? CostRateCents { get; set; }

		[JsonProperty("costTotalCents")] public int? CostTotalCents { get; set; }

		[JsonProperty("multiplier")] public int Multiplier { get; set; }

		[JsonProperty("multiplierType")] public string MultiplierType { get; set; }

		[JsonProperty("note")] public string Note { get; set; }

		[JsonProperty("completed")] public bool Completed { get; set; }

		[JsonProperty("completedDate")] public DateTime? CompletedDate { get; set; }

		[JsonProperty("categoryId")] public string CategoryId { get; set; }

		[JsonProperty("skillRequired")] public string SkillRequired { get; set; }

		[JsonProperty("skillRequiredDescription")] public string SkillRequiredDescription { get; set; }

		[JsonProperty("taxable")] public bool Taxable { get; set; }

		[JsonProperty("laborMatrixId")] public string LaborMatrixId { get; set; }

		[JsonProperty("laborMatrixDate")] public DateTime? LaborMatrixDate { get; set; }

		[JsonProperty("applicationId")] public string ApplicationId { get; set; }

		[JsonProperty("sourceItemId")] public string SourceItemId { get; set; }

		[JsonProperty("category")] public Category Category { get; set; }

		[JsonProperty("laborMatrix")] public LaborMatrix LaborMatrix { get; set; }

		[JsonProperty("laborRate")] public LaborRate LaborRate { get; set; }
	}
}
