namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
	/// <summary>
	/// Tires figures of an order's profitability, or one tire line of a service. No field is read, so all of them are kept in ExtensionData.
	/// </summary>
	public class Tire : BaseDto {
	}
}
