/*
 * Holds one shop record read from or written to JSON through Newtonsoft. The shop is linked to its
 * company by CompanyId and carries rates, a mailing address and a list of typed phone entries.
 * Every mapped member ignores nulls. Any JSON keys the class does not declare are kept aside, so
 * they are not lost.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Data.WebServices.Omnique.Dtos
{
    public class ShopDto
    {
        [JsonProperty("CompanyId", NullValueHandling = NullValueHandling.Ignore)]
        public int? CompanyId { get; set; }

        [JsonProperty("ShopNumber", NullValueHandling = NullValueHandling.Ignore)]
        public int? ShopNumber { get; set; }

        [JsonProperty("ShopName", NullValueHandling = NullValueHandling.Ignore)]
        public string ShopName { get; set; }

        /// <summary>
        /// Both money figures are nullable doubles, so a shop that sends no rate reads as null
        /// rather than 0.0.
        /// </summary>
        [JsonProperty("LaborRate", NullValueHandling = NullValueHandling.Ignore)]
        public double? LaborRate { get; set; }

        [JsonProperty("MaxShopFeeInDollars", NullValueHandling = NullValueHandling.Ignore)]
        public double? MaxShopFeeInDollars { get; set; }

        [JsonProperty("MailingName", NullValueHandling = NullValueHandling.Ignore)]
        public string MailingName { get; set; }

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
        /// Each entry is a PhoneNumberDto pairing a type label with a number; when the key is
        /// missing the list stays null rather than empty.
        /// </summary>
        [JsonProperty("PhoneNumbers", NullValueHandling = NullValueHandling.Ignore)]
        public IReadOnlyList<PhoneNumberDto> PhoneNumbers { get; set; }

        /// <summary>
        /// JsonExtensionData gathers every JSON property not matched above into this dictionary on
        /// read and writes its entries back on write, so fields the class does not model survive a
        /// round trip.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
