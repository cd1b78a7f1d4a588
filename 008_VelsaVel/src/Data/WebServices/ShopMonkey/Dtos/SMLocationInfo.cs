/*
 * Reads a location's id and name through the constructor, where a null name throws
 * ArgumentNullException, and keeps the external id and company id as optional settable values.
 */
namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos
{
	using System;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Types;

	public sealed class SMLocationInfo
	{
		[JsonConstructor]
		public SMLocationInfo([JsonProperty("id")] SMLocationId locationId, [JsonProperty("name")] string name)
		{
			this.LocationId = locationId;
			this.Name = name ?? throw new ArgumentNullException(nameof(name));
		}

		[JsonProperty("id")]
		public SMLocationId LocationId { get; }

		[JsonProperty("name")]
		public string Name { get; }

		[JsonProperty("externalId")]
		public string? ExternalId { get; set; }

		[JsonProperty("companyId")]
		public SMCompanyId? CompanyId { get; set; }

		/// <summary>
		/// Collects JSON properties that match no member here.
		/// </summary>
		[JsonExtensionData]
		public IDictionary<string, JToken> ExtensionData { get; set; }
	}
}
