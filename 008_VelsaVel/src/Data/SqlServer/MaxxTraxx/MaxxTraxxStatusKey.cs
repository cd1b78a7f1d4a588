#nullable disable

namespace VelsaVel.Data.SqlServer.MaxxTraxx;

/// <summary>MTX RO Structure and Business Logic 2/2008 p. 76/92 copy in dalrevo contract </summary>
internal enum MaxxTraxxStatusKey
{
    /// <summary>
    /// The numbers are fixed keys. Keep them stable even when members are added.
    /// </summary>
    AllTimeOpen = 0,

    TodayOpen = 1,

    TodayAll = 2,

    WeekOpen = 3,

    WeekAll = 4,

    ByStatusAll = 5,

    ByStatusOpen = 6,
}
