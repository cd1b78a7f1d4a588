namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
	/// <summary>
	/// Parts figures of an order's profitability, or one part line of a service. No field is read, so all of them are kept in ExtensionData.
	/// </summary>
	public class Part : BaseDto {
	}
}
