/*
 * Keys that name status groupings by openness and by day, week or status.
 */
namespace VelsaVel.Data.MaxxTraxx
{
    internal enum MaxxTraxxStatusKey
    {
        Open,
        TodayOpen,
        WeekOpen,
        WeekAll,
        StatusOpen,
        StatusAll,
    }
}
