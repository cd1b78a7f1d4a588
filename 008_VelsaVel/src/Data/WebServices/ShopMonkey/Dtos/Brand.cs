/*
 * Id-and-name DTO; any other JSON keys go to the inherited ExtensionData dictionary.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
	public class Brand : BaseDto {
		[JsonProperty("id")] public string Id { get; set; }

		[JsonProperty("name")] public string Name { get; set; }
	}
}
