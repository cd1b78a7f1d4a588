/*
 * Key names for a ShopMonkey connection's base URI, email and password settings.
 */
namespace VelsaVel.Data.WebServices.ShopMonkey;

public static class ShopMonkeyConnectionParameterNames
{
  public const string BaseUri = "BaseUri";
  public const string Email = "Email";
  public const string Password = "Password";
}
