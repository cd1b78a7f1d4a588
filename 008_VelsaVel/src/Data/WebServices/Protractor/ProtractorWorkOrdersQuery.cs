namespace VelsaVel.Data.WebServices.Protractor;

/// <summary>Kinds of Protractor work order queries.</summary>
public enum ProtractorWorkOrdersQuery
{
    /// <summary>
    /// The work order state a query asks for.
    /// </summary>
    InProgress = 0,
    Scheduled = 1,
}
