using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Dalrevo.Welnerex.Dtos
{
    /// <summary>
    /// Sign-in request payload sent to the authenticate endpoint; the company key and RO Writer
    /// idents are required.
    /// </summary>
    public sealed class WelnerexAuthenticate_UpDto
    {        
        /// <summary>
        /// Newtonsoft.Json calls this constructor, so missing required members throw
        /// ArgumentNullException during deserialization.
        /// </summary>
        [JsonConstructor]
        public WelnerexAuthenticate_UpDto(
            [JsonProperty("nonce")]      long nonce,
            [JsonProperty("dalrevoCompanyKey")]
            string dalrevoCompanyKey, 
            [JsonProperty("targetSystem")]
            WelnerexTargetSystem targetSystem,
            [JsonProperty("fromROWriter")]
            WelnerexShopDbIdents_ROWriter_UpDto fromROWriter)
        {
            // The nonce is copied without checks; the shown code sets no rule on its range or
            // order.
            this.Nonce = nonce;
            this.DalrevoCompanyKey = dalrevoCompanyKey ?? throw new ArgumentNullException(nameof(dalrevoCompanyKey));
            // TargetSystem is an enum value type, so it cannot be null and needs no check.
            this.TargetSystem = targetSystem;
            this.FromROWriter = fromROWriter ?? throw new ArgumentNullException(nameof(fromROWriter));
        }

        /// <summary>
        /// A nonce, or unique sequence number, attesting to the recency of this payload.
        /// </summary>
        [JsonProperty("nonce")]
        public long Nonce { get; }

        /// <summary>
        /// The assigned company key.
        /// </summary>
        [JsonProperty("dalrevoCompanyKey")]
        public string DalrevoCompanyKey { get; }

        /// <summary>
        /// The target system, in case multiple, independent systems exist for a given company.
        /// </summary>
        [JsonProperty("targetSystem")]
        public WelnerexTargetSystem TargetSystem { get; }

        /// <summary>
        /// RO Writer shop/db idents.
        /// </summary>
        [JsonProperty("fromROWriter")]
        public WelnerexShopDbIdents_ROWriter_UpDto FromROWriter { get; }

        /// <summary>
        /// Overflow members sent untransacted.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, JToken> ExtensionData { get; set; }
    }
}
