namespace VelsaVel.Data.WebServices.Protractor;

/// <summary>Kinds of Protractor events from webhooks.</summary>
public static class ProtractorWebhookItemTypes
{
    /// <summary>
    /// Item type name as sent in a webhook event.
    /// </summary>
    public const string WorkOrder = "WorkOrder";
    public const string Contact = "Contact";
    public const string ServiceItem = "ServiceItem";
}
