/*
 * Minimal vendor record that holds only the JSON id and name, both as plain settable strings
 * rather than typed ids.
 */
using System.Net.Http;
using Newtonsoft.Json;
using VelsaVel.Data.WebServices.ShopMonkey.Types;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
    public class Vendor : BaseDto {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
