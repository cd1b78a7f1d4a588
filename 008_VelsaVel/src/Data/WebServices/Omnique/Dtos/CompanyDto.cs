/*
 * Holds one company record exchanged as JSON through Newtonsoft, each property bound to a key of
 * the same spelling. Every member is nullable and ignores nulls, so absent fields stay null on
 * read and are left out on write.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Data.WebServices.Omnique.Dtos
{
    public class CompanyDto
    {
        /// <summary>
        /// Nullable so a payload without CompanyId reads as null rather than zero, and a null here
        /// is dropped from serialized output.
        /// </summary>
        [JsonProperty("CompanyId", NullValueHandling = NullValueHandling.Ignore)]
        public int? CompanyId { get; set; }

        [JsonProperty("CompanyName", NullValueHandling = NullValueHandling.Ignore)]
        public string CompanyName { get; set; }

        /// <summary>
        /// The three-state bool lets callers tell an explicit false from a flag the payload never
        /// sent; IsDemoCompany below works the same way.
        /// </summary>
        [JsonProperty("IsActive", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsActive { get; set; }

        [JsonProperty("IsDemoCompany", NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsDemoCompany { get; set; }

        [JsonProperty("PhoneNumber", NullValueHandling = NullValueHandling.Ignore)]
        public string PhoneNumber { get; set; }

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
    }
}
