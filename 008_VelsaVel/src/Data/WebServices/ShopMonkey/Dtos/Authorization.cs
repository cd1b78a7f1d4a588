/*
 * Carries one authorization record read by Newtonsoft.Json: each property binds to the JSON key
 * named in its attribute, and keys with no matching property are kept in the ExtensionData
 * dictionary inherited from BaseDto.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
	public class Authorization : BaseDto {
		[JsonProperty("id")] public string Id { get; set; }

		[JsonProperty("createdDate")] public DateTime CreatedDate { get; set; }

		/// <summary>
		/// Nullable, so an absent or null updatedDate stays null, whereas the non-nullable
		/// CreatedDate and Date fall back to DateTime.MinValue when their key is absent.
		/// </summary>
		[JsonProperty("updatedDate")] public DateTime? UpdatedDate { get; set; }

		[JsonProperty("companyId")] public string CompanyId { get; set; }

		[JsonProperty("locationId")] public string LocationId { get; set; }

		[JsonProperty("orderId")] public string OrderId { get; set; }

		[JsonProperty("date")] public DateTime Date { get; set; }

		[JsonProperty("serviceWriterId")] public string ServiceWriterId { get; set; }

		[JsonProperty("customerId")] public string CustomerId { get; set; }

		[JsonProperty("method")] public string Method { get; set; }

		[JsonProperty("authorizedCostCents")] public int AuthorizedCostCents { get; set; }

		[JsonProperty("note")] public string Note { get; set; }
	}
}
