namespace VelsaVel.Data.WebServices.Protractor;

/// <summary>Kinds of Protractor ops: updates, deletions, and setting invoiced status.</summary>
/// <remarks>Undocumented but actual behavior: when the web service sends a webhook event, for any custom
/// fields, the event always declares them to be 'Update' operations in the event even if the web service wants the
/// local system to delete those custom fields. They will always delete any non-custom fields by properly
/// indicating the operation property as 'Delete'. To be sure to mirror the web service's database state, it is advisable
/// to always just request any custom fields from the webservice without event-based hints about deletes/updates
/// (or removals from pre-designated set).</remarks>
public static class ProtractorWebhookOperations
{
    /// <summary>Add or update an item.</summary>
    public const string Update = "Update";

    /// <summary>Delete an item.</summary>
    public const string Delete = "Delete";

    /// <summary>Set invoice status.</summary>
    public const string Invoiced = "Invoiced";
}
