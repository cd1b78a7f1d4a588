/*
 * One phone entry of a shop, pairing a type label with the number as two optional JSON strings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Data.WebServices.Omnique.Dtos
{
    public class PhoneNumberDto
    {
        [JsonProperty("PhoneNumberType", NullValueHandling = NullValueHandling.Ignore)]
        public string PhoneNumberType { get; set; }

        [JsonProperty("PhoneNumber", NullValueHandling = NullValueHandling.Ignore)]
        public string PhoneNumber { get; set; }
    }
}
