namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
	/// <summary>
	/// One fee line of a service. No field is read, so all of them are kept in ExtensionData.
	/// </summary>
	public class Fee : BaseDto {
	}
}
