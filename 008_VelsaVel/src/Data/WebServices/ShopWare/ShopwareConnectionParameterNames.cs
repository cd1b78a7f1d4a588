/*
 * Camel-case key names for ShopWare connection settings: partner id, secret, sandbox and tenant
 * id.
 */
namespace VelsaVel.Data.WebServices.ShopWare;

public static class ShopwareConnectionParameterNames
{
  public const string PartnerId = "partnerId";
  public const string Secret = "secret";
  public const string Sandbox = "sandbox";
  public const string TenantId = "tenantId";
}
