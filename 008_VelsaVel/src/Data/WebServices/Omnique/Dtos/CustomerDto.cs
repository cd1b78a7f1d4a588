/*
 * Holds one customer record exchanged as JSON through Newtonsoft, with every property optional and
 * bound to a key of the same spelling. Null values are skipped in both directions, so an unsent
 * field stays null when read and is omitted when written.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Data.WebServices.Omnique.Dtos
{
    public class CustomerDto
    {
        /// <summary>
        /// Nullable so a customer built locally without an id serializes with no CustomerId key at
        /// all.
        /// </summary>
        [JsonProperty("CustomerId", NullValueHandling = NullValueHandling.Ignore)]
        public int? CustomerId { get; set; }

        [JsonProperty("FirstName", NullValueHandling = NullValueHandling.Ignore)]
        public string FirstName { get; set; }

        [JsonProperty("LastName", NullValueHandling = NullValueHandling.Ignore)]
        public string LastName { get; set; }

        [JsonProperty("BusinessName", NullValueHandling = NullValueHandling.Ignore)]
        public string BusinessName { get; set; }

        [JsonProperty("AddressLine1", NullValueHandling = NullValueHandling.Ignore)]
        public string AddressLine1 { get; set; }

        [JsonProperty("AddressLine2", NullValueHandling = NullValueHandling.Ignore)]
        public string AddressLine2 { get; set; }

        [JsonProperty("City", NullValueHandling = NullValueHandling.Ignore)]
        public string City { get; set; }

        [JsonProperty("StateCode", NullValueHandling = NullValueHandling.Ignore)]
        public string StateCode { get; set; }

        [JsonProperty("ZipCode", NullValueHandling = NullValueHandling.Ignore)]
        public string ZipCode { get; set; }

        /// <summary>
        /// Three flat phone slots with no type label of their own, unlike the typed PhoneNumbers
        /// list carried by ShopDto.
        /// </summary>
        [JsonProperty("PhoneNumber1", NullValueHandling = NullValueHandling.Ignore)]
        public string PhoneNumber1 { get; set; }

        [JsonProperty("PhoneNumber2", NullValueHandling = NullValueHandling.Ignore)]
        public string PhoneNumber2 { get; set; }

        [JsonProperty("PhoneNumber3", NullValueHandling = NullValueHandling.Ignore)]
        public string PhoneNumber3 { get; set; }

        [JsonProperty("Email", NullValueHandling = NullValueHandling.Ignore)]
        public string Email { get; set; }
    }
}
