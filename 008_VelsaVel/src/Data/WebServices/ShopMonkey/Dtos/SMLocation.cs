/*
 * Maps a shop location from the JSON API and requires its name, address, postal code, country and
 * timezone at construction. The Newtonsoft constructor receives those fields plus the id, creation
 * date and company id. The remaining fields are settable properties filled from whatever keys are
 * present.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelsaVel.Data.WebServices.ShopMonkey.Types;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
    public class SMLocation : BaseDto {
        [JsonConstructor]
        public SMLocation([JsonProperty("id")] SMLocationId id, [JsonProperty("createdDate")] DateTime createdDate, [JsonProperty("companyId")] SMCompanyId companyId, [JsonProperty("name")] string name, [JsonProperty("address1")] string addrLine1, [JsonProperty("city")] string addrCity, [JsonProperty("state")] string addrState, [JsonProperty("postalCode")] string postalCode, [JsonProperty("country")] string country, [JsonProperty("timezone")] string timezone) {
            LocationId = id;
            CreatedDate = createdDate;
            CompanyId = companyId;
            // Throws ArgumentNullException for any missing or null string among name, address1,
            // city, state, postalCode, country and timezone, so such a payload fails to
            // deserialize. Address2, website, email and the other strings are not required.
            Name = name ?? throw new ArgumentNullException(nameof(name));
            AddressLine1 = addrLine1 ?? throw new ArgumentNullException(nameof(addrLine1));
            AddressCity = addrCity ?? throw new ArgumentNullException(nameof(addrCity));
            AddressState = addrState ?? throw new ArgumentNullException(nameof(addrState));
            AddressPostalCode = postalCode ?? throw new ArgumentNullException(nameof(postalCode));
            AddressCountry = country ?? throw new ArgumentNullException(nameof(country));
            Timezone = timezone ?? throw new ArgumentNullException(nameof(timezone));
        }
        /// <summary>
        /// LocationId is get-only and comes solely from the constructor's id argument. CreatedDate
        /// and CompanyId are passed in too, but they also keep public setters.
        /// </summary>
        [JsonProperty("id")]
        public SMLocationId LocationId { get; }
        [JsonProperty("meta")]
        public JObject Meta { get; set; }
        [JsonProperty("metadata")]
        public JObject Metadata { get; set; }
        [JsonProperty("createdDate")]
        public DateTime CreatedDate { get; set; }
        [JsonProperty("updatedDate")]
        public DateTime? UpdatedDate { get; set; }
        [JsonProperty("companyId")]
        public SMCompanyId CompanyId { get; set; }
        /// <summary>
        /// The null checks hold only at construction: Name and the address properties have public
        /// setters, so later code can still assign null.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("address1")]
        public string AddressLine1 { get; set; }
        [JsonProperty("address2")]
        public string AddressLine2 { get; set; }
        [JsonProperty("city")]
        public string AddressCity { get; set; }
        [JsonProperty("state")]
        public string AddressState { get; set; }
        [JsonProperty("postalCode")]
        public string AddressPostalCode { get; set; }
        [JsonProperty("country")]
        public string AddressCountry { get; set; }
        [JsonProperty("website")]
        public string Website { get; set; }
        [JsonProperty("timezone")]
        public string Timezone { get; set; }
        [JsonProperty("email")]
        public string Email { get; set; }
        [JsonProperty("contactName")]
        public string ContactName { get; set; }
        [JsonProperty("locationPhoneNumberId")]
        public string LocationPhoneNumberId { get; set; }
    }
}
