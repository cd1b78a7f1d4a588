/*
 * Holds one customer email address with its subscription and primary flags, bound from JSON by
 * Newtonsoft.Json.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
	public class CustomerEmail : BaseDto {
		[JsonProperty("id")] public string Id { get; set; }

		[JsonProperty("createdDate")] public DateTime CreatedDate { get; set; }

		[JsonProperty("updatedDate")] public DateTime? UpdatedDate { get; set; }

		[JsonProperty("locationId")] public string LocationId { get; set; }

		[JsonProperty("companyId")] public string CompanyId { get; set; }

		[JsonProperty("email")] public string Email { get; set; }

		[JsonProperty("subscribed")] public bool Subscribed { get; set; }

		[JsonProperty("customerId")] public string CustomerId { get; set; }
		/// <summary>
		/// Both flags are non-nullable bools, so they read false when their key is absent and
		/// deserialization fails on a JSON null.
		/// </summary>
		[JsonProperty("primary")] public bool Primary { get; set; }
	}
}
