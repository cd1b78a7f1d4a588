using Newtonsoft.Json;

namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
	/// <summary>
	/// One phone number belonging to a customer; the type is the label the shop gave it.
	/// </summary>
	public class PhoneNumber : BaseDto {
		[JsonProperty("number")] public string Number { get; set; }

		[JsonProperty("userDefinedType")] public string UserDefinedType { get; set; }
	}
}
