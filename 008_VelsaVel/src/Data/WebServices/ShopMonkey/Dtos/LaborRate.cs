/*
 * Id-and-name DTO, used as the nested laborRate object of Labor.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
	public class LaborRate : BaseDto {
		[JsonProperty("id")] public string Id { get; set; }

		[JsonProperty("name")] public string Name { get; set; }
	}
}
