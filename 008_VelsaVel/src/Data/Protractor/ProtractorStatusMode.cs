/*
 * Work-order view modes, each pairing in-progress or scheduled with a window of year, month, week
 * or today.
 */
namespace VelsaVel.Data.Protractor
{
    internal enum ProtractorStatusMode
    {
        InProgress_ThisYear,
        Scheduled_ThisYear,
        InProgress_ThisMonth,
        Scheduled_ThisMonth,
        InProgress_ThisWeek,
        Scheduled_ThisWeek,
        InProgress_Today,
        Scheduled_Today
    }
}
