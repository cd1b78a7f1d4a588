/*
 * Maps a user JSON payload and its nested company and location into three sealed classes. Each has
 * a JsonConstructor, so Newtonsoft.Json first matches JSON keys to constructor parameters through
 * their JsonProperty names, then sets the remaining keyed properties through setters. Keys with no
 * property land in each class's own ExtensionData, as none of them derives from BaseDto.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelsaVel.Data.WebServices.ShopMonkey.Types;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
	public sealed class SMUser {
		[JsonConstructor]
		public SMUser(
			[JsonProperty("id")] SMUserId userId,
			[JsonProperty("companyId")] SMCompanyId companyId,
			[JsonProperty("companyLocations")] List<SMLocationInfo> companyLocations,
			[JsonProperty("companyWideAccess")] bool companyWideAccess,
			[JsonProperty("createdDate")] DateTime createdDate,
			[JsonProperty("currentLocationId")] SMLocationId currentLocationId,
			[JsonProperty("email")] string email,
			[JsonProperty("firstName")] string firstName,
			[JsonProperty("isSMEmployee")] bool isSMEmployee,
			[JsonProperty("lastName")] string lastName,
			[JsonProperty("locations")] List<SMLocationInfo> locations,
			[JsonProperty("company")] SMUserCompany company,
			[JsonProperty("location")] SMUserLocation location
		) {
			// The id comes in as SMUserId and is stored through an explicit conversion to string,
			// so UserId is a plain string while CompanyId keeps its typed form.
			UserId = (string)userId;
			CompanyId = companyId;
			CompanyLocations = companyLocations;
			CompanyWideAccess = companyWideAccess;
			CreatedDate = createdDate;
			CurrentLocationId = currentLocationId;
			Email = email;
			FirstName = firstName;
			IsSMEmployee = isSMEmployee;
			LastName = lastName;
			Locations = locations;
			Company = company;
			Location = location;
		}

		/// <summary>
		/// Color, Permissions, PreferredLanguage and the role lists are not constructor parameters;
		/// they are filled through their setters after construction and stay null when absent.
		/// </summary>
		[JsonProperty("color")] public string Color { get; set; }

		[JsonProperty("companyId")] public SMCompanyId CompanyId { get; set; }

		[JsonProperty("companyLocations")] public List<SMLocationInfo> CompanyLocations { get; set; }

		[JsonProperty("companyWideAccess")] public bool CompanyWideAccess { get; set; }

		[JsonProperty("createdDate")] public DateTime CreatedDate { get; set; }

		[JsonProperty("currentLocationId")] public SMLocationId? CurrentLocationId { get; set; }

		[JsonProperty("email")] public string Email { get; set; }

		[JsonProperty("firstName")] public string FirstName { get; set; }

		[JsonProperty("id")] public string UserId { get; set; }

		[JsonProperty("isSMEmployee")] public bool IsSMEmployee { get; set; }

		[JsonProperty("lastName")] public string LastName { get; set; }

		[JsonProperty("locations")] public List<SMLocationInfo> Locations { get; set; }

		[JsonProperty("permissions")] public List<string> Permissions { get; set; }

		[JsonProperty("preferredLanguage")] public string PreferredLanguage { get; set; }

		[JsonProperty("userRoleIds")] public List<string> UserRoleIds { get; set; }

		[JsonProperty("userRoleNames")] public List<string> UserRoleNames { get; set; }

		[JsonProperty("company")] public SMUserCompany Company { get; set; }

		[JsonProperty("location")] public SMUserLocation Location { get; set; }

		/// <summary>
		/// SMUser does not inherit BaseDto, so it declares its own catch-all dictionary for
		/// unmapped keys.
		/// </summary>
		[JsonExtensionData] public IDictionary<string, JToken> ExtensionData { get; set; }
	}

	public sealed class SMUserCompany {
		[JsonConstructor]
		public SMUserCompany([JsonProperty("createdDate")] DateTime createdDate, [JsonProperty("hqEnabled")] bool hQEnabled,
			[JsonProperty("name")] string name
		) {
			CreatedDate = createdDate;
			HQEnabled = hQEnabled;
			// Throws ArgumentNullException when name is null, so a company object whose name is
			// missing or null cannot be deserialized; createdDate and hqEnabled fall back to their
			// defaults instead.
			Name = name ?? throw new ArgumentNullException(nameof(name));
		}

		[JsonProperty("createdDate")] public DateTime CreatedDate { get; set; }
		[JsonProperty("hqEnabled")] public bool HQEnabled { get; set; }
		[JsonProperty("name")] public string Name { get; set; }

		[JsonExtensionData] public IDictionary<string, JToken> ExtensionData { get; set; }
	}

	public sealed class SMUserLocation {
		[JsonConstructor]
		public SMUserLocation([JsonProperty("name")] string name, [JsonProperty("createdDate")] DateTime createdDate,
			[JsonProperty("timezone")] string timezone
		) {
			// Name and timezone are required in the same way: a missing or null value makes the
			// constructor throw, whereas country, postal code and state are optional setters.
			Name = name ?? throw new ArgumentNullException(nameof(name));
			CreatedDate = createdDate;
			Timezone = timezone ?? throw new ArgumentNullException(nameof(timezone));
		}

		[JsonProperty("country")] public string Country { get; set; }
		[JsonProperty("createdDate")] public DateTime CreatedDate { get; set; }

		/// <summary>
		/// Kept as a raw JObject, so its contents are not bound to any typed shape here.
		/// </summary>
		[JsonProperty("locationConfig")] public JObject LocationConfig { get; set; }

		[JsonProperty("name")] public string Name { get; set; }

		[JsonProperty("postalCode")] public string PostalCode { get; set; }

		[JsonProperty("state")] public string State { get; set; }

		[JsonProperty("timezone")] public string Timezone { get; set; }

		[JsonExtensionData] public IDictionary<string, JToken> ExtensionData { get; set; }
	}
}
