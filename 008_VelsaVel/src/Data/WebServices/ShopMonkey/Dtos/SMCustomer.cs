/*
 * Maps a customer record from the ShopMonkey JSON API onto a read model and builds the query pairs
 * used when listing customers. Five identity and name fields arrive through the Newtonsoft JSON
 * constructor and are read-only afterwards. Every other field is a settable property, filled after
 * construction from whichever keys the payload carries. CustomerListParameters extends the shared
 * list parameters by appending one optional marketing filter after the pairs the base class
 * yields.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelsaVel.Data.WebServices.ShopMonkey.Types;
using Sfcd.Utility;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
    public sealed class SMCustomer : BaseDto {
        /// <summary>
        /// Newtonsoft matches each parameter to the JSON key named in its attribute, so a missing
        /// key arrives as null for the strings and as the default value for customerId. No argument
        /// is checked, so a customer with no name fields still deserializes.
        /// </summary>
        [JsonConstructor]
        public SMCustomer(
                [JsonProperty("id")] SMCustomerId customerId,
                [JsonProperty("firstName")] string firstName, [JsonProperty("lastName")] string lastName,
                [JsonProperty("companyName")] string companyName, [JsonProperty("note")] string notes) {

            CustomerId = customerId;
            FirstName = firstName;
            LastName = lastName;
            CompanyName = companyName;
            Notes = notes;
        }
        [JsonProperty("id")]
        public SMCustomerId CustomerId { get; }
        /// <summary>
        /// Unlike the constructor fields, the company id is only assigned through the setter, so it
        /// stays at its default when the payload lacks companyId.
        /// </summary>
        [JsonProperty("companyId")]
        public SMCompanyId CompanyId { get; set; }
        [JsonProperty("firstName")]
        public string FirstName { get; }
        [JsonProperty("lastName")]
        public string LastName { get; }
        [JsonProperty("companyName")]
        public string CompanyName { get; }
        [JsonProperty("customerType")]
        public string CustomerType { get; set; }
        [JsonProperty("note")]
        public string Notes { get; }
        [JsonProperty("meta")]
        public JObject Meta { get; set; }
        [JsonProperty("metadata")]
        public JObject Metadata { get; set; }
        /// <summary>
        /// CreatedDate is non-nullable, so a payload without createdDate leaves DateTime.MinValue
        /// here, while UpdatedDate can show absence as null.
        /// </summary>
        [JsonProperty("createdDate")]
        public DateTime CreatedDate { get; set; }
        [JsonProperty("updatedDate")]
        public DateTime? UpdatedDate { get; set; }
        [JsonProperty("address1")]
        public string Address1 { get; set; }
        [JsonProperty("address2")]
        public string Address2 { get; set; }
        [JsonProperty("city")]
        public string City { get; set; }
        [JsonProperty("state")]
        public string State { get; set; }
        [JsonProperty("country")]
        public string Country { get; set; }
        [JsonProperty("postalCode")]
        public string PostalCode { get; set; }
        [JsonProperty("dotNumber")]
        public string DotNumber { get; set; }
        [JsonProperty("paymentTermId")]
        public string PaymentTermId { get; set; }
        [JsonProperty("marketingOptIn")]
        public bool? MarketingOptIn { get; set; }
        [JsonProperty("preferredContactMethod")]
        public string PreferredContactMethod { get; set; }
        [JsonProperty("referralSourceId")]
        public string ReferralSourceId { get; set; }
        [JsonProperty("taxExempt")]
        public bool? TaxExempt { get; set; }
        /// <summary>
        /// DiscountPercent and the counts below are plain ints, so an absent key reads as 0 and
        /// cannot be told apart from a real zero.
        /// </summary>
        [JsonProperty("discountPercent")]
        public int DiscountPercent { get; set; }
        [JsonProperty("laborRateId")]
        public int? LaborRateId { get; set; }
        [JsonProperty("laborMatrixId")]
        public int? LaborMatrixId { get; set; }
        [JsonProperty("pricingMatrixId")]
        public int? PricingMatrixId { get; set; }
        [JsonProperty("fleetId")]
        public int? FleetId { get; set; }
        [JsonProperty("lastTimeOrderWorked")]
        public string LastTimeOrderWorked { get; set; }
        [JsonProperty("statementCount")]
        public int StatementCount { get; set; }
        [JsonProperty("transactionCount")]
        public int TransactionCount { get; set; }
        [JsonProperty("deferredServiceCount")]
        public int DeferredServiceCount { get; set; }
        [JsonProperty("appointmentCount")]
        public int AppointmentCount { get; set; }
        [JsonProperty("messageCount")]
        public int MessageCount { get; set; }
        [JsonProperty("vehicleCount")]
        public int VehicleCount { get; set; }
        [JsonProperty("emails")]
        public List<CustomerEmail> Emails { get; set; }
        [JsonProperty("phoneNumbers")]
        public List<PhoneNumber> PhoneNumbers { get; set; }
        [JsonProperty("preferredLanguage")]
        public string PreferredLanguage { get; set; }
        [JsonProperty("website")]
        public string Website { get; set; }
        [JsonProperty("externalId")]
        public string ExternalId { get; set; }
        /// <summary>
        /// Deleted reads as false when the key is absent, and DeletedUserId, DeletedDate and
        /// DeletedReason then stay null.
        /// </summary>
        [JsonProperty("deleted")]
        public bool Deleted { get; set; }
        [JsonProperty("deletedUserId")]
        public string DeletedUserId { get; set; }
        [JsonProperty("deletedDate")]
        public DateTime? DeletedDate { get; set; }
        [JsonProperty("deletedReason")]
        public string DeletedReason { get; set; }
    }

    public class CustomerListParameters : CommonListParameters<CustomersOrderBy> {
        public bool? OKForMarketing { get; set; }
        /// <summary>
        /// Lazily yields every base pair first, then okForMarketing only when the filter is set.
        /// The value is written as lowercase true or false rather than through bool.ToString, which
        /// would give True or False. For example, OKForMarketing = false appends (okForMarketing,
        /// false), and null appends nothing.
        /// </summary>
        public override IEnumerable<KeyValuePair<string, string>> Enumerate() {
            foreach (var kvp in base.Enumerate()) {
                yield return kvp;
            }
            if (OKForMarketing.HasValue) {
                yield return new KeyValuePair<string, string>("okForMarketing", OKForMarketing.Value ? "true" : "false");
            }
        }
    }
}
