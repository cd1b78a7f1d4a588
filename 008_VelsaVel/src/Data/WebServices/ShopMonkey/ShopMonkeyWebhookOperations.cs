/*
 * Upper-case operation names for ShopMonkey webhooks: delete, insert and update.
 */
namespace VelsaVel.Data.WebServices.ShopMonkey;

public static class ShopMonkeyWebhookOperations
{
  public const string Delete = "DELETE";
  public const string Insert = "INSERT";
  public const string Update = "UPDATE";
}
