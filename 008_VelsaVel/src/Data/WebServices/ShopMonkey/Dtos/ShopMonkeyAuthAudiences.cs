/*
 * String constants for ShopMonkey authentication audiences, kept in one place so callers share
 * exact spellings such as api_hq with its underscore.
 */
namespace VelsaVel.Data.WebServices.ShopMonkey.Dtos;

public static class ShopMonkeyAuthAudiences
{
  public const string Admin = "admin";
  public const string Api = "api";
  public const string ApiHQ = "api_hq";
  public const string App = "app";
  public const string HQ = "hq";
  public const string Mobile = "mobile";
  public const string MobileAndroid = "mobile_android";
  public const string MobileIOS = "mobile_ios";
  public const string Ops = "ops";
  public const string Shop = "shop";
}
