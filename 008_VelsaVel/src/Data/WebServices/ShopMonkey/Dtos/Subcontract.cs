namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
	/// <summary>
	/// Subcontract figures of an order's profitability, or one subcontract line of a service. No field is read, so all of them are kept in ExtensionData.
	/// </summary>
	public class Subcontract : BaseDto {
	}
}
