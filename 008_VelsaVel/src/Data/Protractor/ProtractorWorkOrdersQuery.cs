/*
 * Two work-order query kinds, in-progress and scheduled, backed by the int values 0 and 1.
 */
namespace VelsaVel.Data.Protractor
{
    internal enum ProtractorWorkOrdersQuery : int
    {
        InProgress,
        Scheduled,
    }
}
