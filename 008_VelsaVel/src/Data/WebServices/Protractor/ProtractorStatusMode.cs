namespace VelsaVel.Data.WebServices.Protractor;

/// <summary>Protractor work order status modes by state and time span.</summary>
public enum ProtractorStatusMode
{
    /// <summary>
    /// State paired with time span. The numbers are explicit, so reordering names does not change
    /// stored values.
    /// </summary>
    InProgress_ThisYear = 0,
    Scheduled_ThisYear = 1,
    InProgress_ThisMonth = 2,
    Scheduled_ThisMonth = 3,
    InProgress_ThisWeek = 4,
    Scheduled_ThisWeek = 5,
    InProgress_Today = 6,
    Scheduled_Today = 7,
    Scheduled_45Days = 8,
}
