/*
 * Lower-case item type strings for ShopMonkey webhooks, one constant for each kind of record.
 */
namespace VelsaVel.Data.WebServices.ShopMonkey;

public static class ShopMonkeyWebhookItemTypes
{
  public const string Appointment = "appointment";
  public const string Customer = "customer";
  public const string Inspection = "inspection";
  public const string Inventory = "inventory";
  public const string Message = "message";
  public const string Order = "order";
  public const string Payment = "payment";
  /// <summary>
  /// Two-word types are joined by an underscore, so comparisons must use this exact text.
  /// </summary>
  public const string PurchaseOrder = "purchase_order";
  public const string User = "user";
  public const string Vehicle = "vehicle";
  public const string Vendor = "vendor";
}
