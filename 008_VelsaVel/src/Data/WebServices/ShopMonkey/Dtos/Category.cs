/*
 * Category DTO whose nested parent object deserializes into Parent, which stays null when that key
 * is absent.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
	public class Category : BaseDto {
		[JsonProperty("id")] public string Id { get; set; }

		[JsonProperty("name")] public string Name { get; set; }

		[JsonProperty("parent")] public Parent Parent { get; set; }
	}
}
