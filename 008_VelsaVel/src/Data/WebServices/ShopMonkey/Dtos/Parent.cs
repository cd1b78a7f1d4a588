namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos {
	/// <summary>
	/// Parent of a labor category. No field is read, so all of them are kept in ExtensionData.
	/// </summary>
	public class Parent : BaseDto {
	}
}
