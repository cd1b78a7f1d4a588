/*
 * Maps a phone number type id, read from the key "PhoneNumberTypeID", to its label.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Data.WebServices.Omnique.Dtos
{
    public class PhoneNumberTypeDto
    {
        /// <summary>
        /// Non-nullable int: because nulls are ignored, a JSON null leaves it at 0.
        /// </summary>
        [JsonProperty("PhoneNumberTypeID", NullValueHandling = NullValueHandling.Ignore)]
        public int PhoneNumberTypeId { get; set; }

        [JsonProperty("PhoneNumberType", NullValueHandling = NullValueHandling.Ignore)]
        public string PhoneNumberType { get; set; }
    }
}
